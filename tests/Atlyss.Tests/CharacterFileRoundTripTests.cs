// A CharacterFile holding items, appearance and attributes goes through ProfileDataManager's save (BinaryFormatter) and load unchanged;
// a file holding any other type is refused before that type is made.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class CharacterFileRoundTripTests
{
    /// <summary>A type from outside the game's profile files; it notes when a load makes one.</summary>
    [Serializable]
    public class Foreign : IDeserializationCallback
    {
        /// <summary>
        /// Static, so the test can read it after a load without holding an instance. In the code
        /// shown, only OnDeserialization sets it.
        /// </summary>
        public static bool _made;
        public void OnDeserialization(object _sender) => _made = true;
    }

    [Fact]
    public void CharacterFile_SurvivesSaveAndLoad()
    {
        // Static singletons are cleared and a new GUID-named temp folder is chosen first, so
        // profile files and managers from an earlier test cannot affect this one.
        StandIn.Reset();
        StandIn.DataFolder = Path.Combine(Path.GetTempPath(), "atlyss-charfile-" + Guid.NewGuid().ToString("N"));
        Player._mainPlayer = null;
        ProfileDataManager._current = null;
        MainMenuManager _menu = StandIn.NewObject("menu", typeof(MainMenuManager)).GetComponent<MainMenuManager>();
        _menu._mainMenuCondition = MainMenuCondition.CharacterCreation; // saving is allowed while creating a character
        MainMenuManager._current = _menu;
        StandIn.NewObject("profileDataManager", typeof(ProfileDataManager)).SetActive(true); // Awake sets _current and the data path
        ProfileDataManager _pdm = ProfileDataManager._current;

        // Save_ProfileData writes the selected slot, so slot 3 here is also the index that
        // Load_ProfileData(3) reads back and the number in the file name checked later.
        _pdm.SelectedFileIndex = 3;
        // Each nested profile gets non-default values, such as a negative brightness, a -1
        // modifier index and fractional floats, so any field lost on the way would come back as a
        // default and fail an assert below.
        _pdm._characterFile = new CharacterFile
        {
            _nickName = "Tester",
            _version = "1.0",
            _currency = 125,
            _appearanceProfile = new PlayerAppearance_Profile
            {
                _setRaceTag = "imp", _setEye = 2, _setHairStyle = 4, _voicePitch = 1.2f, _boobWeight = 0.5f, _hideHelm = true,
                _hairColorProfile = new ColorAdjustShader_Profile { _hue = 40f, _saturation = 1.5f },
                _miscColorProfile = new ColorAdjustShader_Profile(),
                _setSkinColorProfile = new ColorAdjustShader_Profile { _brightness = -0.25f },
            },
            _statsProfile = new PlayerStats_Profile
            {
                _currentLevel = 7, _classID = "Fighter", _currentExp = 300, _attributePoints = 2,
                _attributes = new[] { new AttributeStruct { _attributeName = "STR", _attributeID = 0, _attributeValue = 5 },
                                      new AttributeStruct { _attributeName = "DEX", _attributeID = 1, _attributeValue = 3 } },
            },
            _inventoryProfile = new[]
            {
                new ItemData { _itemName = "Wooden Sword", _quantity = 1, _maxQuantity = 1, _slotNumber = 0, _modifierIndex = 2, _isEquipped = true },
                new ItemData { _itemName = "Bunbag", _quantity = 12, _maxQuantity = 99, _slotNumber = 1, _modifierIndex = -1 },
            },
            _vanityStruct = new EquipSyncStruct { _helmTag = "Leather Cap", _helmModifier = 1 },
            _isAltWeaponEquipped = true,
        };
        // Save runs before load. The loaded copy is then read by reflection from index 3 of the
        // private _characterFiles array.
        _pdm.Save_ProfileData();
        _pdm.Load_ProfileData(3);

        CharacterFile _loaded = ((CharacterFile[])typeof(ProfileDataManager)
            .GetField("_characterFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_pdm))[3];
        // NotSame shows the checked values came back through a newly built object graph and not
        // from the instance that was saved.
        Assert.NotSame(_pdm._characterFile, _loaded);
        Assert.False(_loaded._isEmptySlot);
        Assert.Equal("Tester", _loaded._nickName);
        Assert.Equal(125, _loaded._currency);
        Assert.True(_loaded._isAltWeaponEquipped);
        Assert.Equal("imp", _loaded._appearanceProfile._setRaceTag);
        Assert.Equal(4, _loaded._appearanceProfile._setHairStyle);
        // Exact float equality is expected because binary serialization stores a float's bits
        // unchanged.
        Assert.Equal(1.2f, _loaded._appearanceProfile._voicePitch);
        Assert.True(_loaded._appearanceProfile._hideHelm);
        Assert.Equal(40f, _loaded._appearanceProfile._hairColorProfile._hue);
        Assert.Equal(-0.25f, _loaded._appearanceProfile._setSkinColorProfile._brightness);
        Assert.Equal(7, _loaded._statsProfile._currentLevel);
        Assert.Equal(2, _loaded._statsProfile._attributes.Length);
        Assert.Equal("DEX", _loaded._statsProfile._attributes[1]._attributeName);
        Assert.Equal(3, _loaded._statsProfile._attributes[1]._attributeValue);
        Assert.Equal(2, _loaded._inventoryProfile.Length);
        Assert.Equal("Wooden Sword", _loaded._inventoryProfile[0]._itemName);
        Assert.True(_loaded._inventoryProfile[0]._isEquipped);
        Assert.Equal(2, _loaded._inventoryProfile[0]._modifierIndex);
        Assert.Equal(12, _loaded._inventoryProfile[1]._quantity);
        Assert.Equal(99, _loaded._inventoryProfile[1]._maxQuantity);
        Assert.Equal("Leather Cap", _loaded._vanityStruct._helmTag);
        // The save must have written a file for slot 3 under the data path's profileCollections
        // folder.
        Assert.True(File.Exists(Application.dataPath + "/profileCollections//characterProfile_3"));

        // a file from elsewhere holding another type is refused (as a corrupt file is), in the character slots and the item bank
        using (FileStream _stream = File.Create(Application.dataPath + "/profileCollections/characterProfile_4"))
            new BinaryFormatter().Serialize(_stream, new Foreign());
        // The same bytes are copied to the item bank's file name, so both load paths read the
        // foreign type.
        File.Copy(Application.dataPath + "/profileCollections/characterProfile_4", Application.dataPath + "/profileCollections/itemBank");
        // Each load must throw SerializationException, the same outcome as a corrupt file, instead
        // of returning an object.
        Assert.Throws<SerializationException>(() => _pdm.Load_ProfileData(4));
        Assert.Throws<SerializationException>(() => _pdm.Load_ItemStorageData());
        // BinaryFormatter calls OnDeserialization only after it has rebuilt the object. A false
        // flag therefore shows that no Foreign was completed by either load.
        Assert.False(Foreign._made);
    }
}
