/*
 * Drives a renderer's brightness and colour, either through mesh vertex colours or through the
 * material's tint and intensity properties. SetColor and SetIntensity only set values and mark
 * vertex colours as stale. LateUpdate writes the stale colours to the mesh, and Update animates
 * the alpha at a set speed. Start keeps a copy of the original vertex colours for mixing.
 * OnDestroy must be called to release the material instance taken from the renderer.
 */
using UnityEngine;

namespace UnityClient.Effects
{
	//управляет вертексными цветами и прозрачностью (смотря по flag "useVertexColors"), и затемнением
	public class EffectColorComponent
	{
		readonly GameObject _obj;
		readonly Material _material;
		readonly float _changeAlphaStep = 0.05f;
		float _changeAlphaSpeed;
		bool _useVertexColors;
		bool _needToResetColors;
		bool _alphaAsTransparency;
		Color _resultColor;
		float _prevAlpha;
		float _curAlpha;
		readonly bool _mixVertexColors;
		Color[] _meshColors;

		public EffectColorComponent(GameObject obj, float changeAlphaStep, float changeAlphaSpeed, bool useVertexColors, bool mixVertexColors)
		{
			_obj = obj;
			// Renderer.material gives a per-object instance, which OnDestroy releases.
			_material = obj.GetComponent<Renderer>().material;
			_changeAlphaStep = changeAlphaStep;
			_changeAlphaSpeed = changeAlphaSpeed;
			_useVertexColors = useVertexColors;
			_mixVertexColors = mixVertexColors;
		}

		private Mesh Mesh
		{
			get { return _obj.GetComponent<MeshFilter>().mesh; }
		}

		public void Start()
		{
			var mesh = Mesh;
			_meshColors = new Color[mesh.colors.Length];
			mesh.colors.CopyTo(_meshColors, 0);
		}

		public void Update(float dt)
		{
			var alpha = _alphaAsTransparency ? _resultColor.a : _curAlpha;

			// The alpha is animated only while it can still move in the direction of the speed.
			if (_changeAlphaSpeed > 0 && alpha < 1 || 
				_changeAlphaSpeed < 0 && alpha > 0)
			{
				ChangeAlpha(dt);
			}
		}

		public void LateUpdate(float dt)
		{
			if (_needToResetColors && _useVertexColors)
			{
				var mesh = Mesh;
				// A mesh without vertex colours gets a zeroed array, which also becomes the mixing
				// base.
				if (mesh.colors.Length == 0 && mesh.vertexCount > 0)
				{
					var colors = new Color[mesh.vertexCount];
					mesh.colors = colors;
					_meshColors = colors;
				}
				if (mesh.colors.Length > 0)
				{
					ResetColors();
				}
			}
		}

		public void OnDestroy()
		{
			GameObject.Destroy(_material);
		}

		void ChangeAlpha(float dt)
		{
			var val = _curAlpha + _changeAlphaSpeed * dt;
			var alphaDif = Mathf.Abs(val - (_alphaAsTransparency ? _resultColor.a : _prevAlpha));
			// The new value is pushed only at the bounds or once it differs by the step from the
			// last applied value. Example: with step 0.05, speed -1 and dt 0.02 from 1, the third
			// tick (0.94) applies.
			if (val >= 1 || val <= 0 || alphaDif >= _changeAlphaStep)
			{
				SetIntensity(val);
			}
			_curAlpha = Mathf.Clamp01(val);
		}

		private void ResetColors()
		{
			var mesh = Mesh;
			var newVertexColors = new Color[mesh.colors.Length];
			if (_mixVertexColors)
			{
				if (newVertexColors.Length != _meshColors.Length)
				{
					Debug.LogWarningFormat("sizes of mesh colors array and new colors array doesn't same, new colors size: {0}, mesh colors size: {1}",
						newVertexColors.Length, _meshColors.Length);
				}
				else
				{
					for (var i = 0; i < newVertexColors.Length; i++)
					{
						if (_alphaAsTransparency)
						{
							// In mixing mode the original vertex colours are multiplied by the
							// tint, and without transparency the RGB is also darkened by
							// _curAlpha.
							newVertexColors[i] = _meshColors[i] * _resultColor;
						}
						else
						{
							newVertexColors[i] = new Color(_meshColors[i].r * _resultColor.r * _curAlpha, _meshColors[i].g * _resultColor.g * _curAlpha,
								_meshColors[i].b * _resultColor.b * _curAlpha, _resultColor.a);
						}
					}
				}
				if (!_alphaAsTransparency)
				{
					_prevAlpha = _curAlpha;
				}
			}
			else
			{
				Color color;
				if (_alphaAsTransparency)
				{
					color = _resultColor;
				}
				else
				{
					color = new Color(_resultColor.r * _curAlpha, _resultColor.g * _curAlpha, _resultColor.b * _curAlpha,
						_resultColor.a);
					_prevAlpha = _curAlpha;
				}
				for (var i = 0; i < newVertexColors.Length; i++)
				{
					newVertexColors[i] = color;
				}
			}
			mesh.colors = newVertexColors;
			_needToResetColors = false;
		}

		public void SetChangeAlphaSpeed(float value)
		{
			_changeAlphaSpeed = value;
		}

		public void SetIntensity(float value)
		{
			_curAlpha = Mathf.Clamp01(value);
			if (_alphaAsTransparency)
			{
				_resultColor.a = _curAlpha;
			}
			if (_useVertexColors)
			{
				_needToResetColors = true;
			}
			else
			{
				Debug.Log("use vertex colors required");
				_material.SetFloat("_TotalIntensity", value);
			}
		}

		public void SetColor(Color color, bool alphaAsTransparency)
		{
			if (_useVertexColors)
			{
				_needToResetColors = true;
			}
			else
			{
				Debug.Log("use vertex colors required");
				_material.SetColor("_TintColor", color);
				_material.SetFloat("_TotalIntensity", color.a);
			}
			_alphaAsTransparency = alphaAsTransparency;
			if (alphaAsTransparency)
			{
				_resultColor = color;
				_curAlpha = color.a;
			}
			else
			{
				_curAlpha = color.a;
				_resultColor = color;
				// Without transparency the supplied alpha becomes the brightness, and the stored
				// alpha is set to Random.value.
				_resultColor.a = Random.value;
			}
			// Applying at once means the new colour shows without waiting for the next frame.
			Update(0);
			LateUpdate(0);
		}

		public void SetUseVertexColors(bool value)
		{
			_useVertexColors = value;
		}
	}
}
