/*
 * Creates radar icons under a root transform and resolves each radar element type to a sprite name
 * and draw depth from an inspector-filled table. AddIcon instantiates the prefab, binds it to its
 * target, and hands it the current world-to-camera matrix and rotation offset. RadarIcon.SetType
 * also calls back into GetIconInfo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.Hud
{
    public class RadarIconsManager : MonoBehaviour
    {
        [SerializeField]
        private Transform _iconsRoot;
        [Header("Это заполняются при создании скрина уровня")]
        public Matrix4x4 WorldToCameraMatrix;
        public float RotationAddon;

        public GameObject RadarIconPrefab;
        public IconsType[] IconTypes;
        
        private Dictionary<RadarTypeElement, IconsType> _iconTypes;

        public void Awake()
        {
            // Falls back to this object's own transform when no root was assigned.
            if (!_iconsRoot)
            {
                _iconsRoot = transform;
            }
        }

        public IMapElement AddIcon(GameObject target, RadarTypeElement type)
        {
            if (target == null)
            {
                Debug.LogError("Null target at RadarIconsManager.AddIcon");
                return null;
            }

            GameObject iconObject = Instantiate(RadarIconPrefab);
            iconObject.name = target.name + "Map";
            Transform iconTransform = iconObject.transform;
            // Parented with worldPositionStays false, so the prefab's local layout is kept
            // relative to the root.
            iconTransform.SetParent(_iconsRoot, false);
            
            RadarIcon icon = iconObject.GetComponent<RadarIcon>();
            icon.SetTarget(target);
            string iconName;
            int imageDepth;
            GetIconInfo(type, out iconName, out imageDepth);
            icon.SetIconName(iconName);
            icon.SetImageDepth(imageDepth);
            // Matrix4x4 is a value type, so each icon keeps the matrix as it was at creation;
            // later changes to WorldToCameraMatrix do not reach existing icons.
            icon.SetIconTransform(WorldToCameraMatrix, RotationAddon);
            return icon;
        }

        public void GetIconInfo(RadarTypeElement type, out string iconName, out int imageDepth)
        {
            // The lookup is built from IconTypes once, on the first call. A duplicate Type makes
            // Dictionary.Add throw, and a type missing from the table throws on lookup.
            if (_iconTypes == null)
            {
                _iconTypes = new Dictionary<RadarTypeElement, IconsType>();
                foreach (var icon in IconTypes)
                {
                    _iconTypes.Add(icon.Type, icon);
                }
            }

            iconName = _iconTypes[type].IconName;
            imageDepth = _iconTypes[type].ImageDepth;
        }

        [System.Serializable]
        public class IconsType
        {
            public RadarTypeElement Type;
            public string IconName;
            public int ImageDepth;
        }
    }
}
