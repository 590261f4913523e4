/*
 * Keeps one persistent instance that holds the player's key bindings and the per-frame movement
 * and look axis values. On start it reads a JSON profile from a folder under the application data
 * path, or writes default bindings first when none exists. LoadInputData turns the key names
 * stored in the profile back into the KeyCode fields by matching them against every KeyCode name.
 * Each frame, Update fills the axes from either keyboard and mouse or a gamepad, depending on the
 * selected gamepad type, and then applies the inversion flags. Convert_KeyCodeName maps KeyCode
 * names to shorter display labels.
 */
using System;
using System.IO;
using UnityEngine;

public class InputControlManager : MonoBehaviour
{
    [Header("Input Control Management")]
    [SerializeField] private string dataPath = string.Empty;
    /// <summary>
    /// Set by the first instance to wake; later instances destroy their own game object in Awake.
    /// </summary>
    public static InputControlManager current;
    /// <summary>
    /// Chooses whether Update reads keyboard and mouse or gamepad axes. LoadInputData overwrites it
    /// from the loaded profile.
    /// </summary>
    [SerializeField] public GamepadType _setGamepadType = GamepadType.Keyboard;
    /// <summary>
    /// Rebuilt every Update from _setGamepadType and passed to GamepadInput.GetAxis.
    /// </summary>
    [SerializeField] public GamepadInfo _setGamepadInfo = new GamepadInfo();

    /// <summary>
    /// The profile below stores each binding as a KeyCode name string, plus the gamepad type and
    /// sensitivity. JsonUtility writes it to disk, and LoadInputData replaces it with a newly
    /// parsed object.
    /// </summary>
    [Space]

    [SerializeField] public ControlInputProfile _inputProfile = null;

    [SerializeField] public bool isLockDirectionToggled = false;
    /// <summary>
    /// Update clears this on every keyboard-mode frame and leaves it unchanged in gamepad mode.
    /// </summary>
    [SerializeField] public bool isGamePad_Actionbar = false;

    /// <summary>
    /// LoadInputData assigns each KeyCode field here from its matching string in _inputProfile, so
    /// inspector values are replaced once a profile loads.
    /// </summary>
    [Header("Movement Inputs")]
    public KeyCode _up;
    public KeyCode _down;
    public KeyCode _left;
    public KeyCode _right;
    public KeyCode _jump;
    public KeyCode _dash;
    public KeyCode _lockDirection;

    [Header("Action Inputs")]
    public KeyCode _attack;
    public KeyCode _chargeAttack;
    public KeyCode _block;
    public KeyCode _target;
    public KeyCode _interact;
    public KeyCode _flagPvp;
    public KeyCode _resetCamera;
    public KeyCode actionBar_0;
    public KeyCode actionBar_1;
    public KeyCode actionBar_2;
    public KeyCode actionBar_3;
    public KeyCode actionBar_4;
    public KeyCode actionBar_5;
    public KeyCode _recall;
    public KeyCode _quickSwapWeapon;
    public KeyCode _sheatheWeapon;
    public KeyCode _sit;

    /// <summary>
    /// LoadInputData never assigns this one, so it keeps whatever value the inspector gives it.
    /// </summary>
    public KeyCode gamepad_InitActionbar;

    [Header("Items")]
    public KeyCode _consumableSlot_0;
    public KeyCode _consumableSlot_1;
    public KeyCode _consumableSlot_2;
    public KeyCode _consumableSlot_3;
    public KeyCode _consumableSlot_4;

    [Header("UI")]
    public KeyCode _tabMenu;
    public KeyCode _lexiconHotkey;
    public KeyCode _itemMenuHotkey;
    public KeyCode _statMenuHotkey;
    public KeyCode _skillMenuHotkey;
    public KeyCode _questMenuHotkey;
    public KeyCode _whoMenuHotkey;

    public KeyCode _hideUI;

