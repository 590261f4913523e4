/*
 * Puts its object on the Water or Ground layer according to its material, and turns ledge climbing
 * off while a parent LerpPosition moves, restoring it afterward only if it started enabled.
 */
using UnityEngine;

public class GroundType : MonoBehaviour {


	void Awake()
    {
		// GetComponentInParent also checks this object itself; a null result leaves ledge climbing
		// untouched.
		_lerpPos = base.GetComponentInParent<LerpPosition>();
		_originallyCanLedgeClimb = _canLedgeClimb;
		if (groundMaterial == GroundMaterial.Water)
		{
			base.gameObject.layer = LayerMask.NameToLayer("Water");
		}
		else
		{
			base.gameObject.layer = LayerMask.NameToLayer("Ground");
		}
	}

	void Update()
    {
		if (_lerpPos && _lerpPos._isMoving)
		{
			_canLedgeClimb = false;
		}
		if (_lerpPos && !_lerpPos._isMoving && _originallyCanLedgeClimb)
		{
			_canLedgeClimb = true;
		}
	}
		
	public GroundMaterial groundMaterial = GroundMaterial.Basic;
	public bool _canLedgeClimb = false;
	public bool _noForwardForceOnLedgeJump = false;
	private bool _originallyCanLedgeClimb = false;

	private LerpPosition _lerpPos = null;
}
