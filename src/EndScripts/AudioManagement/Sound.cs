/*
 * Serializable per-sound settings edited in the inspector: a clip, its playback and 3D falloff
 * values, and a hidden runtime AudioSource slot.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
	public string name;
	public AudioClip clip;
	[Range(0f, 1f)] public float volume = 1f;
	[Range(0f, 3f)] public float pitch = 1f;
	[Range(0f, 256f)] public int priority;
	[Range(0f, 1f)] public float spatialBlend;
	public AudioRolloffMode rollOff;
	public float dopplerLevel = 0f;
	public float minDistance;
	public float maxDistance = 500f;
	public bool loop;

	[HideInInspector] public AudioSource source;
}
