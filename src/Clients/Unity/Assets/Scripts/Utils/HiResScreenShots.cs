/*
 * Saves renders from the main camera as PNG files at a fixed resolution under the project's data
 * folder. TakeHiResShot or the K key arms a capture, and LateUpdate then runs a sequence of shots,
 * at most once per component lifetime, toggling scene objects found by name between captures. Each
 * shot renders the camera into a temporary RenderTexture, reads it back into a Texture2D and
 * writes the encoded bytes.
 */
using UnityEngine;
using System.IO;

namespace Unity.Utils
{
    public class HiResScreenShots : MonoBehaviour
    {
        public int resWidth = 2550;
        public int resHeight = 3300;
        /// <summary>
        /// The name combines the size, the local time to the second and the suffix. The screenshots
        /// folder must already exist, or File.WriteAllBytes throws.
        /// </summary>
        public static string ScreenShotName(int width, int height, string suffix)
        {
            return string.Format("{0}/screenshots/screen_{1}x{2}_{3}_{4}.png",
                                 Application.dataPath,
                                 width, height,
                                 System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"),
                                    suffix);
        }
        private bool takeHiResShot = false;
        private bool nomore;

        public void TakeHiResShot()
        {
            takeHiResShot = true;
        }

        private void LateUpdate()
        {
            takeHiResShot |= Input.GetKeyDown("k");
            if (takeHiResShot && !nomore)
            {
                nomore = true;
                MakeShot("full");

                // GameObject.Find matches exact names and returns only active objects, so each
                // named object must be present and active, or SetActive is called on null.
                var back = GameObject.Find("Background");
                var ground = GameObject.Find("Ground");
                var build = GameObject.Find("Buildings");
                var units = GameObject.Find("Units");
                // Shot order: the full scene, then without background, buildings only, ground
                // only, background only, and background without the lower islands. Units, ground,
                // buildings and islands are left inactive afterwards.
                back.SetActive(false);
                MakeShot("noback");
                units.SetActive(false);
                ground.SetActive(false);
                MakeShot("buildings");
                ground.SetActive(true);
                build.SetActive(false);
                MakeShot("ground");
                back.SetActive(true);
                ground.SetActive(false);
                build.SetActive(false);
                MakeShot("back");
                GameObject.Find("Lower Islands(Clone)").SetActive(false);
                MakeShot("clouds");
                takeHiResShot = false;
            }
        }

        private void MakeShot(string suffix)
        {
            // 24 is the depth-buffer bit count, and Camera.main must exist. ReadPixels copies from
            // whichever RenderTexture is active, so rt is made active before the read and cleared
            // after it.
            var rt = new RenderTexture(resWidth, resHeight, 24);
            Camera.main.targetTexture = rt;
            var screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGBA32, false);
            Camera.main.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            Camera.main.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            var bytes = screenShot.EncodeToPNG();
            string filename = ScreenShotName(resWidth, resHeight, suffix);
            File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
        }
    }
}
