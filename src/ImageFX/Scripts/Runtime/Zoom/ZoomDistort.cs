using System;
using UnityEngine;

/// <summary>
/// Camera effect that distorts the image with scrolling noise inside a radial mask. Without the
/// noise texture or either shader, it turns itself off.
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu ("Image Effects/Zoom/Zoom Distort")]
[ExecuteInEditMode]
public class ZoomDistort : MonoBehaviour 
{
    // Main Material
    private Material _mnMat;
    private Material mainMaterial
    { // Creates Main Material
        get {
            if ( !_mnMat ){
                _mnMat = new Material( mainShader );
                _mnMat.hideFlags = HideFlags.HideAndDontSave;        
            }
            return _mnMat;
        }
    }
    
    // Effect min/max values
    public Vector2 maskCenter       = new Vector2 (0.5f, 0.5f);
    [Range(0f, 1f)] public float maskMinRadius = 0.5f;
    [Range(0f, 1f)] public float maskMaxRadius = 1.0f;
    public float  maskPower         = 1.0f;
    
    /// <summary>
    /// effectIntensity 0 leaves UV scale at 1 (no distortion) and 1 applies distortionScale fully.
    /// </summary>
    [Range(0f,1f)] public float   effectIntensity   = 1f; // Appearance Factor 
    [Range(0f,1f)] public float   distortionScale   = 0.5f; // Distortion Factor
    
    // For debugging (false by default)
    public bool displayMask;
    
    // Effect uniforms
    public IntVector3Params      noiseFrequencies   = new IntVector3Params(1,1,1);
    public Vector3Params         noiseSpeeds        = new Vector3Params(0.1f,0.13f,0.17f);
    public Vector3Params         rotationSpeeds     = new Vector3Params(0f,0f,0f);
    public Vector3Params         intensities        = new Vector3Params(1f,1f,1f);

    // Shaders
    public Shader mainShader;
    public Shader masksShader;

    public Texture2D noiseTexture;

    // Masks Render Texture
    private RenderTexture _mskTex;
    private ZoomBlurMaskParams _maskParms = null;
    /// <summary>
    /// Returns a mask the size of srcTex. It is rebuilt only when the size or mask params change,
    /// or after the texture was released.
    /// </summary>
    public RenderTexture getMasksTexture (RenderTexture srcTex)
    {
        // Pack main mask params
        ZoomBlurMaskParams tmpParams = new ZoomBlurMaskParams (maskCenter,maskMinRadius,maskMaxRadius,maskPower);
        
        // If mask texture is the same, dont regenerate it and use the old one
        if (_mskTex && _mskTex.IsCreated() && _mskTex.height==srcTex.height && _mskTex.width==srcTex.width && _maskParms.isEqual(tmpParams)) 
        {
            return _mskTex;
        }
        
        // Create temp Material
        Material tmat = new Material (masksShader);
        tmat.hideFlags = HideFlags.HideAndDontSave;
        
        // Fill uniform variables data (mask params)
        tmat.SetVector ("_MaskCenter", new Vector4 (maskCenter.x,maskCenter.y,0f,0f));
        tmat.SetVector ("_EffectMask", new Vector4 (maskMinRadius, maskMaxRadius, maskPower, 0f));
        
        // Create temp Texture Buffer (with srcTex's dimensions)
        if (_mskTex) {
            _mskTex.Release ();
        }
        _mskTex = new RenderTexture (srcTex.width, srcTex.height, 0, RenderTextureFormat.ARGB32);
        _mskTex.filterMode = FilterMode.Point;
        // A mask needs only the base level, so no mip chain is built.
        _mskTex.generateMips = false;
        
        // Render mask into buffer
        Graphics.Blit (srcTex, _mskTex, tmat);

        // Destroy temp material
        DestroyImmediate (tmat);

        // Remember the params the mask was rendered with
        _maskParms = tmpParams;
        
        return _mskTex;
    }
    
    // Assert that shaders are set and work correctly
    bool areShadersSetAndWork ()
    {
        if (!SystemInfo.supportsImageEffects || !mainShader || !masksShader)
        {
            return false;
        }
        if (!mainShader.isSupported || !masksShader.isSupported) 
        {
            return false;
        }
        if (!SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.ARGB32)) 
        {
            return false;
        }
        // A missing noise texture also counts as unusable, since the shader samples it.
        if ( !noiseTexture ){
            return false;
        }
        return true;
    }
    
    void Start () 
    {
        if (!mainShader) {
            // Shaders are looked up by name only when none is assigned in the inspector.
            mainShader = Shader.Find("TORSALIN-U5/z-ImageFX/Zoom/Distort");
        }
        if (!masksShader) {
            masksShader = Shader.Find("TORSALIN-U5/z-ImageFX/z-service/Polar Coordinates - cropped - radial mask");
        }
        
        // An unusable setup turns the component off.
        if (!areShadersSetAndWork()) {
            enabled = false;
        } 
        else {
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

        RenderTexture msksTex = getMasksTexture (srcTex);
        if (displayMask) {
            Graphics.Blit (msksTex, finalTex);
            return;
        }
        else {
            // Materials' quote
            Material fxMat = mainMaterial;
            
            // _ScaleUVs below blends from 1 to distortionScale by effectIntensity. Scale 0.5 at
            // intensity 0.5 gives 0.5*0.5 + 1*0.5 = 0.75.
            fxMat.SetTexture("_MasksTex", msksTex);

            // Set Mask Values
            fxMat.SetVector("_MaskCenter", new Vector4(maskCenter.x,maskCenter.y,0f,0f));
            
            // Set Uniform values
            fxMat.SetFloat("_ScaleUVs",distortionScale*effectIntensity+1f*(1f-effectIntensity));
            
            fxMat.SetTexture("_NoiseTex",this.noiseTexture);
            // The three per-layer settings go in xyz with w set to 0; the integer tilings become
            // floats.
            fxMat.SetVector("_NoiseTilings",this.noiseFrequencies.toVector4(0f));
            fxMat.SetVector("_NoiseSpeedsV",this.noiseSpeeds.toVector4(0f));
            fxMat.SetVector("_NoiseSpeedsU",this.rotationSpeeds.toVector4(0f));
            fxMat.SetVector("_Intensities",this.intensities.toVector4(0f));
            
            // Single pass straight from source to destination, with no temporaries to release.
            Graphics.Blit (srcTex, finalTex, fxMat);
        }
    }
    
    void Update () 
    {
        
    }
    
    // Dispose materials
    void OnDisable() 
    {
        if (_mnMat) {
            DestroyImmediate(_mnMat);
        }
        // The mask is released but the object kept. IsCreated then reports false, so
        // getMasksTexture rebuilds it on the next frame.
        if (_mskTex) {
            _mskTex.Release();
            _mskTex.DiscardContents();
        }
    }
    
    void OnDestroy() 
    { 
        OnDisable();
    }
}
