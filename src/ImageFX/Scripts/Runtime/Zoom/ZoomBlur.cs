using System;
using UnityEngine;


[RequireComponent(typeof(Camera))]
[AddComponentMenu ("Image Effects/Zoom/Zoom Blur")]
[ExecuteInEditMode]
public class ZoomBlur : MonoBehaviour 
{
	// Main Material
	private Material _mnMat;
	/// <summary>
	/// Created on first use, hidden and never saved with the scene. It is recreated after OnDisable
	/// destroys it, because a destroyed object tests false.
	/// </summary>
	private Material mainMaterial { // Creates Main Material
		get {
			if (!_mnMat){
				_mnMat 				= new Material(mainShader);
				_mnMat.hideFlags 	= HideFlags.HideAndDontSave;        
			}
			return _mnMat;
		}
	}

	// Downsample Material
	private Material _dsMat;
	private Material dsMaterial { // Creates downsample Material
		get {
			if (!_dsMat){
				_dsMat 				= new Material(downsampleShader);
				_dsMat.hideFlags 	= HideFlags.HideAndDontSave;        
			}
			return _dsMat;
		}
	}

	// Mix downsampled textures Material (mixMask)
	private Material _mixMat;
	private Material mixMaterial { 
		get {
			if (!_mixMat){
				_mixMat 				= new Material(mixDownsampledShader);
				_mixMat.hideFlags 		= HideFlags.HideAndDontSave;        
			}
			return _mixMat;
		}
	}

	// Effect min/max values
	public Vector2 maskCenter 		= new Vector2 (0.5f, 0.5f);
	[Range(0f, 1f)] public float maskMinRadius 	= 0.5f;
	[Range(0f, 1f)] public float maskMaxRadius 	= 1.0f;
	public float maskPower          = 1.0f;

	// For debugging (false by default)
	public bool displayBlurMask;

	// Downsampling (1 by default)
	[Range(0f, 4f)] public int    downsample          = 1;
	[Range(0f, 50f)] public float blurSize            = 35.0f;
	/// <summary>
	/// Number of blur passes. Pass n uses width blurSize * n, so the defaults give 35 then 70.
	/// </summary>
	[Range(1f, 4f)] public byte   blurIterations      = 2;

	// Shaders
	public Shader downsampleShader;	
	public Shader mixDownsampledShader;	
	public Shader mainShader;
	public Shader masksShader;

	// Masks Render Texture
	private RenderTexture _masksTex;
	private ZoomBlurMaskParams _maskParms = null;

	/// <summary>
	/// Returns a mask the size of srcTex. It is re-rendered only when the size or the mask params
	/// change, otherwise the cached texture is reused.
	/// </summary>
	public RenderTexture getMasksTexture (RenderTexture srcTex)
	{
		// Pack main mask params
		ZoomBlurMaskParams tmpParams = new ZoomBlurMaskParams (maskCenter,maskMinRadius,maskMaxRadius,maskPower);

		// If mask texture is the same, dont regenerate it and use the old one
		if (_masksTex && _masksTex.IsCreated() && _masksTex.height==srcTex.height && _masksTex.width==srcTex.width && _maskParms.isEqual(tmpParams)) 
		{
			return _masksTex;
		}

		// Create temp Material
		Material tmat = new Material (masksShader);
		tmat.hideFlags = HideFlags.HideAndDontSave;

		// Fill uniform variables data (mask params)
		tmat.SetVector ("_MaskCenter", new Vector4 (maskCenter.x,maskCenter.y,0f,0f));
		tmat.SetVector ("_EffectMask", new Vector4 (maskMinRadius, maskMaxRadius, maskPower, 0f));

		// Create temp Texture Buffer (with srcTex's dimensions)
		if (_masksTex) {
			// The previous mask's GPU memory is released before the reference is replaced.
			_masksTex.Release ();
		}
		_masksTex = new RenderTexture (srcTex.width, srcTex.height, 0, RenderTextureFormat.ARGB32);
		// Point filtering keeps mask values from blending between texels.
		_masksTex.filterMode = FilterMode.Point;

		// Render mask into buffer
		Graphics.Blit (srcTex, _masksTex, tmat);

		// Destroy temp material
		DestroyImmediate (tmat);

		// Remember the params the mask was rendered with
		_maskParms = tmpParams;

		return _masksTex;
	}

	// Assert that shaders are set and work correctly
	bool areShadersSetAndWork ()
	{
		// A missing shader, an unsupported shader or no ARGB32 support each makes the effect
		// unusable.
		if (!SystemInfo.supportsImageEffects || !downsampleShader || !mixDownsampledShader || !mainShader || !masksShader)
		{
			return false;
		}
		if (!downsampleShader.isSupported || !mixDownsampledShader.isSupported || !mainShader.isSupported || !masksShader.isSupported) 
		{
			return false;
		}
		if (!SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.ARGB32)) 
		{
			return false;
		}

