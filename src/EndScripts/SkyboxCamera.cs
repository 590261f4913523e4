/*
 * Mirrors the current main camera each LateUpdate, copying its rotation and using its position
 * divided by _skyboxScale.
 */
using UnityEngine;
using NetExtension;
using Mirror;

public class SkyboxCamera : MonoBehaviour
{
	[SerializeField] float _skyboxScale = 100f;
	[SerializeField] Transform _mainCamera;

	private void LateUpdate() => Handle_SkyboxCameraParams();

	private void Handle_SkyboxCameraParams()
	{
		if (!CameraFunction._current) return;

		_mainCamera = CameraFunction._current._mainCamera.transform;

		transform.rotation = _mainCamera.rotation;
		// A camera at (200,0,0) with a scale of 100 gives a local position of (2,0,0).
		transform.localPosition = _mainCamera.position / _skyboxScale;
	}
}
