// Stand-in for NGUI's UIAtlas: a named set of sprites, with an optional replacement atlas (SD/HD switching).
// The art is not here, so a sprite asked for by name is a blank entry of the atlas.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public float pixelSize = 1f;
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    UIAtlas mReplacement;

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null) return mReplacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        var sp = spriteList.Find(s => s.name == name);
        if (sp == null)
        {
            sp = new UISpriteData { name = name };
            spriteList.Add(sp);
        }
        return sp;
    }
}
