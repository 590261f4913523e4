/*
 * Drives shader properties on three groups of renderers and eases a model's scale. Tint_Shader and
 * Shine_Shader set values at once, and Apply_ColorAdjustShaderParams sets hue, saturation,
 * brightness and contrast. Enable_RefreshShader then makes Update fade the tint back to
 * _defaultColor and the shine to zero each frame. That refresh turns itself off 1.25 seconds after
 * its first pass. Enable_RefreshScale makes Update ease _objModel toward _setVisualScale. Tint,
 * shine and the refresh all return early when _objModel is unassigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderModify : MonoBehaviour
{
    // shader property IDs
	private static readonly int  
	_HUE        = Shader.PropertyToID("_Hue"),     // property - float _Hue
	_SATURATION = Shader.PropertyToID("_Saturation"),  // property - float _Saturation
	_BRIGHTNESS = Shader.PropertyToID("_Brightness"),  // property - float _Brightness
	_CONTRAST   = Shader.PropertyToID("_Contrast"),    // property - float _Contrast
	
	_TINT = Shader.PropertyToID("_ColorTint"),            // property - _ColorTint
	_SHINE = Shader.PropertyToID("_ShineValue");          // property - float _ShineValue

	/// <summary>
	/// Read every Update. It is set by Enable_RefreshShader and cleared by the delayed
	/// Disable_RefreshShader.
	/// </summary>
	[Header("Shader")]
	public bool _RefreshShader = false;
	/// <summary>
	/// Once set, this stays true, so the model keeps easing toward _setVisualScale every frame.
	/// </summary>
	public bool _RefreshScale = false;
	
	/// <summary>
	/// A uniform target scale: 2 gives a target localScale of (2, 2, 2).
	/// </summary>
	[Header("Scaling")]
	public float _setVisualScale = 1f;

	/// <summary>
	/// The arrays start empty, so every loop below does nothing until FindRenders or the inspector
	/// fills them.
	/// </summary>
	[Header("Render Meshes")]
	public SkinnedMeshRenderer[] _skinnedObjRenders = new SkinnedMeshRenderer[0];
	public MeshRenderer[] _objRenders               = new MeshRenderer[0];
	/// <summary>
	/// FindRenders does not touch this list, so it holds only what is assigned from outside.
	/// </summary>
	public List<MeshRenderer> _dynamicObjRenders;
	
	public GameObject _objModel = null;

	/// <summary>
	/// These are rates, multiplied by deltaTime to give a lerp factor. At 60 fps, 2.5 closes about
	/// 4.2% of the remaining tint gap per frame, and 4.6 closes about 7.7% of the shine gap.
	/// </summary>
	[Header("Tint Conditions")]
	public float _smoothTintTime = 2.5f;
	public float _shineSmoothTime = 4.6f;
	public Color _defaultColor = Color.white;

	/// <summary>
	/// When true, Start overwrites any renderer arrays set in the inspector.
	/// </summary>
	public bool _findRendersOnStart = false;

	// ========================================================================================
    void Start()
	{
		if(_findRendersOnStart == true) FindRenders();
	}

	// ========================================================================================
    void Update()
	{
		// The shader and scale handlers are independent, and each checks its own flag.
		Handle_RefreshShader();

		Handle_RefreshScale();
	}

	// ========================================================================================
	public void FindRenders()
    {
		// The true argument includes inactive children, and GetComponentsInChildren also returns
		// components on this GameObject itself.
		_skinnedObjRenders = transform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		// SkinnedMeshRenderer does not derive from MeshRenderer, so the two kinds are gathered
		// into separate arrays.
		_objRenders        = transform.gameObject.GetComponentsInChildren<MeshRenderer>(true);
	}

	// ========================================================================================
	public void Enable_RefreshScale () => _RefreshScale = true;
	/// <summary>
	/// Cancelling the pending disable means the next Handle_RefreshShader pass schedules a fresh
	/// 1.25 second timer, so repeated calls extend the fade.
	/// </summary>
	public void Enable_RefreshShader() { _RefreshShader = true; CancelInvoke(nameof(Disable_RefreshShader)); }

	// ----------------------------------------------------------------------------------------
	void Disable_RefreshScale () => _RefreshScale = false;
	/// <summary>
	/// Called by name through Invoke from Handle_RefreshShader.
	/// </summary>
	void Disable_RefreshShader() => _RefreshShader = false;

	// ========================================================================================
	void Handle_RefreshScale()
	{
		// The factor 7.65 × deltaTime is about 0.1275 at 60 fps, so the scale approaches the
		// target exponentially and never lands exactly on it.
		if(_RefreshScale == false || !_objModel) return;

		_objModel.transform.localScale = Vector3.Lerp(_objModel.transform.localScale, Vector3.one * _setVisualScale, 7.65f * Time.deltaTime);
	}

	// ========================================================================================
	void Handle_RefreshShader()
	{
		if(_RefreshShader == false) return;
		// When _objModel is missing, the method returns before the auto-off Invoke, so
		// _RefreshShader stays true.
		if(!_objModel) return;

		// ---
		foreach (SkinnedMeshRenderer skinnedObjRender in _skinnedObjRenders)
		{ 
			// Destroyed Unity objects compare equal to null, so stale entries are skipped.
			if(skinnedObjRender == null) continue;

			// Renderer.materials returns per-renderer material instances, so these edits affect
			// only this renderer.
			Material[] skinnedMeshMaterials = skinnedObjRender.materials;

			for (int i = 0; i < skinnedMeshMaterials.Length; i++)
			{
				// ---
				if(skinnedMeshMaterials[i].HasProperty(_TINT))
					skinnedMeshMaterials[i].SetColor(_TINT, Color.Lerp(skinnedMeshMaterials[i].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));

				// ---
				if(skinnedMeshMaterials[i].HasProperty(_SHINE))
					skinnedMeshMaterials[i].SetFloat(_SHINE, Mathf.Lerp(skinnedMeshMaterials[i].GetFloat(_SHINE), 0f, _shineSmoothTime * Time.deltaTime));

			}

			// The edited array is assigned back to the renderer.
			skinnedObjRender.materials = skinnedMeshMaterials;
		}


		// ---
		foreach (MeshRenderer objRender in _objRenders)
		{
			// Same fade as above, applied to plain mesh renderers; the HasProperty checks skip
			// shaders that lack the property.
			if(objRender == null) continue;

			Material[] meshMaterials = objRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				// ---
				if(meshMaterials[i].HasProperty(_TINT))
					meshMaterials[i].SetColor(_TINT, Color.Lerp(meshMaterials[i].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));

				// ---
				if(meshMaterials[i].HasProperty(_SHINE))
					meshMaterials[i].SetFloat(_SHINE, Mathf.Lerp(meshMaterials[i].GetFloat(_SHINE), 0f, _shineSmoothTime * Time.deltaTime));

			}

			objRender.materials = meshMaterials;
		}

		// ---
		foreach (MeshRenderer dynObjRender in _dynamicObjRenders)
		{
			// Same fade again, applied to the externally assigned dynamic list.
			if(dynObjRender == null) continue;

			Material[] meshMaterials = dynObjRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				// ---
				if(meshMaterials[i].HasProperty(_TINT))
					meshMaterials[i].SetColor(_TINT, Color.Lerp(meshMaterials[i].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));

				// ---
				if(meshMaterials[i].HasProperty(_SHINE))
					meshMaterials[i].SetFloat(_SHINE, Mathf.Lerp(meshMaterials[i].GetFloat(_SHINE), 0f, _shineSmoothTime * Time.deltaTime));

			}

			dynObjRender.materials = meshMaterials;
		}

		// auto-disables the refresh shader bool, 1.25 after calling this method.
		if(!IsInvoking(nameof(Disable_RefreshShader))) Invoke(nameof(Disable_RefreshShader), 1.25f);
	}

	// ========================================================================================
	public void Apply_ColorAdjustShaderParams(float _h, float _s, float _b, float _c)
	{
		// ---
		foreach (SkinnedMeshRenderer skinnedObjRender in _skinnedObjRenders)
		{ 
			// This method does not check _objModel, so it runs even when the tint and shine
			// methods would return early.
			if(skinnedObjRender == null) continue;

			Material[] skinnedMeshMaterials = skinnedObjRender.materials;

			for (int i = 0; i < skinnedMeshMaterials.Length; i++)
			{
				// These values are set on every material without HasProperty checks, and nothing
				// in Update resets them, so they persist until the next call.
				skinnedMeshMaterials[i].SetFloat(_HUE       , _h);
				skinnedMeshMaterials[i].SetFloat(_SATURATION, _s);
				skinnedMeshMaterials[i].SetFloat(_BRIGHTNESS, _b);
				skinnedMeshMaterials[i].SetFloat(_CONTRAST  , _c);
			}

			skinnedObjRender.materials = skinnedMeshMaterials;
		}

		// ---
		foreach (MeshRenderer objRender in _objRenders)
		{
			if(objRender == null) continue;
			
			Material[] meshMaterials = objRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				meshMaterials[i].SetFloat(_HUE       , _h);
				meshMaterials[i].SetFloat(_SATURATION, _s);
				meshMaterials[i].SetFloat(_BRIGHTNESS, _b);
				meshMaterials[i].SetFloat(_CONTRAST  , _c);
			}
			
			objRender.materials = meshMaterials;
		}

		// ---
		foreach (MeshRenderer dynObjRender in _dynamicObjRenders)
		{
			if(dynObjRender == null) continue;

			Material[] meshMaterials = dynObjRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				meshMaterials[i].SetFloat(_HUE       , _h);
				meshMaterials[i].SetFloat(_SATURATION, _s);
				meshMaterials[i].SetFloat(_BRIGHTNESS, _b);
				meshMaterials[i].SetFloat(_CONTRAST  , _c);
			}

			dynObjRender.materials = meshMaterials;
		}
	}

	// ========================================================================================
	public void Tint_Shader(Color _color)
	{
		// The tint is set instantly on all materials. It fades back only if the caller also calls
		// Enable_RefreshShader.
		if(!_objModel) return;

		// ---
		foreach (SkinnedMeshRenderer skinnedObjRender in _skinnedObjRenders)
		{ 
			if(skinnedObjRender == null) continue;

			Material[] skinnedMeshMaterials = skinnedObjRender.materials;

			for (int i = 0; i < skinnedMeshMaterials.Length; i++)
				skinnedMeshMaterials[i].SetColor(_TINT, _color);

			skinnedObjRender.materials = skinnedMeshMaterials;
		}

		// ---
		foreach (MeshRenderer objRender in _objRenders)
		{
			if(objRender == null) continue;
			
			Material[] meshMaterials = objRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
				meshMaterials[i].SetColor(_TINT, _color);

			objRender.materials = meshMaterials;
		}

		// ---
		foreach (MeshRenderer dynObjRender in _dynamicObjRenders)
		{
			if(dynObjRender == null) continue;

			Material[] meshMaterials = dynObjRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
				meshMaterials[i].SetColor(_TINT, _color);

			dynObjRender.materials = meshMaterials;
		}
	}

	// ========================================================================================
	public void Shine_Shader(Color _color, float _value)
	{
		if(!_objModel) return;

		// ---
		foreach (SkinnedMeshRenderer skinnedObjRender in _skinnedObjRenders)
		{ 
			if(skinnedObjRender == null) continue;

			Material[] skinnedMeshMaterials = skinnedObjRender.materials;

			for (int i = 0; i < skinnedMeshMaterials.Length; i++)
			{
				// The second tint colour is set by its string name. Handle_RefreshShader fades
				// only _ShineValue to zero and leaves this colour as set.
				skinnedMeshMaterials[i].SetColor("_ColorTint2", _color);
				skinnedMeshMaterials[i].SetFloat(_SHINE       , _value);
			}

			skinnedObjRender.materials = skinnedMeshMaterials;
		}

		// ---
		foreach (MeshRenderer objRender in _objRenders)
		{
			if(objRender == null) continue;
			
			Material[] meshMaterials = objRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				meshMaterials[i].SetColor("_ColorTint2", _color);
				meshMaterials[i].SetFloat(_SHINE       , _value);
			}
			
			objRender.materials = meshMaterials;
		}

		// ---
		foreach (MeshRenderer dynObjRender in _dynamicObjRenders)
		{
			if(dynObjRender == null) continue;

			Material[] meshMaterials = dynObjRender.materials;

			for (int i = 0; i < meshMaterials.Length; i++)
			{
				meshMaterials[i].SetColor("_ColorTint2", _color);
				meshMaterials[i].SetFloat(_SHINE       , _value);
			}

			dynObjRender.materials = meshMaterials;
		}
	}
}
