// Stand-in for TextMesh Pro's text components (TextMeshPro in the world, TextMeshProUGUI on a canvas), its font
// asset, alignment and vertex gradient. Text, colour, size, alignment and font are held as values; nothing is drawn.
// (The enums and structs of src/TMPro/TMP_Types.cs belong to the game's own assembly.)
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;
    }

    public class TextMeshProFont : ScriptableObject
    {
        public Material material;
    }

    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36f;
        public float characterSpacing;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public VertexGradient colorGradient;
        public TextMeshProFont font;
        public Material fontSharedMaterial;
        public int sortingOrder;

        // Takes the font asset's material when none is set.
        public void UpdateFontAsset()
        {
            if (fontSharedMaterial == null && font != null) fontSharedMaterial = font.material;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : MonoBehaviour
    {
        static readonly Regex Tags = new Regex("<[^>]*>");
        const float FontSize = 36f;

        public string text = "";

        // The width the text needs: each visible character (rich-text tags left out) takes half the font size.
        public float preferredWidth
        {
            get { return Tags.Replace(text ?? "", "").Length * FontSize * 0.5f; }
        }
    }
}
