/*
 * DRIVES THE CLIENT-SIDE SPELL VISUALS AND SOUNDS OF ONE PLAYER: A GROUND GLYPH LIGHT, CHARGE AND
 * CAST PARTICLES AT EACH HAND, AND CHARGE, CAST AND INTERRUPT AUDIO. PLAY_CHANNELEFFECT STORES THE
 * SKILL, CLEARS THE OFF FLAG, SETS UP THE GLYPH AND SPAWNS THE CHARGE EFFECTS. EACH FRAME, UPDATE
 * FADES THE CHARGE AUDIO, MOVES THE EFFECTS TO THE HAND BONES, AND EITHER GROWS THE GLYPH TOWARD
 * THE SKILL'S VALUES OR FADES IT OUT. PLAY_CASTEFFECT SPAWNS THE CAST EFFECTS, THEN CALLS
 * STOP_CHANNELEFFECT, WHICH SETS THE FLAGS THAT MAKE UPDATE WIND DOWN THE CHARGE VISUALS. EVERY
 * PUBLIC ENTRY AND UPDATE DO NOTHING ON A SERVER-ONLY PLAYER.
 */
using UnityEngine;

public class PlayerCastEffect : MonoBehaviour {
    /// <summary>
    /// FOUND IN A PARENT DURING AWAKE; EVERY METHOD READS IT, SO THIS COMPONENT NEEDS A PLAYER
    /// ABOVE IT.
    /// </summary>
    private Player _player;

    private ScriptableSkill _currentSkill = null;

    [Header("Spell Charging")]
    [SerializeField] private Light _groundGlyphObject = null;
    [SerializeField] private ParticleSystem _interruptCastEffect = null;
    [SerializeField] private AudioSource _chargeAsrc = null;

    /// <summary>
    /// TRUE LERPS THE CHARGE VOLUME TOWARD 0, FALSE TOWARD 0.55.
    /// </summary>
    private bool _fadeChannelASrc = false;
    /// <summary>
    /// TRUE MEANS NO CHANNEL IS RUNNING. ONLY PLAY_CHANNELEFFECT SETS IT FALSE.
    /// </summary>
    private bool _isOff = true;

    [Header("Spell Casting")]
    [SerializeField] private AudioSource _castAsrc = null;
    [SerializeField] private AudioSource _castInterruptAsrc = null;

    // CACHE.
    private GameObject _leftSpellCharge;
    /// <summary>
    /// EACH FIELD HOLDS THE INSTANCE FROM THE LATEST CHANNEL OR CAST CALL, AND STAYS NULL UNTIL
    /// THAT FIRST CALL, HENCE THE NULL CHECKS IN UPDATE.
    /// </summary>
    private GameObject _rightSpellCharge;
    private GameObject _leftSpellCast;
    private GameObject _rightSpellCast;

    private void Awake() {
        _player = GetComponentInParent<Player>();
    }
    private void Start() {
        // START IN THE SAME STATE STOP_CHANNELEFFECT LEAVES: GLYPH DARK AND OFF, CHARGE AUDIO
        // SILENT.
        _groundGlyphObject.intensity = 0.0f;
        _groundGlyphObject.enabled = false;
        _chargeAsrc.volume = 0.0f;
        _fadeChannelASrc = true;
        _isOff = true;
    }

    private void Update() => Handle_CastEffectConditions();

