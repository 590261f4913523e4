/*
 * Drives the overhead UI that each client shows for a player or creep: a name tag with a coloured
 * level, a health bar, the local player's stamina wheel, and a list of floating damage numbers.
 * Update waits until GameManager._current and Player._mainPlayer exist. It then refreshes the
 * player and creep references from StatusEntity and runs the four display steps every frame. Each
 * decision is measured against the main player: its scene, map instance, level and position decide
 * what this entity shows. The server sends numbers through Target_Display_FloatingNumber, which
 * adds slots that the per-frame pass later removes.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;
using System.Collections.Generic;

public class StatusEntityGUI : NetworkBehaviour
{
    /// <summary>
    /// Holds the health, stamina and target state that every display step reads.
    /// </summary>
    private StatusEntity _statusEntity;
    /// <summary>
    /// Refreshed from StatusEntity each Update, so it tracks whether this entity is currently a
    /// player.
    /// </summary>
    private Player _isPlayer;
    private PlayerStats _pStats;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;
    private Creep _isCreep;

    [Header("Status Entity UI")]
    [SerializeField] private NameTagElement _nameTagElement = null;
    [SerializeField] private GameObject _healthBarObject = null;
    [SerializeField] private Image _healthBarFill = null;
    
    [Space(5)]
    [SerializeField] private CanvasGroup _stamWheelGroup = null;
    [SerializeField] private Image _stamWheelFill = null;
    [SerializeField] private Image _stamWheelGhostFill = null;
    [SerializeField] private Image _stamWheelBackdrop = null;

    /// <summary>
    /// Kept between frames; it is overwritten only when one of the colour bands below matches.
    /// </summary>
    private string _lvlDisp;
    private float _healthFillAmount;
    /// <summary>
    /// Smoothed fill values carried across frames so the wheel eases toward the real stamina ratio.
    /// </summary>
    private float _stamFillAmount;
    private float _stamGhostFillAmount;

    [Space(5)]
    public List<DamageNumberSlot> _floatNumberSlots = new List<DamageNumberSlot>();

    private void Awake()
    {
        _statusEntity = GetComponent<StatusEntity>();
        // The bar starts hidden until Client_HealthbarDisplay finds the entity damaged and in
        // range.
        _healthBarObject.SetActive(false);
    }

    private void Update()
    {
        if(!GameManager._current)return;
        if(!Player._mainPlayer)return;

        // Cachee variables.
        _isPlayer = _statusEntity._isPlayer;
        _isCreep = _statusEntity._isCreep;

        // Basically Awake().
        if(_isPlayer)
        {
            // Looked up once, on the first frame the entity is a player, and reused after that.
            if(!_pStats)
                _pStats = GetComponent<PlayerStats>();

            if(!_pCombat)
                _pCombat = GetComponent<PlayerCombat>();
        }

        // Functions go here:
        Client_NameTagDisplay();
        Client_HealthbarDisplay();
        Client_StaminaWheelDisplay();
        Client_Iterate_FloatNumberSlots();
    }

    //the client destroys the floating number slots after a certain duration reaches 0;
    [ClientCallback]
    void Client_Iterate_FloatNumberSlots()
    {
        // Removes at most one slot per call, because each removal returns at once. Several stale
        // slots are therefore cleared over successive frames, which also avoids skipping an index
        // after RemoveAt.
        if(_floatNumberSlots.Count <= 0){return;}

        for (int n = 0; n < _floatNumberSlots.Count; n++)
        {
            //if is null, remove slot;
            if(_floatNumberSlots[n] == null)
            {
                _floatNumberSlots.RemoveAt(n);
                return;
            }

            // if value has no associated numberSlot.
            if(!_floatNumberSlots[n]._netObj)
            {
                // The followed NetworkIdentity is gone, so the floating text has nothing to track.
                _floatNumberSlots.RemoveAt(n);
                return;
            }

            // If duratino reaches 0, remove slot:
            if(_floatNumberSlots[n]._floatValue._displayTimer <= 0)
            {
                _floatNumberSlots.RemoveAt(n);
                return;
            }

        }
    }

    [ClientCallback]
    void Client_NameTagDisplay()
    {
        // Its level is the reference for the colour bands, and it is fetched every frame.
        PlayerStats _mainPlayerStats = Player._mainPlayer.GetComponent<PlayerStats>();
        _pVisual = GetComponent<PlayerVisual>();

        string _suffixTag = string.Empty;
        string _setNickName = string.Empty;
        // If neither helper runs, these defaults give a compare of 0 and a label of lv-1.
        int _lvlCompare = 0;
        int _lvlDisplay = 1; 

        //if the host is in a different scene, disable name tags.
        if(Player._mainPlayer._isHostPlayer == true && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            // Only the host's own client hides tags for entities in another scene.
            _nameTagElement._enableNameTag = false;
            return;
        }

        // Both local functions write the captured locals above, so they must run before the colour
        // bands read them.
        Client_DisplayNameTag_Player();
        Client_DisplayNameTag_Creep();

        #region "Determine and Display Name Colors For Creeps and Players"

        // Lower level than the main player
        if(_lvlCompare <= -3 && _lvlCompare > -5)
            _lvlDisp = string.Format("<color=#afff00>(lv-{0})</color>", _lvlDisplay);
        else if(_lvlCompare <= -5 && _lvlCompare > -6)
            _lvlDisp = string.Format("<color=lime>(lv-{0})</color>", _lvlDisplay);
        else if(_lvlCompare <= -6)
            _lvlDisp = string.Format("<color=grey>(lv-{0})</color>", _lvlDisplay);

        // Similar or higher level than the main player
        if(_lvlCompare > -3 && _lvlCompare < 3)
            _lvlDisp = string.Format("<color=yellow>(lv-{0})</color>", _lvlDisplay);
        else if(_lvlCompare >= 3 && _lvlCompare < 5)
            _lvlDisp = string.Format("<color=orange>(lv-{0})</color>", _lvlDisplay);
        else if(_lvlCompare >= 5)
            _lvlDisp = string.Format("<color=red>(lv-{0})</color>", _lvlDisplay);

        // For a creep at level 12 seen by a level 8 player, the compare is 4, which falls in the 3
        // to 4 band, so the label reads orange "(lv-12)". Compares of -3 or below match only the
        // first chain.
        _nameTagElement._nicknameText.text =  _suffixTag + _setNickName + " <b>" + _lvlDisp + "</b>";
        
        #endregion

        void Client_DisplayNameTag_Player()
        {
            if(!_isPlayer)return;

            #region "Initiation of Name Display Values"

            // Another player in a different map instance never gets a tag.
            if(!isLocalPlayer && (_isPlayer.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance))
                _nameTagElement._enableNameTag = false;
            else
            {
                // If this player is the local player, exit method:
                if(_isPlayer == Player._mainPlayer)
                {
                    if(SettingsManager._current._networkDisplayLocalNameTag.isOn)
                    {
                        _nameTagElement._enableNameTag = true;
                    }
                    else
                    {
                        _nameTagElement._enableNameTag = false;
                        // This return leaves only the local function. The caller still writes the
                        // text, using the default name and level.
                        return;
                    }
                }
                //Handle visibility of Player nametag object.
                if(_isPlayer._bufferingStatus || _pVisual._forceHidden)
                {
                    _nameTagElement._enableNameTag = false;
                }
                else
                {
                    // Otherwise visibility follows the global UI toggle.
                    _nameTagElement._enableNameTag = InGameUI._current._displayUI;
                
                
                    _setNickName = _isPlayer._nickname;

                    // A positive difference means this player outranks the main player.
                    _lvlCompare = _pStats._currentLevel - _mainPlayerStats._currentLevel;
                    _lvlDisplay = _pStats._currentLevel;

                    _suffixTag = string.Empty;
                    
                    if(_isPlayer._isAfk)   _suffixTag = "<color=cyan>(AFK)</color> ";
                    // The host tag is added only when the setting is on and the session is not
                    // solo. It is appended after any AFK tag.
                    if(_isPlayer._isHostPlayer && SettingsManager._current._networkDisplayHostTag && !AtlyssNetworkManager._current._soloMode) _suffixTag += "[HOST] ";
                }

            }

            #endregion
        }

        void Client_DisplayNameTag_Creep()
        {
            if(!_isCreep)return;

            _setNickName = _isCreep._creepDisplayName;
            _lvlDisplay = _isCreep._creepLevel;

            _lvlCompare = _isCreep._creepLevel - _mainPlayerStats._currentLevel;

            // Enemy tags need the setting, the UI toggle, remaining health, and the creep not
            // being targeted.
            _nameTagElement._enableNameTag = (SettingsManager._current._displayEnemyNameTags.isOn && InGameUI._current._displayUI && _statusEntity._currentHealth > 0 && !_statusEntity._isTargeted);

        }
    }

    [ClientCallback]
    void Client_HealthbarDisplay()
    {
        if(!_healthBarObject)return;

        // Disable healthbar if scene is different.
        if(gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            _healthBarObject.SetActive(false);
            return;
        }

        // Distance check.
        float _distance = Vector3.Distance(transform.position, Player._mainPlayer.transform.position);

        // Entities 50 units or more from the main player hide their bar.
        if(_distance >= 50)
        {
            _healthBarObject.SetActive(false);
            return;
        }

        int _maxHealth = 0;
        // Each helper sets the max health by ref for its own entity kind and toggles the bar. A
        // creep's helper runs after a player's.
        Client_HandleHealthbarDisplay_Player(ref _maxHealth);
        Client_HandleHealthbarDisplay_Creep(ref _maxHealth);

        // For 30 health out of 120, the fill is 0.25.
        _healthFillAmount = (float)_statusEntity._currentHealth / (float)_maxHealth; 
        _healthBarFill.fillAmount = _healthFillAmount;
    }

    [ClientCallback]
    void Client_StaminaWheelDisplay()
    {
        // Only enable this for the local player because you only care about your own stamina status.
        if(!_isPlayer)return;

        if(!_stamWheelGroup)return;

        // Local player check;
        if(!isLocalPlayer)
        {
            // Other players' wheels are kept invisible on this client.
            _stamWheelGroup.alpha = 0;
            return;
        }

        // Scene check:
        if(gameObject.scene != Player._mainPlayer.gameObject.scene || !isLocalPlayer)
        {
            _stamWheelGroup.alpha = 0;
            return;
        }

        // Player is in a state irrelevant to combat.
        if(_isPlayer._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            _stamWheelGroup.alpha = 0;
            return;
        }

        int _maxStamina = _pStats._statStruct._maxStamina;

        // Negative stamina buffer:
        if(_statusEntity._regenStamBuffer < 0)
            _stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.red, 6.5f * Time.deltaTime);
        else
            _stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.grey, 6.5f * Time.deltaTime);

        // Hide wheel if player is not in an active combat state:
        if(_pCombat._isBlocking)
            _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1, 8.5f * Time.deltaTime);
        else
        {
            if(_statusEntity._currentStamina >= _maxStamina)
            {
                _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 0, 8.5f * Time.deltaTime);
                // At full stamina with no block, both fills snap to 1, so the wheel fades out
                // showing a full ring.
                _stamFillAmount = 1;
                _stamGhostFillAmount = 1;
            }
            else
                _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1, 8.5f * Time.deltaTime);
        }
        
        // Set values:
        _stamFillAmount = _stamFillAmount + (((float)_statusEntity._currentStamina / (float)_maxStamina) - _stamFillAmount) * 0.2f;
        // A max stamina of 0 with 0 current gives 0/0 = NaN, which is reset to 0.
        if(float.IsNaN(_stamFillAmount))
            _stamFillAmount = 0;

        // Each call closes 20% of the gap, and the step is not scaled by Time.deltaTime. From 1.0
        // toward 50/100, the first step gives 1 + (0.5 - 1) × 0.2 = 0.9.
        _stamWheelFill.fillAmount = _stamFillAmount;

        // Ghost fill:
        _stamGhostFillAmount = _stamGhostFillAmount + (((float)_statusEntity._currentStamina / (float)_maxStamina) - _stamGhostFillAmount) * 0.045f;
        if(float.IsNaN(_stamGhostFillAmount))
            _stamGhostFillAmount = 0;

        // The ghost closes only 4.5% per call, giving 0.9775 in the same example. It lags behind
        // the main fill to show recent loss.
        _stamWheelGhostFill.fillAmount = _stamGhostFillAmount;
    }

    /// <summary>
    /// Runs only on the client that owns this object. That client tracks the spawned text so the
    /// slot can be pruned when its timer ends.
    /// </summary>
    [TargetRpc]
    public void Target_Display_FloatingNumber(NetworkIdentity _followObj, FloatTextColor _floatTextColor, int _value)
    {
        if(!Player._mainPlayer)return;
        // Numbers are dropped while the main player is buffering or in another scene.
        if(Player._mainPlayer._bufferingStatus)return;

        if(gameObject.scene != Player._mainPlayer.gameObject.scene)return;

        DamageNumberSlot _dNumSlot = new DamageNumberSlot
        {
            _netObj = _followObj,
            _floatValue = GameManager._current.Spawn_FloatingText(_value, _followObj, _floatTextColor, 9f, 65.5f)
        };
        _floatNumberSlots.Add(_dNumSlot);
    }

    #region

    void Client_HandleHealthbarDisplay_Player(ref int _maxHealth)
    {
        if(!_isPlayer)return;

        if(isLocalPlayer)
        {
            // The local player never sees its own overhead bar.
            _healthBarObject.SetActive(false);
            return;
        }

        _maxHealth = _pStats._statStruct._maxHealth;

        // The bar shows only while damaged and still alive.
        if(_statusEntity._currentHealth < _maxHealth && _statusEntity._currentHealth > 0)
            _healthBarObject.SetActive(true);
        else
            _healthBarObject.SetActive(false);
    }

    void Client_HandleHealthbarDisplay_Creep(ref int _maxHealth)
    {
        if(!_isCreep)return;

        if(!_isCreep._scriptCreep)return;

        // The creep's visual data controls whether it has a bar, and at what height and size.
        GeneralCreepVisual _genVisual = _isCreep._scriptCreep._generalCreepVisual;

        _maxHealth = _isCreep._statStruct._maxHealth;

        if(_genVisual._showHealthBar && _statusEntity._currentHealth > 0 && _isCreep._isTargetable == true)
        {
            // Set healthbar Y position according to mesh bounds.
            Transform _thisTransform = _healthBarObject.transform;
            // Only Y is replaced, so the bar sits at the height given by the visual data.
            _thisTransform.localPosition = new Vector3(_thisTransform.localPosition.x, _genVisual._healthBarYPosition, _thisTransform.localPosition.z);
            _thisTransform.localScale = _genVisual._healthBarSize;

            if(_statusEntity._currentHealth < _maxHealth && _statusEntity._currentHealth > 0)
                _healthBarObject.SetActive(true);
            else
                _healthBarObject.SetActive(false);
        }
        else
            _healthBarObject.SetActive(false);
    }
    #endregion
}
