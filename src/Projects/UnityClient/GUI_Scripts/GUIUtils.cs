/*
 * Stateless helpers for NGUI and TextMeshPro screens. They provide null-tolerant SetActive
 * overloads and UIRect anchor setters whose public forms end with UpdateAnchors so new offsets
 * take effect at once. Other helpers clone a template onto placeholder transforms, build
 * TextMeshPro color tags from colors, wire button callbacks, read typed keys and scale screen
 * positions to a reference size. None of them keeps data of its own; they work on their arguments
 * and on Unity's global input, screen and random values.
 */
using System;
using UnityEngine;
using TorriRex.Model;
using TorriRex.Model.DB;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using System.Collections.Generic;

namespace UnityClient.GUI_Scripts
{
    public static class GUIUtils
    {
        public enum RectCorner
        {
            rightUp,
            upLeft,
            leftBottom,
            bottomRight
        }

        public enum RectSide
        {
            Right, Up, Left, Bottom
        }

        /// <summary>
        /// Unity's implicit bool check skips null and destroyed objects, so callers can pass
        /// optional references without checking them first.
        /// </summary>
        public static void SetActive(bool state, GameObject obj)
        {
            if(obj)
                NGUITools.SetActive(obj, state);
        }

        public static void SetActive(bool state,
            GameObject obj1, GameObject obj2)
        {
            if(obj1)
                NGUITools.SetActive(obj1, state);
            if(obj2)
                NGUITools.SetActive(obj2, state);
        }

        /// <summary>
        /// Each element is checked on its own, so null or destroyed entries in the array are
        /// skipped while the others are still toggled.
        /// </summary>
        public static void SetActive(bool state, params GameObject[] objs)
        {
            for(int i = 0; i < objs.Length; i++)
                if(objs[i])
                    NGUITools.SetActive(objs[i], state);
        }

        public static void SetActive(bool state, MonoBehaviour obj)
        {
            if(obj)
                NGUITools.SetActive(obj.gameObject, state);
        }

        public static void SetActive(bool state,
            MonoBehaviour obj1, MonoBehaviour obj2)
        {
            if(obj1)
                NGUITools.SetActive(obj1.gameObject, state);
            if(obj2)
                NGUITools.SetActive(obj2.gameObject, state);
        }

        public static void SetActive(bool state, params MonoBehaviour[] objs)
        {
            for(int i = 0; i < objs.Length; i++)
                if(objs[i])
                    NGUITools.SetActive(objs[i].gameObject, state);
        }

        /// <summary>
        /// Changes only the pixel offsets of the four anchors; their relative positions and targets
        /// stay as they were.
        /// </summary>
        public static void ResetAnchor(this UIRect rect,
            int left, int right, int bottom, int top)
        {
            rect.leftAnchor.absolute = left;
            rect.bottomAnchor.absolute = bottom;
            rect.rightAnchor.absolute = right;
            rect.topAnchor.absolute = top;
            rect.UpdateAnchors();
        }

        /// <summary>Makes the rect widthModifier wider than its left anchor (both anchors follow the same target edge).</summary>
        public static void ResetAnchor(this UIRect rect, int widthModifier)
        {
            rect.rightAnchor.absolute = rect.leftAnchor.absolute + widthModifier;
            rect.UpdateAnchors();
        }

        /// <summary>
        /// Vector4 components map as x = left, y = right, z = bottom, w = top.
        /// </summary>
        public static void ResetAnchor(this UIRect rect, Vector4 anchorParams)
        {
            ResetAnchor(rect, (int)anchorParams.x, (int)anchorParams.y, (int)anchorParams.z, (int)anchorParams.w);
            rect.UpdateAnchors();
        }

        /// <summary>
        /// Writes straight into the anchor passed in, so the change lands on the rect's own anchor
        /// object.
        /// </summary>
        static void SetAnchorPoint(UIRect.AnchorPoint anchorPoint, int absolute, float relative)
        {
            anchorPoint.absolute = absolute;
            anchorPoint.relative = relative;
        }

        public static void ResetAnchor(this UIRect rect,
                   int absLeft, float relLeft,
                   int absRight, float relRight,
                   int absBottom, float relBottom,
                   int absTop, float relTop)
        {
            SetAnchorPoint(rect.leftAnchor, absLeft, relLeft);
            SetAnchorPoint(rect.rightAnchor, absRight, relRight);
            SetAnchorPoint(rect.bottomAnchor, absBottom, relBottom);
            SetAnchorPoint(rect.topAnchor, absTop, relTop);
            rect.UpdateAnchors();
        }

        /// <summary>
        /// Components are paired by position: x is left, y is right, z is bottom and w is top, with
        /// each absolute value truncated to int.
        /// </summary>
        public static void ResetAnchor(this UIRect rect, Vector4 absoluteAnchorParams, Vector4 relativeAnchorParams)
        {
            ResetAnchor(rect, (int)absoluteAnchorParams.x, relativeAnchorParams.x, (int)absoluteAnchorParams.y, relativeAnchorParams.y, (int)absoluteAnchorParams.z, relativeAnchorParams.z, (int)absoluteAnchorParams.w, relativeAnchorParams.w);
        }

