/*
 * Holds enums and plain structs for text layout: masking, overflow, texture mapping, tag units,
 * and records for links, pages, sprites, vertices and tag attributes.
 */
namespace TMPro
{
   using UnityEngine;

   public enum Compute_DistanceTransform_EventTypes {
      Processing,
      Completed,
   }

   public enum MaskingOffsetMode {
      Percentage,
      Pixel,
   }

   public enum MaskingTypes {
      MaskOff,
      MaskHard,
      MaskSoft,
   }

   public enum TMP_CharacterType {
      Character,
      Sprite,
   }

   /// <summary>
   /// A link in text, given by a hash and the indexes of its first and last characters together
   /// with a character count.
   /// </summary>
   public struct TMP_LinkInfo {
      public int hashCode;
      public int firstCharacterIndex;
      public int lastCharacterIndex;
      public int characterCount;
   }

   /// <summary>
   /// A page of text, given by its range of character indexes and its vertical metrics: ascender,
   /// baseline and descender.
   /// </summary>
   public struct TMP_PageInfo {
      public int firstCharacterIndex;
      public int lastCharacterIndex;
      public float ascender;
      public float baseLine;
      public float descender;
   }

   public struct TMP_SpriteInfo {
      public int spriteIndex;
      public int characterIndex;
      public int vertexIndex;
   }

   /// <summary>
   /// One vertex of a glyph quad: position, two UV sets, colour, normal and tangent.
   /// </summary>
   public struct TMP_Vertex {
      public Vector3 position;
      public Vector2 uv;
      public Vector2 uv2;
      public Color32 color;
      public Vector3 normal;
      public Vector4 tangent;
   }

   /// <summary>
   /// A tag inside the text, given by its start index, its length and a hash.
   /// </summary>
   public struct TagAttribute {
      public int startIndex;
      public int length;
      public int hashCode;
   }

   public enum TagUnits {
      Pixels,
      FontUnits,
      Percentage,
   }

   public enum TextOverflowModes {
      Overflow,
      Ellipsis,
      Masking,
      Truncate,
      ScrollRect,
      Page,
   }

   public enum TextRenderFlags {
      Render,
      DontRender,
      GetPreferredSizes,
   }

   public enum TextureMappingOptions {
      Character,
      Line,
      Paragraph,
      MatchAspect,
   }
}