    /// <summary>
    /// The first instance persists across scene loads; any later duplicate removes its whole game
    /// object.
    /// </summary>
    void Awake()
    {
        if (current == null)
        {
            DontDestroyOnLoad(this);
            current = this;
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }

    void Start() 
    {
        dataPath = Application.dataPath + "/profileCollections/inputControl/";
        
        // There are three cases. With no folder, it creates the folder and writes and reloads
        // defaults. With a folder but no file, it writes defaults, which also saves and loads.
        // Otherwise it loads the saved file.
        if (!Directory.Exists(dataPath))
        {
            Debug.Log("Directory 'profileCollections/inputControl' not found. Creating directory...");
            Directory.CreateDirectory(dataPath);
            /// Create new input-profile instance.
            InputProfile_NewProfile();
            // InputProfile_NewProfile already saves and reloads through SetDefaults, so these two
            // calls repeat that round trip.
            SaveInputData();
            LoadInputData();
            return;
        }
        else if (!File.Exists(dataPath + "/inputProfile.json"))
        {
            InputProfile_NewProfile();
        }
        else
        {
            LoadInputData();
        }
    }

    [ContextMenu("Reset Input Profile")]
    public void InputProfile_NewProfile() 
    {
        InputProfile_SetDefaults();
        _inputProfile.isLockDirectionToggled = false;
        _inputProfile.altAxisSensitivity = 1.0f;
    }

    /// <summary>
    /// Stores default keys as name strings, for example KeyCode.W.ToString() gives "W", because the
    /// profile keeps names, not enum values. The lock-direction toggle is not touched here.
    /// </summary>
    public void InputProfile_SetDefaults() 
    {
        _inputProfile._gamepadType = GamepadType.Keyboard;
        _inputProfile.altAxisSensitivity = 1.0f;
     
        /// MOVEMENT
        _inputProfile._jumpInput = KeyCode.Space.ToString();
        _inputProfile._forwardInput = KeyCode.W.ToString();
        _inputProfile._backwardInput = KeyCode.S.ToString();
        _inputProfile._leftInput = KeyCode.A.ToString();
        _inputProfile._rightInput = KeyCode.D.ToString();
        _inputProfile._dashInput = KeyCode.E.ToString();
        _inputProfile._lockDirection = KeyCode.LeftShift.ToString();

        /// ACTION
        _inputProfile._flagPvpInput = KeyCode.V.ToString();
        _inputProfile._resetCameraInput = KeyCode.H.ToString();
        _inputProfile._interactInput = KeyCode.F.ToString();
        _inputProfile._attackInput = KeyCode.Mouse0.ToString();
        _inputProfile._chargeAttackInput = KeyCode.R.ToString();
        _inputProfile._blockInput = KeyCode.Mouse1.ToString();
        _inputProfile._targetInput = KeyCode.Mouse2.ToString();

        _inputProfile.actionBarInput_0 = KeyCode.Alpha1.ToString();
        _inputProfile.actionBarInput_1 = KeyCode.Alpha2.ToString();
        _inputProfile.actionBarInput_2 = KeyCode.Alpha3.ToString();
        _inputProfile.actionBarInput_3 = KeyCode.Alpha4.ToString();
        _inputProfile.actionBarInput_4 = KeyCode.Alpha5.ToString();
        _inputProfile.actionBarInput_5 = KeyCode.Alpha6.ToString();

        _inputProfile._recallInput = KeyCode.G.ToString();
        _inputProfile._quickSwapWeaponInput = KeyCode.Q.ToString();
        _inputProfile._sheatheWeaponInput = KeyCode.Z.ToString();
        _inputProfile._sitInput = KeyCode.X.ToString();

        /// ITEM
        _inputProfile._consumableSlot_0 = KeyCode.F1.ToString();
        _inputProfile._consumableSlot_1 = KeyCode.F2.ToString();
        _inputProfile._consumableSlot_2 = KeyCode.F3.ToString();
        _inputProfile._consumableSlot_3 = KeyCode.F4.ToString();
        _inputProfile._consumableSlot_4 = KeyCode.F5.ToString();

        /// UI
        _inputProfile._tabMenuInput = KeyCode.Tab.ToString();
        _inputProfile._lexiconHotkeyInput = KeyCode.T.ToString();
        _inputProfile._itemMenuHotkeyInput = KeyCode.I.ToString();
        _inputProfile._skillMenuHotkeyInput = KeyCode.K.ToString();
        _inputProfile._statMenuHotkeyInput = KeyCode.P.ToString();
        _inputProfile._questMenuHotkeyInput = KeyCode.L.ToString();
        _inputProfile._whoMenuHotkeyInput = KeyCode.O.ToString();
        _inputProfile._hideUIInput = KeyCode.Backslash.ToString();

        // Saving and then loading fills the KeyCode fields through the same path used for a
        // profile read from disk.
        SaveInputData();
        LoadInputData();
    }

    /// Saves local file-log from inputProfile.
    public void SaveInputData() 
    {
        // Creates the folder if it is missing, then replaces any earlier file with indented JSON
        // of the current profile.
        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }

        var json = JsonUtility.ToJson(_inputProfile, true);
        File.WriteAllText(dataPath + "/inputProfile.json", json);
    }

