/*
 * Component holding two inspector-set boolean flags, with no behaviour of its own.
 */
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class PatternInstanceObject : MonoBehaviour
{
	public bool _hardDifficultyOnly = false;

	public bool _applyEnvironmentHostCameraScale = true;
}
