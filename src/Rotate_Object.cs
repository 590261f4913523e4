/*
 * Spins this transform in local space each frame at the rates held in _rotX, _rotY and _rotZ. It
 * uses unscaled delta time, so it keeps turning while Time.timeScale is 0. With _lerpRotation on,
 * OnEnable resets the rates to the start values, and Update then eases them toward the end values.
 * On a client-only instance with Mirror's NetworkTransformUnreliable, the component disables
 * itself on its first Update.
 */
using Mirror;
using UnityEngine;

public class RotateObject : MonoBehaviour
{
	[Header("Rotation Interpolation")]
	[SerializeField] private bool _lerpRotation = false;
	[SerializeField] private float _lerpTime = 16.5f;

	[Range(-360f,360f)][SerializeField] float _rotX = 0;
	[Range(-360f,360f)][SerializeField] float _rotY = 0;
	[Range(-360f,360f)][SerializeField] float _rotZ = 0;

	[SerializeField] private bool _ignoreX = false;
	[SerializeField] private bool _ignoreY = false;
	[SerializeField] private bool _ignoreZ = false;

	public float startRotX;
	public float startRotY;
	public float startRotZ;

	public float endRotX;
	public float endRotY;
	public float endRotZ;

	// ========================================================================================
    void OnEnable()
	{
		Init_LerpValues();
	}

	// ========================================================================================
	void Update()
	{
		Handle_Rotation();
	}

	// ========================================================================================
	public void Init_LerpValues()
	{
		// no point in calling this if we don't use it, so just return
		if(!_lerpRotation)
			return;

		// start at start rotation to make the lerping smoother
		_rotX = startRotX;
		_rotY = startRotY;
		_rotZ = startRotZ;
	}

	// ========================================================================================
	public void Alter_RotationValues(Vector3 _rot)
	{
		// This overwrites the current rates directly. With _lerpRotation on, Update then eases
		// them back toward the end values.
		_rotX = _rot.x;
		_rotY = _rot.y;
		_rotZ = _rot.z;
	}

	// ========================================================================================
	void Handle_Rotation()
	{
		// Setting enabled to false stops Update, so this check runs at most once on a client-only
		// instance.
		if(GetComponent<NetworkTransformUnreliable>() && GetComponent<NetworkTransformUnreliable>().isClientOnly)
		{
			// disable script if we don't want the effect on client
			enabled = false;
		}
		else
		{

			// lerp if we like em
			if(_lerpRotation)
			{
				// At 60 fps, 16.5 × deltaTime is 0.275 of the remaining gap per frame. Mathf.Lerp
				// clamps the factor at 1 when frames run slower than about 1/16.5 seconds.
				_rotX = Mathf.Lerp(_rotX, endRotX, _lerpTime * Time.deltaTime);
				_rotY = Mathf.Lerp(_rotY, endRotY, _lerpTime * Time.deltaTime);
				_rotZ = Mathf.Lerp(_rotZ, endRotZ, _lerpTime * Time.deltaTime);
			}

			// ignore axes if we dont want
			if(_ignoreX == true) _rotX = 0f;
			// Ignored axes are zeroed after the lerp. With lerp on, they restart from 0 each frame
			// and never build up.
			if(_ignoreY == true) _rotY = 0f;
			if(_ignoreZ == true) _rotZ = 0f;

			// Rates are multiplied by 25.5, so _rotY = 10 turns 255 degrees per second.
			transform.Rotate(_rotX * 25.5f * Time.unscaledDeltaTime, _rotY * 25.5f * Time.unscaledDeltaTime, _rotZ * 25.5f * Time.unscaledDeltaTime, Space.Self);
		}
	}	
}
