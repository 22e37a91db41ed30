/*
 * Sets up a level's sky at scene start. Start first tints the sky materials with the color picked
 * for levelType. It then keeps one of two background-and-clouds sets, activating its cloud layers
 * and destroying the other set's objects. BottomClouds and UpClouds are tinted but never
 * destroyed, so they appear in every level.
 */
using UnityEngine;

namespace UnityClient.Other_Scripts
{
    public class SkyBackground : MonoBehaviour {

        /// <summary>
        /// Each value picks both a tint in SetColors and the object set that Start keeps. Level_02,
        /// Level_Lily, Level_Village and Level_Tutorial keep the Level_02 set; Vulcan and Factory
        /// keep the Vulcan set.
        /// </summary>
        public enum Level
        {
            Level_02,
            Vulcan,
            Factory,
            Level_Lily,
            Level_Village,
            Level_Tutorial
        }

        public Color VulcanColor;
        public Color WhiteClouds;
        public Color FactoryClouds;
        public Color TutorialClouds;
        public Color LilyClouds;
        public Color VillageClouds;

        /// <summary>
        /// Two alternative sets, each made of a background and two cloud layers; only the set that
        /// matches levelType survives Start.
        /// </summary>
        public GameObject BackGround_Level_02;
        public GameObject BackGround_Vulcan;
        public GameObject Clouds_A_Level_02;
        public GameObject Clouds_A_Vulcan;
        public GameObject Clouds_B_Level_02;
        public GameObject Clouds_B_Vulcan;

        public GameObject BottomClouds;
        public GameObject UpClouds;

        public Level levelType;
        // Use this for initialization
        private void  Start () {
            Debug.LogError("code of Sam");
            // Runs while both sets still exist, because SetColors writes to the renderers of all
            // six set objects, including the ones about to be destroyed.
            SetColors();

            if ((levelType == Level.Level_02) || (levelType == Level.Level_Lily) || (levelType == Level.Level_Village) || (levelType == Level.Level_Tutorial)) {
                Clouds_A_Level_02.SetActive(true);
                Clouds_B_Level_02.SetActive(true);

                Destroy(BackGround_Vulcan);
                Destroy(Clouds_A_Vulcan);
                Destroy(Clouds_B_Vulcan);

            } else if ((levelType == Level.Vulcan) || (levelType == Level.Factory)) {
                Clouds_A_Vulcan.SetActive(true);
                Clouds_B_Vulcan.SetActive(true);

                Destroy(BackGround_Level_02);
                Destroy(Clouds_A_Level_02);
                Destroy(Clouds_B_Level_02);
            }
        }

        void SetColors() {
            Color nowCloudsColor;

            // White stays only if levelType holds a value outside the listed cases.
            nowCloudsColor = Color.white;    

            if (levelType == Level.Level_02) {
                nowCloudsColor = WhiteClouds;
            } else if (levelType == Level.Vulcan) {
                nowCloudsColor = VulcanColor;
            } else if (levelType == Level.Factory) {
                nowCloudsColor = FactoryClouds;
            } else if (levelType == Level.Level_Lily) {
                nowCloudsColor = LilyClouds;
            } else if (levelType == Level.Level_Village) {
                nowCloudsColor = VillageClouds;
            } else if (levelType == Level.Level_Tutorial) {
                nowCloudsColor = TutorialClouds;
            }

            // Writes to sharedMaterial, so every renderer that uses the same material gets the
            // tint, not just these objects. Each layer's shader takes the color under its own
            // property name: _Color, _EmisColor or _MultColor.
            BottomClouds.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", nowCloudsColor);
            UpClouds.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_EmisColor", nowCloudsColor);

            BackGround_Level_02.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);
            BackGround_Vulcan.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);

            Clouds_A_Level_02.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);
            Clouds_A_Vulcan.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);

            Clouds_B_Level_02.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);
            Clouds_B_Vulcan.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_MultColor", nowCloudsColor);
        }
    }
}