    /// Load input profile from file.
    /// Rebinds keybindings based on profile load.
    public void LoadInputData() 
    {
        // Only the folder is checked. If it is missing, nothing changes; if the folder exists
        // without the file, File.ReadAllText throws FileNotFoundException.
        if (!Directory.Exists(dataPath))
        {
        }
        else
        {
            string json = File.ReadAllText(dataPath + "/inputProfile.json");
            // Assigns a new object instead of filling the old one, so code holding the previous
            // profile reference does not see these values.
            _inputProfile = JsonUtility.FromJson<ControlInputProfile>(json);

            _setGamepadType = _inputProfile._gamepadType;
            // Copies the sensitivity into the field Update uses to scale mouse movement.
            altAxis_Sensitivity = _inputProfile.altAxisSensitivity;

            // Walks every KeyCode value and compares its name with each saved string. For example,
            // a _forwardInput of "W" sets _up to KeyCode.W. A string that matches no name leaves
            // that binding at its previous KeyCode, and two bindings saved with the same name both
            // receive that key.
            Array a = Enum.GetValues(typeof(KeyCode));
            foreach (KeyCode code in a)
            {
                string key = code.ToString();

                /// MOVEMENT
                if (key == _inputProfile._forwardInput)
                {
                    _up = code;
                }
                if (key == _inputProfile._backwardInput)
                {
                    _down = code;
                }
                if (key == _inputProfile._leftInput)
                {
                    _left = code;
                }
                if (key == _inputProfile._rightInput)
                {
                    _right = code;
                }
                if (key == _inputProfile._jumpInput)
                {
                    _jump = code;
                }
                if (key == _inputProfile._dashInput)
                {
                    _dash = code;
                }
                if (key == _inputProfile._lockDirection)
                {
                    _lockDirection = code;
                }

                /// ACTION
                if (key == _inputProfile._attackInput)
                {
                    _attack = code;
                }
                if (key == _inputProfile._chargeAttackInput)
                {
                    _chargeAttack = code;
                }
                if (key == _inputProfile._blockInput)
                {
                    _block = code;
                }
                if (key == _inputProfile._targetInput)
                {
                    _target = code;
                }
                if (key == _inputProfile._interactInput)
                {
                    _interact = code;
                }
                if (key == _inputProfile._flagPvpInput)
                {
                    _flagPvp = code;
                }
                if (key == _inputProfile._resetCameraInput)
                {
                    _resetCamera = code;
                }

                if (key == _inputProfile.actionBarInput_0)
                {
                    actionBar_0 = code;
                }
                if (key == _inputProfile.actionBarInput_1)
                {
                    actionBar_1 = code;
                }
                if (key == _inputProfile.actionBarInput_2)
                {
                    actionBar_2 = code;
                }
                if (key == _inputProfile.actionBarInput_3)
                {
                    actionBar_3 = code;
                }
                if (key == _inputProfile.actionBarInput_4)
                {
                    actionBar_4 = code;
                }
                if (key == _inputProfile.actionBarInput_5)
                {
                    actionBar_5 = code;
                }

                if (key == _inputProfile._recallInput)
                {
                    _recall = code;
                }
                if (key == _inputProfile._quickSwapWeaponInput)
                {
                    _quickSwapWeapon = code;
                }
                if (key == _inputProfile._sheatheWeaponInput)
                {
                    _sheatheWeapon = code;
                }
                if (key == _inputProfile._sitInput)
                {
                    _sit = code;
                }

                /// ITEM
                if (key == _inputProfile._consumableSlot_0)
                {
                    _consumableSlot_0 = code;
                }
                if (key == _inputProfile._consumableSlot_1)
                {
                    _consumableSlot_1 = code;
                }
                if (key == _inputProfile._consumableSlot_2)
                {
                    _consumableSlot_2 = code;
                }
                if (key == _inputProfile._consumableSlot_3)
                {
                    _consumableSlot_3 = code;
                }
                if (key == _inputProfile._consumableSlot_4)
                {
                    _consumableSlot_4 = code;
                }

                /// UI
                if (key == _inputProfile._tabMenuInput)
                {
                    _tabMenu = code;
                }
                if (key == _inputProfile._lexiconHotkeyInput)
                {
                    _lexiconHotkey = code;
                }
                if (key == _inputProfile._statMenuHotkeyInput)
                {
                    _statMenuHotkey = code;
                }
                if (key == _inputProfile._skillMenuHotkeyInput)
                {
                    _skillMenuHotkey = code;
                }
                if (key == _inputProfile._itemMenuHotkeyInput)
                {
                    _itemMenuHotkey = code;
                }
                if (key == _inputProfile._questMenuHotkeyInput)
                {
                    _questMenuHotkey = code;
                }
                if (key == _inputProfile._whoMenuHotkeyInput)
                {
                    _whoMenuHotkey = code;
                }

                if (key == _inputProfile._hideUIInput)
                {
                    _hideUI = code;
                }
            }
        }
    }

