/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class AudioMixerManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
