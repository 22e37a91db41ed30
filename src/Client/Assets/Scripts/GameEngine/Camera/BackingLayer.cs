/*
 * Captures a low-resolution snapshot of the main camera into a temporary render texture and shows
 * it through the required RawImage, so it can stand behind other UI as a scene background. Turning
 * it on first calls OtherBacksDisabler, which lets the owner hide other backgrounds before this
 * one appears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Unity.GameEngine
{
	[RequireComponent(typeof(RawImage))]
	public class BackingLayer : MonoBehaviour, ISceneBackground
	{
		private RawImage _image;
		private int _lastSceneWidth;
		private int _lastSceneHeight;
		private RenderTexture _renderTexture;

		public Action OtherBacksDisabler { private get; set; }

		public void Awake()
		{
			_image = GetComponent<RawImage>();
		}

		public bool Active
		{
			get { return gameObject.activeSelf; }
			set
			{
				if (value && OtherBacksDisabler != null)
					OtherBacksDisabler();
				gameObject.SetActive(value);
			}
		}

		public void CaptureScreenshot()
		{
			// The texture is reallocated only when none exists or the screen size changed, and it
			// is a quarter of the screen in each direction: 1920x1080 gives 480x270.
			if (_renderTexture == null || _lastSceneWidth != Screen.width || _lastSceneHeight != Screen.height)
			{
				if (_renderTexture != null)
					RenderTexture.ReleaseTemporary(_renderTexture);

				_lastSceneWidth = Screen.width;
				_lastSceneHeight = Screen.height;
				_renderTexture = RenderTexture.GetTemporary(Screen.width / 4, Screen.height / 4, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 8);
				_image.texture = _renderTexture;
				
				_image.texture.filterMode = FilterMode.Bilinear;
			}

			// The camera renders one frame into the texture, and targetTexture is then cleared so
			// the main camera draws to the screen again.
			Camera.main.targetTexture = _renderTexture;
			Camera.main.Render();
			Camera.main.targetTexture = null;
		}
	}
}