    /// <summary>
    /// Keyboard mode only ever sets these two axes to -1, 0 or 1.
    /// </summary>
    [Header("Input Axis")]
    public float horiz_input = 0f;
    public float vert_input = 0f;
    public bool _invert_HorizInput = false;
    public bool _invert_VertInput = false;

    [Space]

    public float altAxis_Sensitivity = 1.0f;
    public float _analogAltAxisModifier = 2.5f;
    public float altHoriz_input = 0f;
    public float altVert_input = 0f;

    void Update() 
    {
        // Built fresh each frame from the selected type and copied into _setGamepadInfo.
        GamepadInfo padInfo = new GamepadInfo(1, _setGamepadType);
        _setGamepadInfo = padInfo;

        if (_setGamepadType == GamepadType.Keyboard)
        {
            // Held keys set an axis and releasing a key zeroes it. When opposite keys are both
            // held, the later check wins: down over up, right over left. Releasing either key
            // zeroes the axis even if the other is still held, for example releasing A while D
            // stays down leaves horiz_input at 0 until the next frame.
            if (Input.GetKey(_up))
            {
                vert_input = 1.0f;
            }

            if (Input.GetKey(_down))
            {
                vert_input = -1.0f;
            }

            if (Input.GetKey(_left))
            {
                horiz_input = -1.0f;
            }

            if (Input.GetKey(_right))
            {
                horiz_input = 1.0f;
            }

            if (Input.GetKeyUp(_up))
            {
                vert_input = 0.0f;
            }

            if (Input.GetKeyUp(_down))
            {
                vert_input = 0.0f;
            }

            if (Input.GetKeyUp(_left))
            {
                horiz_input = 0.0f;
            }

            if (Input.GetKeyUp(_right))
            {
                horiz_input = 0.0f;
            }

            /// KEYBOARD SETTINGS
            altHoriz_input = Input.GetAxisRaw("Mouse X") * altAxis_Sensitivity;
            // Raw mouse deltas scaled by the profile sensitivity drive the alternate axes. For
            // example, a Mouse X delta of 0.5 at sensitivity 2 gives altHoriz_input = 1.0.
            altVert_input = Input.GetAxisRaw("Mouse Y") * altAxis_Sensitivity;

            isGamePad_Actionbar = false;
        }
        else
        {
            // Gamepad mode overwrites all four axes every frame instead of latching, and no
            // sensitivity factor is applied on this path.
            horiz_input = GamepadInput.GetAxis(GamepadAxis.LeftX, padInfo);
            vert_input = GamepadInput.GetAxis(GamepadAxis.LeftY, padInfo);
            altHoriz_input = GamepadInput.GetAxis(GamepadAxis.RightX, padInfo);
            altVert_input = GamepadInput.GetAxis(GamepadAxis.RightY, padInfo);
        }

        // Inversion affects only the alternate axes, after either input source has filled them.
        if (_invert_HorizInput)
        {
            altHoriz_input *= -1.0f;
        }

        if (_invert_VertInput)
        {
            altVert_input *= -1.0f;
        }

        // Checked in both modes. CameraFunction._current must exist when the reset key is pressed.
        if (Input.GetKeyDown(_resetCamera))
        {
            CameraFunction._current.CameraReset_Lerp();
        }
    }