    private void Handle_CastEffectConditions() {
        if (_player.isServerOnly) { return; }

        // NO VISUALS UNTIL A LOCAL MAIN PLAYER EXISTS.
        if (!Player._mainPlayer) { return; }
 
        // THE AMBIENT SOUND OF SKILL CHARGING. FADES IN AND OUT.
        if (!_fadeChannelASrc) { _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, .55f, 2.5f * Time.deltaTime); } else
            { _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, 0f, 2.5f * Time.deltaTime); }

        // PLAYER VISUAL REF.
        var pra = _player.GetComponent<PlayerVisual>()._playerRaceModel;
        // THE VOLUME FADE ABOVE STILL RUNS WHEN THIS RETURNS. AT 60 FPS THE LERP FACTOR IS 2.5 /
        // 60, ABOUT 0.042, SO THE VOLUME CLOSES ABOUT 4% OF ITS GAP TO 0.55 OR 0 EACH FRAME.
        if (!pra) { return; }

        // THE VFX PARTICLE EFFECT THAT TRAILS THE TRANSFORM OF EACH HAND THROUGHOUT SPELL CASTING.
        if (_leftSpellCast) { _leftSpellCast.transform.position = pra._leftHandBone.position; }
        // CAST EFFECTS FOLLOW THE HANDS WHETHER OR NOT A CHANNEL IS ACTIVE.
        if (_rightSpellCast) { _rightSpellCast.transform.position = pra._rightHandBone.position; }

        // THE ARRAY OF CONDITIONS THAT SHOULD BE MET TO EITHER CHARGE OR END CHANNELING EFFECTS.
        if (_player.Network_playerMapInstance == null && !_player._bufferingStatus || _player._currentPlayerCondition != PlayerCondition.ACTIVE) { 
            if (_leftSpellCharge) { _leftSpellCharge.GetComponent<ParticleSystem>().Stop(); }
            if (_rightSpellCharge) { _rightSpellCharge.GetComponent<ParticleSystem>().Stop(); }
            _groundGlyphObject.intensity = 0.0f;
            _groundGlyphObject.enabled = false;
            _fadeChannelASrc = true;
            _isOff = true;
        }
        else {
            // NO CHANNEL IS RUNNING, SO THE GLYPH FADES QUICKLY. AT 60 FPS THE FACTOR IS 28.5 /
            // 60, ABOUT 0.475, SO THE INTENSITY ROUGHLY HALVES EACH FRAME UNTIL IT IS DISABLED AT
            // 0.1.
            if (_isOff) {
                if (_leftSpellCharge) { _leftSpellCharge.GetComponent<ParticleSystem>().Stop(); }
                if (_rightSpellCharge) { _rightSpellCharge.GetComponent<ParticleSystem>().Stop(); }
                _groundGlyphObject.intensity = Mathf.Lerp(_groundGlyphObject.intensity, 0f, 28.5f * Time.deltaTime);

                if (_groundGlyphObject.intensity <= .1f) { _groundGlyphObject.enabled = false; }// RESET THE MEMBERS.
                return; 
            }

            // _ISOFF IS FALSE ONLY AFTER PLAY_CHANNELEFFECT HAS STORED A SKILL WITH AN EFFECT
            // COLLECTION, SO _CURRENTSKILL IS SET HERE.
            var ccol = _currentSkill._castEffectCollection;
            // GROUND GLYPH EFFECTS.
            if (ccol._channelGroundGlyphTexture) {
                if (_currentSkill._useGlyphEffect) {
                    _groundGlyphObject.enabled = true;
                    // THE SPOT ANGLE NARROWS FROM THE 179 SET IN PLAY_CHANNELEFFECT WHILE THE
                    // INTENSITY RISES FROM ITS FADED VALUE.
                    _groundGlyphObject.spotAngle = Mathf.Lerp(_groundGlyphObject.spotAngle, ccol._groundGlyphSpotAngleSize, 14.5f * Time.deltaTime);
                    _groundGlyphObject.intensity = Mathf.Lerp(_groundGlyphObject.intensity, ccol._groundGlyphIntensity, 4.5f * Time.deltaTime);
                }
            }

            // FOLLOW PLAYER SKELETAL HANDS TO SIMULATE CHANNELING.
            _leftSpellCharge.transform.position = pra._leftHandBone.position;
            _rightSpellCharge.transform.position = pra._rightHandBone.position;
        }
    }

    /// <summary>
    /// THE INTERRUPTED SKILL CAST VFX.
    /// </summary>
    public void Play_InterruptEffect() {
        if (_player.isServerOnly) { return; }

        _interruptCastEffect.Play();
        // A SMALL RANDOM PITCH SPREAD, 1 TO 1.105, SO REPEATED INTERRUPTS DO NOT SOUND IDENTICAL.
        _castInterruptAsrc.pitch = Random.Range(1f, 1.105f);
        if (_castInterruptAsrc.isActiveAndEnabled) { _castInterruptAsrc.Play(); }
    }
    /// <summary>
    /// THE CHANNELING EFFECT, WHILE PLAYER CONTROLLER IS INITIALIZING A SPELL CAST.
    /// </summary>
    public void Play_ChannelEffect(ScriptableSkill _skill) {
        if (_player.isServerOnly) { return; }

        // WITHOUT A COLLECTION, NO CHANNEL STATE STARTS AND _ISOFF KEEPS ITS VALUE.
        if (!_skill._castEffectCollection) { return; }

        var ccol = _skill._castEffectCollection;
        _currentSkill = _skill;
        _isOff = false;

        // GROUND GLYPH.
        if (ccol._channelGroundGlyphTexture) {
            if (_currentSkill._useGlyphEffect) {
                // START WIDE SO THAT UPDATE'S LERP SHRINKS THE GLYPH TOWARD THE SKILL'S SIZE.
                _groundGlyphObject.spotAngle = 179f;
                // INITIALIZE GROUND GLYPH MEMBERS.
                _groundGlyphObject.GetComponent<RotateObject>().Alter_RotationValues(new Vector3(0f, 0f, ccol._channelGroundGlyphRotationSpeed));
                _groundGlyphObject.cookie = ccol._channelGroundGlyphTexture;
                _groundGlyphObject.color = ccol._groundGlyphColor;
            }
        }

        // VFX.
        _leftSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);
        // ONE INSTANCE PER HAND FROM THE SAME PREFAB, PARENTED HERE. UPDATE MOVES THEM TO THE HAND
        // BONES.
        _rightSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);

        if (ccol._channelSound) {
            _chargeAsrc.clip = ccol._channelSound;
            // FOR EXAMPLE, A PITCH OF 1.0 GIVES A RANDOM PITCH IN 1.0 TO 1.0105.
            _chargeAsrc.pitch = Random.Range(ccol._channelSoundPitch, ccol._channelSoundPitch + 0.0105f);
            if (_chargeAsrc.isActiveAndEnabled) { _chargeAsrc.Play(); }
            // THE FADE-IN STARTS ONLY WHEN THE SKILL HAS A CHANNEL SOUND.
            _fadeChannelASrc = false;
        }
    }
    public void Stop_ChannelEffect() {
        if (_player.isServerOnly) { return; }

        // UPDATE THEN STOPS THE CHARGE PARTICLES AND FADES THE GLYPH AND THE AUDIO.
        _currentSkill = null;
        _fadeChannelASrc = true;
        _isOff = true;
    }
    /// <summary>
    /// THE SPELL CASTING VFX WHEN PLAYING A SPELL ANIMATION.
    /// </summary>
    public void Play_CastEffect() {
        if (_player.isServerOnly) { return; }

        // NEEDS A PRIOR PLAY_CHANNELEFFECT, BECAUSE STOP_CHANNELEFFECT CLEARS THE SKILL.
        if (!_currentSkill) { return; }
        if (!_currentSkill._castEffectCollection) { return; }
        var ccol = _currentSkill._castEffectCollection;

        _leftSpellCast = Instantiate(ccol._castSkillEffect, transform.position, Quaternion.identity, transform);
        _rightSpellCast = Instantiate(ccol._castSkillEffect, transform.position, Quaternion.identity, transform);

        if (ccol._castSound) {
            _castAsrc.pitch = Random.Range(ccol._castSoundPitch, ccol._castSoundPitch + 0.0105f);
            if (_castAsrc.enabled) { _castAsrc.PlayOneShot(ccol._castSound); }
        }

        // CALLED LAST BECAUSE IT CLEARS _CURRENTSKILL, WHICH THE LINES ABOVE READ. THE CAST
        // INSTANCES KEEP FOLLOWING THE HANDS IN UPDATE.
        Stop_ChannelEffect();
    }
}