        /// <summary>
        /// Points all four anchors at one target; the offsets are left unchanged.
        /// </summary>
        public static void SetAnchorsTarget(this UIRect rect, Transform target)
        {
            rect.rightAnchor.target = target;
            rect.topAnchor.target = target;
            rect.leftAnchor.target = target;
            rect.bottomAnchor.target = target;
            rect.UpdateAnchors();
        }

        /// <summary>
        /// Makes one clone per place, at that place's world position and rotation, then parents it
        /// under root and resets its local scale to 1. The index is appended to the name, so a
        /// template named Entry gives Entry(Clone)0, Entry(Clone)1 and so on. The result array is
        /// in the same order as places.
        /// </summary>
        public static T[] InitObjs<T>(T template, Transform root, Transform[] places) where T : MonoBehaviour
        {
            T[] entries = new T[places.Length];
            for(int i = 0; i < places.Length; i++)
            {
                GameObject obj = (GameObject)UnityEngine.Object.Instantiate(template.gameObject, places[i].position, places[i].rotation);
                obj.transform.parent = root;
                obj.transform.localScale = Vector3.one;
                obj.name += i;
                entries[i] = obj.GetComponent<T>();
            }
            return entries;
        }

        public static Color ChangeAlpha(this Color color, float newAlpha)
        {
            return new Color(color.r, color.g, color.b, newAlpha);
        }

        public static void MoveToLocalX(Transform t, float localXPos)
        {
            t.localPosition = new Vector3(localXPos, t.localPosition.y, t.localPosition.z);
        }


        public static void MoveToLocalY(Transform t, float localYPos)
        {
            t.localPosition = new Vector3(t.localPosition.x, localYPos, t.localPosition.z);
        }


        /// <summary>
        /// Builds RRGGBBAA from channels scaled by 255 and truncated. For example, Color(1, 0.5, 0,
        /// 1) gives 255, 127, 0, 255, which is "FF7F00FF". Channels are assumed to be in 0..1;
        /// larger values give more than two digits.
        /// </summary>
        public static String ToHexString(this Color color)
        {
            return string.Format("{0}{1}{2}{3}",
                ((int)(color.r * 255)).ToString("X2"),
                ((int)(color.g * 255)).ToString("X2"),
                ((int)(color.b * 255)).ToString("X2"),
                ((int)(color.a * 255)).ToString("X2"));
        }

        /// <summary>
        /// Wraps the text in a TextMeshPro rich-text color tag of the form
        /// &lt;#RRGGBBAA&gt;text&lt;/color&gt;.
        /// </summary>
        public static String TextMeshColoredString(String str, Color color)
        {
            return string.Format("<#{0}>{1}</color>",
                ToHexString(color),
                str);
        }

        /// <summary>
        /// The caller supplies the hex digits without the leading #.
        /// </summary>
        public static String TextMeshColoredString(String str, string colorStr)
        {
            return string.Format("<#{0}>{1}</color>",
                colorStr,
                str);
        }

        /// <summary>
        /// Resets the sprite to its native pixel size before scaling, so repeated calls do not
        /// compound. For example, a 64x32 sprite with size 1.5 becomes 96x48, with fractions
        /// truncated.
        /// </summary>
        public static void SetSpriteSize(ref UISprite sprite, float size)
        {
            sprite.MakePixelPerfect();
            sprite.width = (int)(sprite.width * size);
            sprite.height = (int)(sprite.height * size);
        }

        /// <summary>
        /// Picks a key uniformly from every localization key with the prefix; the int Random.Range
        /// excludes the upper bound. An empty key list makes the index access throw.
        /// </summary>
        public static string GetRandomTextOfPrefix(string prefix)
        {
            var arr = Lang.Instance.AllWithPrefix(prefix);
            string index = arr[UnityEngine.Random.Range(0, arr.Length)];
            return LangUtils.Lang(index);
        }

        /// <summary>
        /// Replaces the whole onClick list rather than adding to it, so earlier handlers are
        /// dropped. A null callback leaves the button with no handlers, and oneShot makes NGUI
        /// remove the delegate after its first call.
        /// </summary>
        public static void SetOnClickAction(this UIButton button, Action callback, bool oneShot=false)
        {
            if(button != null)
            {
                button.onClick = (callback == null) ? new List<EventDelegate>() :
                    new List<EventDelegate> { new EventDelegate(() => { callback(); }) { oneShot = oneShot } };
            }
        }

        /// <summary>
        /// Only the first character typed this frame counts. It is cast to KeyCode by its character
        /// code, so 'a' (97) becomes KeyCode.A, and characters with no KeyCode of that value give
        /// None.
        /// </summary>
        public static KeyCode InputKey()
        {
            if(Input.inputString.Length > 0)
            {
                var key = (KeyCode)Input.inputString[0];
                return Enum.IsDefined(typeof(KeyCode), key) ? key : KeyCode.None;
            }

            return KeyCode.None;
        }

        /// <summary>
        /// Scales pixel coordinates into a 1000x625 reference space. For example, on a 2000x1250
        /// screen, (500, 300) becomes (250, 150); z is left unchanged.
        /// </summary>
        public static Vector3 FixScreenPosition(Vector3 abs)
        {
            abs.x *= 1000f / Screen.width;
            abs.y *= 625f / Screen.height;
            return abs;
        }
    }
}