    /// <summary>
    /// Unlisted names pass through unchanged. For example, "Alpha3" becomes "3", "Mouse0" becomes
    /// "Left Mouse", "None" becomes "Unbound" and "Q" stays "Q". A null argument falls to the
    /// default branch and is returned as null.
    /// </summary>
    public string Convert_KeyCodeName(string _string)
    {
        string newString = "";

        switch (_string)
        {
            case "None":
                newString = "Unbound";
                break;
            case "Alpha1":
                newString = "1";
                break;
            case "Alpha2":
                newString = "2";
                break;
            case "Alpha3":
                newString = "3";
                break;
            case "Alpha4":
                newString = "4";
                break;
            case "Alpha5":
                newString = "5";
                break;
            case "Alpha6":
                newString = "6";
                break;
            case "Alpha7":
                newString = "7";
                break;
            case "Alpha8":
                newString = "8";
                break;
            case "Alpha9":
                newString = "9";
                break;
            case "Alpha0":
                newString = "0";
                break;
            case "LeftShift":
                newString = "LShift";
                break;
            case "RightShift":
                newString = "RShift";
                break;
            case "Mouse0":
                newString = "Left Mouse";
                break;
            case "Mouse1":
                newString = "Right Mouse";
                break;
            case "Mouse2":
                newString = "Middle Mouse";
                break;
            case "LeftControl":
                newString = "Left Ctrl";
                break;
            case "RightControl":
                newString = "Right Ctrl";
                break;
            case "UpArrow":
                newString = "Up Arrow";
                break;
            case "DownArrow":
                newString = "Down Arrow";
                break;
            case "LeftArrow":
                newString = "Left Arrow";
                break;
            case "RightArrow":
                newString = "Right Arrow";
                break;
            case "Mouse3":
                newString = "Mouse 3";
                break;
            case "Mouse4":
                newString = "Mouse 4";
                break;
            case "Mouse5":
                newString = "Mouse 5";
                break;
            case "Mouse6":
                newString = "Mouse 6";
                break;
            case "BackQuote":
                newString = "Tilde";
                break;
            default:
                newString = _string;
                break;
        }
        return newString;
    }
}
