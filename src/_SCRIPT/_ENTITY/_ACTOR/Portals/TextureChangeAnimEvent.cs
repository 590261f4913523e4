/*
 * Swaps a texture, plays sounds and plays particle systems when its public methods are called with
 * an index. ChangeTexture puts entry _value's texture on material slot _matIndex and starts a
 * countdown from that entry's _bufferTime. When the countdown ends, Update puts back the texture
 * from entry 0. The sound and particle calls are skipped on the host while the host's player is in
 * another scene.
 */
using Mirror;
using UnityEngine;

public class TextureChangeAnimEvent : MonoBehaviour
{
    [Header("Texture Change Event")]
    [SerializeField] private Renderer _render = null;
    [SerializeField] private int _matIndex = 0;
    [SerializeField] private TextureChangeAnimStruct[] _textureStructs;
    private float _textureBufferTime = 0f;
    private bool _isTextureChanged = false;

    [Header("Particle Effects")]
    [SerializeField] private ParticleSystem[] _particleSystems;

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc = null;
    [SerializeField] private AudioClip[] _sfxClips;
    #region Update
    private void Update() 
    {
        if(_textureBufferTime > 0f)
        _textureBufferTime -= Time.deltaTime;

        // The revert runs once per change. For example, a _bufferTime of 0.5 puts entry 0's
        // texture back about 0.5 s after ChangeTexture.
        if(_textureBufferTime <= 0f && _isTextureChanged == true)
        {
            // Renderer.materials returns an array copy, so the changed array has to be assigned
            // back before it takes effect.
            Material[] mats = _render.materials;
            mats[_matIndex].mainTexture = _textureStructs[0]._texture;
            _render.materials = mats;

            _isTextureChanged = false;
        }
    }
    #endregion

    #region Texture Change
    public void ChangeTexture(int _value)
    {
        Material[] mats = _render.materials;
        // _value indexes _textureStructs directly and is not range-checked. Entry 0 is the texture
        // that every change returns to.
        mats[_matIndex].mainTexture = _textureStructs[_value]._texture;
        _render.materials = mats;

        _textureBufferTime = _textureStructs[_value]._bufferTime;
        _isTextureChanged = true;
    }
    #endregion

    #region SFX Initialization
    public void PlaySound(int _index)
    {
        if(_sfxClips == null)
            return;

        if(_sfxClips.Length == 0)
            return;

        if(Player._mainPlayer != null && Player._mainPlayer._isHostPlayer == true && Player._mainPlayer.gameObject.scene != this.gameObject.scene)
            return;


        // _index is not range-checked against _sfxClips. The clip plays as a one-shot at a fixed
        // volume of 0.45.
        _aSrc.PlayOneShot(_sfxClips[_index], 0.45f);
    }
    #endregion

    #region Particle Effect Initialization
    public void PlayParticleSystem(int _index)
    {
        if(Player._mainPlayer != null && Player._mainPlayer._isHostPlayer == true && Player._mainPlayer.gameObject.scene != this.gameObject.scene)
            return;

        _particleSystems[_index].Play();
    }
    #endregion
}
