/*
 * Serializable data pairing two input strings with a UI Button and its Text label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class KeyBindButton
{
	public string _inputReference = string.Empty;
	public string _keyBind = string.Empty;
	public Button _button;
	public Text _buttonLabel;
	public bool waitForKeyPress;
}