		return true;
	}

	void Start () 
	{
		if (!downsampleShader) {
			// Shaders are looked up by name only when none is assigned in the inspector.
			downsampleShader = Shader.Find("TORSALIN-U5/z-ImageFX/z-service/Down-Sample");
		}
		if (!mixDownsampledShader) {
			mixDownsampledShader = Shader.Find("TORSALIN-U5/z-ImageFX/z-service/Crossfade By Mask(B)");
		}
		if (!mainShader) {
			mainShader = Shader.Find("TORSALIN-U5/z-ImageFX/Zoom/Blur");
		}
		if (!masksShader) {
			masksShader = Shader.Find("TORSALIN-U5/z-ImageFX/Zoom/Blur-MasksGenerator");
		}
		if (!areShadersSetAndWork()) {
			// An unusable setup turns the component off rather than rendering wrongly.
			enabled = false;
		} else {
			_maskParms = new ZoomBlurMaskParams (maskCenter, maskMinRadius, maskMaxRadius, maskPower);
		}
	}

	/// <summary>
	/// Re-enabling repeats the lookup and check and resets the stored mask params.
	/// </summary>
	void OnEnable() { Start(); }

	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture srcTex, RenderTexture finalTex)
	{
		// If effect dont work - show the un-modified srcTexture
		if (!areShadersSetAndWork()) {
			// The frame is copied through unchanged so the camera still shows an image.
			Graphics.Blit (srcTex, finalTex);
			enabled = false; // Disable effect
			return;
		}

		// Get image width and height
		int w = srcTex.width;
		int h = srcTex.height;
		// The mask is needed both for the debug view and for mixing and blurring.
		RenderTexture msksTex = getMasksTexture (srcTex);
		if (displayBlurMask) {
			Graphics.Blit (msksTex, finalTex);
			return;
		}
		else {
			// Materials' quote
			Material fxMat = mainMaterial;

			RenderTexture rt = RenderTexture.GetTemporary(w, h, 0, srcTex.format);
			rt.filterMode = FilterMode.Bilinear;
			float ResizeFactor = 1.0f;

			// Downsample
			if (downsample > 0) 
			{
				// Downsample 
				Material dsMat = dsMaterial;
				// For example, downsample 2 gives ResizeFactor 0.25, and 1920x1080 becomes
				// 480x270. The shift truncates odd sizes.
				ResizeFactor /= (1 << downsample);
				srcTex.filterMode = FilterMode.Bilinear;
				int rtW = w >> downsample;
				int rtH = h >> downsample;
				RenderTexture rtDS = RenderTexture.GetTemporary(rtW, rtH, 0, srcTex.format);
				rtDS.filterMode = FilterMode.Bilinear;
				Graphics.Blit(srcTex, rtDS, dsMat);

				// Mix downsampled with the source texture by "maskTex" texture alpha channel
				Material mixMat = mixMaterial;
				mixMat.SetTexture("_MixedTex", rtDS);
				mixMat.SetTexture("_MasksTex", msksTex);
				// Writes a blend of the full and downsampled images into rt, weighted by the mask.
				Graphics.Blit (srcTex,rt,mixMat);

				RenderTexture.ReleaseTemporary(rtDS);
			} 
			else {
				Graphics.Blit (srcTex, rt); 
			}

			// Blur (fast node)
			RenderTexture rtBlur;
			fxMat.SetTexture("_MasksTex", msksTex);
			// Each pass reads rt, writes a fresh temporary and frees the old one, so rt always
			// holds the latest pass. The last one is freed after the final copy.
			for (int bi = 1; bi <= blurIterations; bi++)
			{
				rtBlur = RenderTexture.GetTemporary(w, h, 0, srcTex.format);
				rtBlur.filterMode = FilterMode.Bilinear;
				fxMat.SetFloat("_BlurWidth", blurSize * bi);
				Graphics.Blit(rt, rtBlur, fxMat);
				RenderTexture.ReleaseTemporary(rt);
				rt = rtBlur;
			}

			// Push processed texture to the finalTex
			Graphics.Blit (rt, finalTex);
			RenderTexture.ReleaseTemporary(rt);
		}
	}


	void Update () 
	{
		
	}

	// Dispose materials
	void OnDisable() 
	{
		// Materials and the mask are created on demand, so they can be rebuilt after re-enabling.
		if( _dsMat ) {
			DestroyImmediate( _dsMat );
		}
		if (_mnMat) {
			DestroyImmediate(_mnMat);
		}
		if (_masksTex) {
			_masksTex.Release();
			DestroyImmediate (_masksTex);
		}
	}
		
	void OnDestroy() 
	{ 
		// The same cleanup runs on destroy. The checks make running it after OnDisable harmless.
		OnDisable();
	}
}
