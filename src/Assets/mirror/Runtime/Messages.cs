/*
 * Converts the game's network messages and data records to and from bytes for Mirror, and
 * registers those converters in Mirror's generic lookup so that Writer<T> and Reader<T> can find
 * them. Each type has a _Write_ method that emits its fields one after another through a
 * NetworkWriter, and a matching _Read_ method that takes the same fields, in the same order, from
 * a NetworkReader. The wire carries no field names or per-field lengths, so the two halves must
 * agree exactly. Optional reference-type parts such as profiles and item data start with a bool
 * that is false for null. Types converted by a plain cast go out as one byte each, except
 * FloatTextColor, which goes out as an int. InitReadWriters fills the lookup once at startup,
 * before the first scene loads, and the array helpers resolve their element converters through
 * that lookup when they run.
 */
using System;
using UnityEngine;

#pragma warning disable CS1591 // Disable warnings about missed XML docs for now

#pragma warning disable CS8981
namespace Mirror
{
    /// <summary>
    /// Static holder for every converter and for the registration routine. Apart from the writer or
    /// reader passed in, the only state these methods touch is Mirror's static
    /// Writer&lt;T&gt;.write and Reader&lt;T&gt;.read slots. InitReadWriters assigns those slots,
    /// and the array readers and writers look up their element converters in them at call time.
    /// </summary>
    public static class GeneratedNetworkCode
    {
        /// <summary>
        /// TimeSnapshotMessage carries no fields on the wire. Reading consumes no bytes and yields
        /// the type's default value, so the receiver learns only that a message of this type
        /// arrived.
        /// </summary>
        public static Mirror.TimeSnapshotMessage _Read_Mirror_TimeSnapshotMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        /// <summary>
        /// Writes zero bytes, matching the read above. If fields are ever added to this message,
        /// both methods must be extended with the same fields in the same order, or the receiver
        /// will start reading later data at the wrong offset.
        /// </summary>
        public static void _Write_Mirror_TimeSnapshotMessage(Mirror.NetworkWriter writer, Mirror.TimeSnapshotMessage value)
        {
        }
        /// <summary>
        /// ReadyMessage, NotReadyMessage and AddPlayerMessage follow the same empty pattern. Each
        /// writer emits nothing, and each reader consumes nothing and returns default.
        /// </summary>
        public static Mirror.ReadyMessage _Read_Mirror_ReadyMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        public static void _Write_Mirror_ReadyMessage(Mirror.NetworkWriter writer, Mirror.ReadyMessage value)
        {
        }
        public static Mirror.NotReadyMessage _Read_Mirror_NotReadyMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        public static void _Write_Mirror_NotReadyMessage(Mirror.NetworkWriter writer, Mirror.NotReadyMessage value)
        {
        }
        /// <summary>
        /// AddPlayerMessage has no fields here either. Any data to accompany a request for a player
        /// has to travel in some other message, because this reader always returns default.
        /// </summary>
        public static Mirror.AddPlayerMessage _Read_Mirror_AddPlayerMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        public static void _Write_Mirror_AddPlayerMessage(Mirror.NetworkWriter writer, Mirror.AddPlayerMessage value)
        {
        }
        /// <summary>
        /// Reads the scene name, then the operation, then the custom-handling flag, matching
        /// _Write_Mirror_SceneMessage below. The operation goes through
        /// _Read_Mirror_SceneOperation, so it shares its one-byte encoding with the registered
        /// Reader&lt;SceneOperation&gt;.
        /// </summary>
        public static Mirror.SceneMessage _Read_Mirror_SceneMessage(Mirror.NetworkReader reader) => new Mirror.SceneMessage
        {
            sceneName = reader.ReadString(),
            sceneOperation = _Read_Mirror_SceneOperation(reader),
            customHandling = reader.ReadBool()
        };
        /// <summary>
        /// Reads one byte and casts it straight to SceneOperation with no range check. A byte that
        /// matches no named member still becomes a SceneOperation with that numeric value.
        /// </summary>
        public static Mirror.SceneOperation _Read_Mirror_SceneOperation(Mirror.NetworkReader reader) => (Mirror.SceneOperation)reader.ReadByte();
        /// <summary>
        /// The order here is the wire contract for scene messages: a string, then the operation
        /// byte, then a bool. For example, an operation with underlying value 1 and customHandling
        /// true end the message with a 1 byte followed by another 1 byte.
        /// </summary>
        public static void _Write_Mirror_SceneMessage(Mirror.NetworkWriter writer, Mirror.SceneMessage value)
        {
            writer.WriteString(value.sceneName);
            _Write_Mirror_SceneOperation(writer, value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }
        /// <summary>
        /// The cast keeps only the low eight bits of the underlying value. This encoding therefore
        /// round-trips only values from 0 to 255; an underlying value of 256 would be sent as 0.
        /// </summary>
        public static void _Write_Mirror_SceneOperation(Mirror.NetworkWriter writer, Mirror.SceneOperation value) => writer.WriteByte((byte)value);
        /// <summary>
        /// A command is a uint object id, a one-byte component index, a ushort function hash and a
        /// length-prefixed payload segment, read in exactly that order. The byte index limits
        /// addressable components on one object to indexes 0 to 255, and the hash ranges from 0 to
        /// 65535.
        /// </summary>
        public static Mirror.CommandMessage _Read_Mirror_CommandMessage(Mirror.NetworkReader reader) => new Mirror.CommandMessage
        {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
        };
        /// <summary>
        /// Writes the same four fields in the same order as the reader above. A change to one
        /// field's type or position must be made on both sides, because the receiver has no
        /// per-field tag that would let it resynchronize.
        /// </summary>
        public static void _Write_Mirror_CommandMessage(Mirror.NetworkWriter writer, Mirror.CommandMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// RPC messages use the same layout as commands, byte for byte; only the C# type being read
        /// differs. The same four-field rule applies, and changing one layout does not change the
        /// other.
        /// </summary>
        public static Mirror.RpcMessage _Read_Mirror_RpcMessage(Mirror.NetworkReader reader) => new Mirror.RpcMessage
        {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
        };
        public static void _Write_Mirror_RpcMessage(Mirror.NetworkWriter writer, Mirror.RpcMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// The spawn layout puts both ownership flags right after netId, then the ulong sceneId,
        /// the uint assetId, and position, rotation and scale, with the payload segment last. Both
        /// ids are always sent, whichever one the receiver ends up using, so every spawn carries
        /// the eight-byte sceneId and the four-byte assetId together.
        /// </summary>
        public static Mirror.SpawnMessage _Read_Mirror_SpawnMessage(Mirror.NetworkReader reader) => new Mirror.SpawnMessage
        {
            netId = reader.ReadUInt(),
            isLocalPlayer = reader.ReadBool(),
            isOwner = reader.ReadBool(),
            sceneId = reader.ReadULong(),
            assetId = reader.ReadUInt(),
            position = reader.ReadVector3(),
            rotation = reader.ReadQuaternion(),
            scale = reader.ReadVector3(),
            payload = reader.ReadBytesAndSizeSegment()
        };
        /// <summary>
        /// Writes the nine spawn fields in the reader's order. The transform is sent as three
        /// separate values, so scale travels even for objects whose scale never changes.
        /// </summary>
        public static void _Write_Mirror_SpawnMessage(Mirror.NetworkWriter writer, Mirror.SpawnMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            writer.WriteULong(value.sceneId);
            writer.WriteUInt(value.assetId);
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// An ownership change is netId, then isOwner, then isLocalPlayer. This is the reverse of
        /// the flag order in SpawnMessage, so copying field code from one message to the other
        /// would silently swap the two flags.
        /// </summary>
        public static Mirror.ChangeOwnerMessage _Read_Mirror_ChangeOwnerMessage(Mirror.NetworkReader reader) => new Mirror.ChangeOwnerMessage
        {
            netId = reader.ReadUInt(),
            isOwner = reader.ReadBool(),
            isLocalPlayer = reader.ReadBool()
        };
        /// <summary>
        /// Writes the fields in the netId, isOwner, isLocalPlayer order that
        /// _Read_Mirror_ChangeOwnerMessage expects.
        /// </summary>
        public static void _Write_Mirror_ChangeOwnerMessage(Mirror.NetworkWriter writer, Mirror.ChangeOwnerMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isOwner);
            writer.WriteBool(value.isLocalPlayer);
        }
        /// <summary>
        /// The spawn-started and spawn-finished messages also have no fields. Each is a bare marker
        /// whose meaning comes only from its type.
        /// </summary>
        public static Mirror.ObjectSpawnStartedMessage _Read_Mirror_ObjectSpawnStartedMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        public static void _Write_Mirror_ObjectSpawnStartedMessage(Mirror.NetworkWriter writer, Mirror.ObjectSpawnStartedMessage value)
        {
        }
        public static Mirror.ObjectSpawnFinishedMessage _Read_Mirror_ObjectSpawnFinishedMessage(Mirror.NetworkReader reader)
        {
            return default;
        }
        public static void _Write_Mirror_ObjectSpawnFinishedMessage(Mirror.NetworkWriter writer, Mirror.ObjectSpawnFinishedMessage value)
        {
        }
        /// <summary>
        /// Destroy and hide messages each consist of a single uint netId naming the object to act
        /// on. The reader and the writer each handle exactly that one value.
        /// </summary>
        public static Mirror.ObjectDestroyMessage _Read_Mirror_ObjectDestroyMessage(Mirror.NetworkReader reader) => new Mirror.ObjectDestroyMessage
        {
            netId = reader.ReadUInt()
        };
        public static void _Write_Mirror_ObjectDestroyMessage(Mirror.NetworkWriter writer, Mirror.ObjectDestroyMessage value) => writer.WriteUInt(value.netId);
        /// <summary>
        /// Same single-id layout as the destroy message, registered under its own type so the two
        /// can be told apart.
        /// </summary>
        public static Mirror.ObjectHideMessage _Read_Mirror_ObjectHideMessage(Mirror.NetworkReader reader) => new Mirror.ObjectHideMessage
        {
            netId = reader.ReadUInt()
        };
        public static void _Write_Mirror_ObjectHideMessage(Mirror.NetworkWriter writer, Mirror.ObjectHideMessage value) => writer.WriteUInt(value.netId);
        /// <summary>
        /// Entity state is the object id followed by a length-prefixed byte segment. The segment's
        /// contents are opaque here and are interpreted by whatever consumes the message.
        /// </summary>
        public static Mirror.EntityStateMessage _Read_Mirror_EntityStateMessage(Mirror.NetworkReader reader) => new Mirror.EntityStateMessage
        {
            netId = reader.ReadUInt(),
            payload = reader.ReadBytesAndSizeSegment()
        };
        public static void _Write_Mirror_EntityStateMessage(Mirror.NetworkWriter writer, Mirror.EntityStateMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Ping and pong each carry one double holding the sender's local time. Because both use
        /// the same layout, a pong can carry a ping's value back unchanged.
        /// </summary>
        public static Mirror.NetworkPingMessage _Read_Mirror_NetworkPingMessage(Mirror.NetworkReader reader) => new Mirror.NetworkPingMessage
        {
            localTime = reader.ReadDouble()
        };
        public static void _Write_Mirror_NetworkPingMessage(Mirror.NetworkWriter writer, Mirror.NetworkPingMessage value) => writer.WriteDouble(value.localTime);
        public static Mirror.NetworkPongMessage _Read_Mirror_NetworkPongMessage(Mirror.NetworkReader reader) => new Mirror.NetworkPongMessage
        {
            localTime = reader.ReadDouble()
        };
        public static void _Write_Mirror_NetworkPongMessage(Mirror.NetworkWriter writer, Mirror.NetworkPongMessage value) => writer.WriteDouble(value.localTime);
        /// <summary>
        /// Reads two Vector3 arrays back to back, positions first and then rotations; rotations are
        /// stored as Vector3 values, not quaternions. Each array is read with its own count prefix,
        /// so the two can differ in length on the wire even if the consumer pairs them by index.
        /// </summary>
        public static MoveObjectUpdateMessage _Read_MoveObjectUpdateMessage(Mirror.NetworkReader reader) => new MoveObjectUpdateMessage
        {
            _positions = _Read_UnityEngine_Vector3_Array(reader),
            _rotations = _Read_UnityEngine_Vector3_Array(reader)
        };
        /// <summary>
        /// ReadArray&lt;Vector3&gt; decodes each element with the Reader&lt;Vector3&gt;.read
        /// delegate, so this works only after InitReadWriters has run.
        /// </summary>
        public static UnityEngine.Vector3[] _Read_UnityEngine_Vector3_Array(Mirror.NetworkReader reader) => reader.ReadArray<UnityEngine.Vector3>();
        /// <summary>
        /// Positions must be written before rotations, matching the reader. Both arrays go through
        /// the same array writer.
        /// </summary>
        public static void _Write_MoveObjectUpdateMessage(Mirror.NetworkWriter writer, MoveObjectUpdateMessage value)
        {
            _Write_UnityEngine_Vector3_Array(writer, value._positions);
            _Write_UnityEngine_Vector3_Array(writer, value._rotations);
        }
        /// <summary>
        /// Passes the array to Mirror's WriteArray, which writes the element count and then each
        /// element through Writer&lt;Vector3&gt;.write.
        /// </summary>
        public static void _Write_UnityEngine_Vector3_Array(Mirror.NetworkWriter writer, UnityEngine.Vector3[] value) => writer.WriteArray(value);
        /// <summary>
        /// The profile message reads three strings (nickname, version and password), then three
        /// optional nested profiles, then the currency int, the alternate-weapon flag and the
        /// equipment record. Each nested profile begins with its own presence flag. A missing
        /// profile therefore shrinks the message to one byte for that profile, and the reader still
        /// lands on the currency field because each nested reader consumes exactly what its writer
        /// produced.
        /// </summary>
        public static PlayerProfileDataMessage _Read_PlayerProfileDataMessage(Mirror.NetworkReader reader) => new PlayerProfileDataMessage
        {
            _nickName = reader.ReadString(),
            _version = reader.ReadString(),
            _password = reader.ReadString(),
            _appearanceProfile = _Read_PlayerAppearance_Profile(reader),
            _statsProfile = _Read_PlayerStats_Profile(reader),
            _skillsProfile = _Read_PlayerCasting_SkillsProfile(reader),
            _currency = reader.ReadInt(),
            _isAltWeaponEquipped = reader.ReadBool(),
            _vanityStruct = _Read_EquipSyncStruct(reader)
        };
        /// <summary>
        /// Reads 31 appearance values in a fixed order. Three of them are color profiles, each with
        /// its own presence flag. The race tag is the only string; the rest are ints, floats and
        /// bools.
        /// </summary>
        public static PlayerAppearance_Profile _Read_PlayerAppearance_Profile(Mirror.NetworkReader reader)
        {
            // A false flag means the writer saw null. The bytes that follow belong to the next
            // field of the enclosing message, so returning at once is what keeps the stream
            // aligned.
            if (!reader.ReadBool()) return null;
            // Object-initializer assignments run top to bottom, so the order of these lines is the
            // order in which bytes are consumed. Reordering them changes the wire format even
            // though the resulting object would look the same.
            return new PlayerAppearance_Profile
            {
                _setRaceTag = reader.ReadString(),
                _setEye = reader.ReadInt(),
                _setMouth = reader.ReadInt(),
                _setHairStyle = reader.ReadInt(),
                _setEar = reader.ReadInt(),
                _setTail = reader.ReadInt(),
                _setMisc = reader.ReadInt(),
                _displayBoobs = reader.ReadBool(),
                _voicePitch = reader.ReadFloat(),
                _helmDyeIndex = reader.ReadInt(),
                _chestDyeIndex = reader.ReadInt(),
                _legsDyeIndex = reader.ReadInt(),
                _capeDyeIndex = reader.ReadInt(),
                _headWidth = reader.ReadFloat(),
                _muzzleWeight = reader.ReadFloat(),
                _heightWeight = reader.ReadFloat(),
                _widthWeight = reader.ReadFloat(),
                _torsoWeight = reader.ReadFloat(),
                _armWeight = reader.ReadFloat(),
                _boobWeight = reader.ReadFloat(),
                _bellyWeight = reader.ReadFloat(),
                _bottomWeight = reader.ReadFloat(),
                _setTexture = reader.ReadInt(),
                _hideHelm = reader.ReadBool(),
                _hideCape = reader.ReadBool(),
                _hideChest = reader.ReadBool(),
                _hideLeggings = reader.ReadBool(),
                _hairColorProfile = _Read_ColorAdjustShader_Profile(reader),
                _hairIsBodyColor = reader.ReadBool(),
                _miscColorProfile = _Read_ColorAdjustShader_Profile(reader),
                _setSkinColorProfile = _Read_ColorAdjustShader_Profile(reader),
            };
        }
        /// <summary>
        /// A color profile is a presence flag followed by four floats: hue, saturation, brightness
        /// and contrast. A present profile costs 17 bytes (one flag byte plus four four-byte
        /// floats), and an absent one costs a single byte.
        /// </summary>
        public static ColorAdjustShader_Profile _Read_ColorAdjustShader_Profile(Mirror.NetworkReader reader)
        {
            if (!reader.ReadBool()) return null;
            return new ColorAdjustShader_Profile
            {
                _hue = reader.ReadFloat(),
                _saturation = reader.ReadFloat(),
                _brightness = reader.ReadFloat(),
                _contrast = reader.ReadFloat()
            };
        }
        /// <summary>
        /// After the flag come five ints and one string (the class id), with the attribute array
        /// last. Because the array comes last, its variable length never shifts the position of the
        /// scalar fields before it.
        /// </summary>
        public static PlayerStats_Profile _Read_PlayerStats_Profile(Mirror.NetworkReader reader)
        {
            if (!reader.ReadBool()) return null;
            return new PlayerStats_Profile
            {
                _currentLevel = reader.ReadInt(),
                _classID = reader.ReadString(),
                _classTier = reader.ReadInt(),
                _currentExp = reader.ReadInt(),
                _skillPoints = reader.ReadInt(),
                _attributePoints = reader.ReadInt(),
                _attributes = _Read_AttributeStruct_Array(reader)
            };
        }
        /// <summary>
        /// Elements are decoded through Reader&lt;AttributeStruct&gt;.read, which is
        /// _Read_AttributeStruct once InitReadWriters has assigned it.
        /// </summary>
        public static AttributeStruct[] _Read_AttributeStruct_Array(Mirror.NetworkReader reader) => reader.ReadArray<AttributeStruct>();
        /// <summary>
        /// Attribute entries have no presence flag, unlike SkillStruct. Every element is always a
        /// name string, an id int and a value int.
        /// </summary>
        public static AttributeStruct _Read_AttributeStruct(Mirror.NetworkReader reader) => new AttributeStruct
        {
            _attributeName = reader.ReadString(),
            _attributeID = reader.ReadInt(),
            _attributeValue = reader.ReadInt()
        };
        /// <summary>
        /// A skills profile is a flag, then the skill array, then a string array of bonus skills.
        /// When the profile is null, neither array is sent.
        /// </summary>
        public static PlayerCasting_SkillsProfile _Read_PlayerCasting_SkillsProfile(Mirror.NetworkReader reader)
        {
            if (!reader.ReadBool()) return null;
            return new PlayerCasting_SkillsProfile
            {
                _setSkillsProfile = _Read_SkillStruct_Array(reader),
                _bonusSkillProfile = _Read_System_String_Array(reader),
            };
        }
        /// <summary>
        /// Each skill element is decoded by Reader&lt;SkillStruct&gt;.read, which is
        /// _Read_SkillStruct after registration. Every element therefore carries its own presence
        /// flag, and the resulting array can contain null entries.
        /// </summary>
        public static SkillStruct[] _Read_SkillStruct_Array(Mirror.NetworkReader reader) => reader.ReadArray<SkillStruct>();
        /// <summary>
        /// SkillStruct is a reference type here, since this method can return null. Each present
        /// skill costs one flag byte plus a string, three ints and a bool.
        /// </summary>
        public static SkillStruct _Read_SkillStruct(Mirror.NetworkReader reader)
        {
            if (!reader.ReadBool()) return null;
            return new SkillStruct
            {
                _skillName = reader.ReadString(),
                _skillLibraryIndex = reader.ReadInt(),
                _rank = reader.ReadInt(),
                _loadoutIndex = reader.ReadInt(),
                _isAppliedToLoadout = reader.ReadBool()
            };
        }
        /// <summary>
        /// String elements are decoded through the registered Reader&lt;string&gt;.read, which is
        /// Mirror's ReadString.
        /// </summary>
        public static string[] _Read_System_String_Array(Mirror.NetworkReader reader) => reader.ReadArray<string>();
        /// <summary>
        /// The equipment record is eight tag/modifier pairs, each a string followed by an int:
        /// helm, chest, leggings, cape, ring, weapon, alternate weapon and shield. It has no
        /// presence flag, so all sixteen values are always read.
        /// </summary>
        public static EquipSyncStruct _Read_EquipSyncStruct(Mirror.NetworkReader reader) => new EquipSyncStruct
        {
            _helmTag = reader.ReadString(),
            _helmModifier = reader.ReadInt(),
            _chestTag = reader.ReadString(),
            _chestModifier = reader.ReadInt(),
            _leggingTag = reader.ReadString(),
            _leggingModifier = reader.ReadInt(),
            _capeTag = reader.ReadString(),
            _capeModifier = reader.ReadInt(),
            _ringTag = reader.ReadString(),
            _ringModifier = reader.ReadInt(),
            _weaponTag = reader.ReadString(),
            _weaponModifier = reader.ReadInt(),
            _altWeaponTag = reader.ReadString(),
            _altWeaponModifier = reader.ReadInt(),
            _shieldTag = reader.ReadString(),
            _shieldModifier = reader.ReadInt()
        };
        /// <summary>
        /// Writes the profile message in exactly the reader's order. Each nested profile writer
        /// emits its own presence flag, so null profiles can be passed straight through.
        /// </summary>
        public static void _Write_PlayerProfileDataMessage(Mirror.NetworkWriter writer, PlayerProfileDataMessage value)
        {
            writer.WriteString(value._nickName);
            writer.WriteString(value._version);
            writer.WriteString(value._password);
            _Write_PlayerAppearance_Profile(writer, value._appearanceProfile);
            _Write_PlayerStats_Profile(writer, value._statsProfile);
            _Write_PlayerCasting_SkillsProfile(writer, value._skillsProfile);
            writer.WriteInt(value._currency);
            writer.WriteBool(value._isAltWeaponEquipped);
            _Write_EquipSyncStruct(writer, value._vanityStruct);
        }
        /// <summary>
        /// For null, writes one false byte and stops, which the reader turns back into null.
        /// Otherwise writes true and then every appearance field.
        /// </summary>
        public static void _Write_PlayerAppearance_Profile(Mirror.NetworkWriter writer, PlayerAppearance_Profile value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            // The true flag must come before any field so the reader knows to continue. Without
            // it, the reader would treat the first byte of the race tag string as the flag.
            writer.WriteBool(true);
            writer.WriteString(value._setRaceTag);
            writer.WriteInt(value._setEye);
            writer.WriteInt(value._setMouth);
            writer.WriteInt(value._setHairStyle);
            writer.WriteInt(value._setEar);
            writer.WriteInt(value._setTail);
            writer.WriteInt(value._setMisc);
            writer.WriteBool(value._displayBoobs);
            writer.WriteFloat(value._voicePitch);
            writer.WriteInt(value._helmDyeIndex);
            writer.WriteInt(value._chestDyeIndex);
            writer.WriteInt(value._legsDyeIndex);
            writer.WriteInt(value._capeDyeIndex);
            writer.WriteFloat(value._headWidth);
            writer.WriteFloat(value._muzzleWeight);
            writer.WriteFloat(value._heightWeight);
            writer.WriteFloat(value._widthWeight);
            writer.WriteFloat(value._torsoWeight);
            writer.WriteFloat(value._armWeight);
            writer.WriteFloat(value._boobWeight);
            writer.WriteFloat(value._bellyWeight);
            writer.WriteFloat(value._bottomWeight);
            writer.WriteInt(value._setTexture);
            writer.WriteBool(value._hideHelm);
            writer.WriteBool(value._hideCape);
            writer.WriteBool(value._hideChest);
            writer.WriteBool(value._hideLeggings);
            // Hair color, its body-color flag, misc color and skin color close the record. Each
            // color call emits its own flag, so any of the three color profiles can be null
            // independently of the others.
            _Write_ColorAdjustShader_Profile(writer, value._hairColorProfile);
            writer.WriteBool(value._hairIsBodyColor);
            _Write_ColorAdjustShader_Profile(writer, value._miscColorProfile);
            _Write_ColorAdjustShader_Profile(writer, value._setSkinColorProfile);
        }
        public static void _Write_ColorAdjustShader_Profile(Mirror.NetworkWriter writer, ColorAdjustShader_Profile value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteFloat(value._hue);
            writer.WriteFloat(value._saturation);
            writer.WriteFloat(value._brightness);
            writer.WriteFloat(value._contrast);
        }
        /// <summary>
        /// A null stats profile costs one byte. A present one writes its scalars before the
        /// attribute array, matching _Read_PlayerStats_Profile.
        /// </summary>
        public static void _Write_PlayerStats_Profile(Mirror.NetworkWriter writer, PlayerStats_Profile value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteInt(value._currentLevel);
            writer.WriteString(value._classID);
            writer.WriteInt(value._classTier);
            writer.WriteInt(value._currentExp);
            writer.WriteInt(value._skillPoints);
            writer.WriteInt(value._attributePoints);
            // The array writer writes each element through Writer<AttributeStruct>.write, so
            // _Write_AttributeStruct must be registered before any stats profile is sent.
            _Write_AttributeStruct_Array(writer, value._attributes);
        }
        public static void _Write_AttributeStruct_Array(Mirror.NetworkWriter writer, AttributeStruct[] value) => writer.WriteArray(value);
        /// <summary>
        /// Writes name, id and value with no null flag. The array writer calls this once for each
        /// element.
        /// </summary>
        public static void _Write_AttributeStruct(Mirror.NetworkWriter writer, AttributeStruct value)
        {
            writer.WriteString(value._attributeName);
            writer.WriteInt(value._attributeID);
            writer.WriteInt(value._attributeValue);
        }
        /// <summary>
        /// Writes the presence flag, the skill array and then the bonus string array, the same
        /// order that _Read_PlayerCasting_SkillsProfile reads them.
        /// </summary>
        public static void _Write_PlayerCasting_SkillsProfile(Mirror.NetworkWriter writer, PlayerCasting_SkillsProfile value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            // Array elements go through Writer<SkillStruct>.write, so each skill gets its own flag
            // from _Write_SkillStruct.
            _Write_SkillStruct_Array(writer, value._setSkillsProfile);
            _Write_System_String_Array(writer, value._bonusSkillProfile);
        }
        public static void _Write_SkillStruct_Array(Mirror.NetworkWriter writer, SkillStruct[] value) => writer.WriteArray(value);
        /// <summary>
        /// A null element in the skill array becomes a single false byte, which _Read_SkillStruct
        /// turns back into a null element. A present skill writes true, then name, library index,
        /// rank, loadout index and the applied flag.
        /// </summary>
        public static void _Write_SkillStruct(Mirror.NetworkWriter writer, SkillStruct value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value._skillName);
            writer.WriteInt(value._skillLibraryIndex);
            writer.WriteInt(value._rank);
            writer.WriteInt(value._loadoutIndex);
            writer.WriteBool(value._isAppliedToLoadout);
        }
        public static void _Write_System_String_Array(Mirror.NetworkWriter writer, string[] value) => writer.WriteArray(value);
        /// <summary>
        /// Writes the eight tag and modifier pairs in the reader's order with no presence flag,
        /// reading each field of value unconditionally.
        /// </summary>
        public static void _Write_EquipSyncStruct(Mirror.NetworkWriter writer, EquipSyncStruct value)
        {
            writer.WriteString(value._helmTag);
            writer.WriteInt(value._helmModifier);
            writer.WriteString(value._chestTag);
            writer.WriteInt(value._chestModifier);
            writer.WriteString(value._leggingTag);
            writer.WriteInt(value._leggingModifier);
            writer.WriteString(value._capeTag);
            writer.WriteInt(value._capeModifier);
            writer.WriteString(value._ringTag);
            writer.WriteInt(value._ringModifier);
            writer.WriteString(value._weaponTag);
            writer.WriteInt(value._weaponModifier);
            writer.WriteString(value._altWeaponTag);
            writer.WriteInt(value._altWeaponModifier);
            writer.WriteString(value._shieldTag);
            writer.WriteInt(value._shieldModifier);
        }
        /// <summary>
        /// A server message is a single string. Its length prefix and byte limits come from
        /// Mirror's string encoding, not from anything in this method.
        /// </summary>
        public static ServerMessage _Read_ServerMessage(Mirror.NetworkReader reader) => new ServerMessage
        {
            servMsg = reader.ReadString()
        };
        public static void _Write_ServerMessage(Mirror.NetworkWriter writer, ServerMessage value) => writer.WriteString(value.servMsg);
        /// <summary>
        /// CreepCondition goes out as one byte by cast and is read back by _Read_CreepCondition
        /// further down.
        /// </summary>
        public static void _Write_CreepCondition(Mirror.NetworkWriter writer, CreepCondition value) => writer.WriteByte((byte)value);
        /// <summary>
        /// The stat block is seven ints, two floats, two ints and then one float: twelve four-byte
        /// values, 48 bytes per StatStruct. Because ints and floats are interleaved, moving a field
        /// changes which type is read at that position, so reader and writer must change together.
        /// </summary>
        public static void _Write_StatStruct(Mirror.NetworkWriter writer, StatStruct value)
        {
            writer.WriteInt(value._maxHealth);
            writer.WriteInt(value._maxMana);
            writer.WriteInt(value._maxStamina);
            writer.WriteInt(value._experience);
            writer.WriteInt(value._attackPower);
            writer.WriteInt(value._rangePower);
            writer.WriteInt(value._magicPower);
            writer.WriteFloat(value._criticalRate);
            writer.WriteFloat(value._magicCriticalRate);
            writer.WriteInt(value._defense);
            writer.WriteInt(value._magicDefense);
            writer.WriteFloat(value._evasion);
        }
        public static CreepCondition _Read_CreepCondition(Mirror.NetworkReader reader) => (CreepCondition)reader.ReadByte();
        /// <summary>
        /// Reads the same twelve values in the writer's order.
        /// </summary>
        public static StatStruct _Read_StatStruct(Mirror.NetworkReader reader) => new StatStruct
        {
            _maxHealth = reader.ReadInt(),
            _maxMana = reader.ReadInt(),
            _maxStamina = reader.ReadInt(),
            _experience = reader.ReadInt(),
            _attackPower = reader.ReadInt(),
            _rangePower = reader.ReadInt(),
            _magicPower = reader.ReadInt(),
            _criticalRate = reader.ReadFloat(),
            _magicCriticalRate = reader.ReadFloat(),
            _defense = reader.ReadInt(),
            _magicDefense = reader.ReadInt(),
            _evasion = reader.ReadFloat()
        };
        /// <summary>
        /// A shop entry is the item name, stock count, two stock flags, a modifier index, optional
        /// ItemData and the buyback flag. The buyback flag sits after the optional data. It is
        /// found correctly only because _Read_ItemData consumes exactly the bytes _Write_ItemData
        /// produced, which is a single byte when the item is null.
        /// </summary>
        public static ShopkeepItemStruct _Read_ShopkeepItemStruct(Mirror.NetworkReader reader) => new ShopkeepItemStruct
        {
            _itemName = reader.ReadString(),
            _stockQuantity = reader.ReadInt(),
            _isInfiniteStock = reader.ReadBool(),
            _removeAtEmptyStock = reader.ReadBool(),
            _equipModifierIndex = reader.ReadInt(),
            _itemData = _Read_ItemData(reader),
            _isbuybackItem = reader.ReadBool()
        };
        /// <summary>
        /// Returns null when the leading flag is false. Otherwise reads the name, quantity, max
        /// quantity, slot, modifier, and the equipped and alternate-weapon flags.
        /// </summary>
        public static ItemData _Read_ItemData(Mirror.NetworkReader reader)
        {
            if (!reader.ReadBool()) return null;
            return new ItemData
            {
                _itemName = reader.ReadString(),
                _quantity = reader.ReadInt(),
                _maxQuantity = reader.ReadInt(),
                _slotNumber = reader.ReadInt(),
                _modifierIndex = reader.ReadInt(),
                _isEquipped = reader.ReadBool(),
                _isAltWeapon = reader.ReadBool()
            };
        }
        /// <summary>
        /// Must match _Read_ShopkeepItemStruct field for field. The item data goes through its own
        /// flagged writer.
        /// </summary>
        public static void _Write_ShopkeepItemStruct(Mirror.NetworkWriter writer, ShopkeepItemStruct value)
        {
            writer.WriteString(value._itemName);
            writer.WriteInt(value._stockQuantity);
            writer.WriteBool(value._isInfiniteStock);
            writer.WriteBool(value._removeAtEmptyStock);
            writer.WriteInt(value._equipModifierIndex);
            _Write_ItemData(writer, value._itemData);
            writer.WriteBool(value._isbuybackItem);
        }
        /// <summary>
        /// A present item costs one flag byte, a name string, four ints and two bools; a null item
        /// costs just the false flag.
        /// </summary>
        public static void _Write_ItemData(Mirror.NetworkWriter writer, ItemData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value._itemName);
            writer.WriteInt(value._quantity);
            writer.WriteInt(value._maxQuantity);
            writer.WriteInt(value._slotNumber);
            writer.WriteInt(value._modifierIndex);
            writer.WriteBool(value._isEquipped);
            writer.WriteBool(value._isAltWeapon);
        }
        /// <summary>
        /// World time and clock setting are sent as single bytes. Each writer here is paired with
        /// the reader of the same type a few lines below.
        /// </summary>
        public static void _Write_WorldTime(Mirror.NetworkWriter writer, WorldTime value) => writer.WriteByte((byte)value);
        public static void _Write_ClockSetting(Mirror.NetworkWriter writer, ClockSetting value) => writer.WriteByte((byte)value);
        public static WorldTime _Read_WorldTime(Mirror.NetworkReader reader) => (WorldTime)reader.ReadByte();
        public static ClockSetting _Read_ClockSetting(Mirror.NetworkReader reader) => (ClockSetting)reader.ReadByte();
        /// <summary>
        /// Zone difficulty, damage weight, damage type and the condition types that follow all use
        /// the same one-byte cast. Each round-trips only underlying values from 0 to 255; for
        /// example, a value of 300 would arrive as 44.
        /// </summary>
        public static void _Write_ZoneDifficulty(Mirror.NetworkWriter writer, ZoneDifficulty value) => writer.WriteByte((byte)value);
        public static ZoneDifficulty _Read_ZoneDifficulty(Mirror.NetworkReader reader) => (ZoneDifficulty)reader.ReadByte();
        public static void _Write_DamageWeight(Mirror.NetworkWriter writer, DamageWeight value) => writer.WriteByte((byte)value);
        public static DamageWeight _Read_DamageWeight(Mirror.NetworkReader reader) => (DamageWeight)reader.ReadByte();
        public static void _Write_DamageType(Mirror.NetworkWriter writer, DamageType value) => writer.WriteByte((byte)value);
        public static DamageType _Read_DamageType(Mirror.NetworkReader reader) => (DamageType)reader.ReadByte();
        /// <summary>
        /// FloatTextColor is the one cast type in this list sent as a four-byte int instead of a
        /// byte, so it keeps the full int range, including negative values.
        /// </summary>
        public static void _Write_FloatTextColor(Mirror.NetworkWriter writer, FloatTextColor value) => writer.WriteInt((int)value);
        public static FloatTextColor _Read_FloatTextColor(Mirror.NetworkReader reader) => (FloatTextColor)reader.ReadInt();
        /// <summary>
        /// The nested ChatBehaviour.ChatChannel type uses the same one-byte cast. The converter
        /// names replace the dot in the nesting with an underscore.
        /// </summary>
        public static void _Write_ChatBehaviour_ChatChannel(Mirror.NetworkWriter writer, ChatBehaviour.ChatChannel value) => writer.WriteByte((byte)value);
        public static ChatBehaviour.ChatChannel _Read_ChatBehaviour_ChatChannel(Mirror.NetworkReader reader) => (ChatBehaviour.ChatChannel)reader.ReadByte();
        public static void _Write_PartyInviteStatus(Mirror.NetworkWriter writer, PartyInviteStatus value) => writer.WriteByte((byte)value);
        public static PartyInviteStatus _Read_PartyInviteStatus(Mirror.NetworkReader reader) => (PartyInviteStatus)reader.ReadByte();
        /// <summary>
        /// The game, player and zone condition writers are grouped ahead of their three readers.
        /// Readers and writers are paired by type, not by their position in this class.
        /// </summary>
        public static void _Write_GameCondition(Mirror.NetworkWriter writer, GameCondition value) => writer.WriteByte((byte)value);
        public static void _Write_PlayerCondition(Mirror.NetworkWriter writer, PlayerCondition value) => writer.WriteByte((byte)value);
        public static void _Write_ZoneType(Mirror.NetworkWriter writer, ZoneType value) => writer.WriteByte((byte)value);
        public static GameCondition _Read_GameCondition(Mirror.NetworkReader reader) => (GameCondition)reader.ReadByte();
        public static PlayerCondition _Read_PlayerCondition(Mirror.NetworkReader reader) => (PlayerCondition)reader.ReadByte();
        public static ZoneType _Read_ZoneType(Mirror.NetworkReader reader) => (ZoneType)reader.ReadByte();
        public static void _Write_WeaponSheatheCondition(Mirror.NetworkWriter writer, WeaponSheatheCondition value) => writer.WriteByte((byte)value);
        public static WeaponSheatheCondition _Read_WeaponSheatheCondition(Mirror.NetworkReader reader) => (WeaponSheatheCondition)reader.ReadByte();
        /// <summary>
        /// Writes three ints (equipment, consumable and trade slot maximums), twelve bytes in
        /// total. The reader below takes them in the same order.
        /// </summary>
        public static void _Write_MaxInventorySlotStruct(Mirror.NetworkWriter writer, MaxInventorySlotStruct value)
        {
            writer.WriteInt(value._maxEquipmentSlots);
            writer.WriteInt(value._maxConsumableItemSlots);
            writer.WriteInt(value._maxTradeItemSlots);
        }
        public static MaxInventorySlotStruct _Read_MaxInventorySlotStruct(Mirror.NetworkReader reader) => new MaxInventorySlotStruct
        {
            _maxEquipmentSlots = reader.ReadInt(),
            _maxConsumableItemSlots = reader.ReadInt(),
            _maxTradeItemSlots = reader.ReadInt()
        };
        public static void _Write_MovementLockType(Mirror.NetworkWriter writer, MovementLockType value) => writer.WriteByte((byte)value);
        public static MovementLockType _Read_MovementLockType(Mirror.NetworkReader reader) => (MovementLockType)reader.ReadByte();
        public static void _Write_VersusCondition(Mirror.NetworkWriter writer, VersusCondition value) => writer.WriteByte((byte)value);
        public static VersusCondition _Read_VersusCondition(Mirror.NetworkReader reader) => (VersusCondition)reader.ReadByte();
        /// <summary>
        /// Int arrays go through WriteArray and ReadArray, which use the registered int writer and
        /// reader for each element.
        /// </summary>
        public static void _Write_System_Int32_Array(Mirror.NetworkWriter writer, System.Int32[] value) => writer.WriteArray(value);
        public static System.Int32[] _Read_System_Int32_Array(Mirror.NetworkReader reader) => reader.ReadArray<System.Int32>();
        /// <summary>
        /// A flat appearance record with no presence flag and no nested objects. Each color is
        /// inlined as four floats, unlike PlayerAppearance_Profile, which nests optional
        /// ColorAdjustShader_Profile objects. The record is 40 values: 11 ints, 22 floats, 6 bools
        /// and one string, which is 138 bytes plus the string.
        /// </summary>
        public static void _Write_PlayerAppearanceStruct(Mirror.NetworkWriter writer, PlayerAppearanceStruct value)
        {
            writer.WriteString(value._setRaceTag);
            writer.WriteInt(value._eyeID);
            writer.WriteInt(value._mouthID);
            writer.WriteInt(value._hairStyleID);
            writer.WriteInt(value._earID);
            writer.WriteInt(value._tailID);
            writer.WriteInt(value._miscID);
            writer.WriteBool(value._displayBoobs);
            writer.WriteFloat(value._voicePitch);
            writer.WriteInt(value._helmDyeIndex);
            writer.WriteInt(value._chestDyeIndex);
            writer.WriteInt(value._legsDyeIndex);
            writer.WriteInt(value._capeDyeIndex);
            writer.WriteFloat(value._headWidth);
            writer.WriteFloat(value._muzzleWeight);
            writer.WriteFloat(value._heightWeight);
            writer.WriteFloat(value._widthWeight);
            writer.WriteFloat(value._torsoWeight);
            writer.WriteFloat(value._armWeight);
            writer.WriteFloat(value._boobWeight);
            writer.WriteFloat(value._bellyWeight);
            writer.WriteFloat(value._bottomWeight);
            writer.WriteInt(value._textureID);
            // The inline color components go hue, brightness, contrast, saturation, while
            // ColorAdjustShader_Profile uses hue, saturation, brightness, contrast. The hide flags
            // also come last here but before the colors in the profile. Code converting between
            // the two records must match fields by name, not by position.
            writer.WriteFloat(value._bodyColorHue);
            writer.WriteFloat(value._bodyColorBrightness);
            writer.WriteFloat(value._bodyColorContrast);
            writer.WriteFloat(value._bodyColorSaturation);
            writer.WriteFloat(value._hairStyleHue);
            writer.WriteFloat(value._hairStyleBrightness);
            writer.WriteFloat(value._hairStyleContrast);
            writer.WriteFloat(value._hairStyleSaturation);
            writer.WriteBool(value._hairIsBodyColor);
            writer.WriteFloat(value._miscHue);
            writer.WriteFloat(value._miscBrightness);
            writer.WriteFloat(value._miscContrast);
            writer.WriteFloat(value._miscSaturation);
            writer.WriteBool(value._hideHelm);
            writer.WriteBool(value._hideCape);
            writer.WriteBool(value._hideChest);
            writer.WriteBool(value._hideLeggings);
        }
        /// <summary>
        /// Reads the 40 values in the writer's order. There is no flag, so a reader always consumes
        /// the whole record.
        /// </summary>
        public static PlayerAppearanceStruct _Read_PlayerAppearanceStruct(Mirror.NetworkReader reader) => new PlayerAppearanceStruct
        {
            _setRaceTag = reader.ReadString(),
            _eyeID = reader.ReadInt(),
            _mouthID = reader.ReadInt(),
            _hairStyleID = reader.ReadInt(),
            _earID = reader.ReadInt(),
            _tailID = reader.ReadInt(),
            _miscID = reader.ReadInt(),
            _displayBoobs = reader.ReadBool(),
            _voicePitch = reader.ReadFloat(),
            _helmDyeIndex = reader.ReadInt(),
            _chestDyeIndex = reader.ReadInt(),
            _legsDyeIndex = reader.ReadInt(),
            _capeDyeIndex = reader.ReadInt(),
            _headWidth = reader.ReadFloat(),
            _muzzleWeight = reader.ReadFloat(),
            _heightWeight = reader.ReadFloat(),
            _widthWeight = reader.ReadFloat(),
            _torsoWeight = reader.ReadFloat(),
            _armWeight = reader.ReadFloat(),
            _boobWeight = reader.ReadFloat(),
            _bellyWeight = reader.ReadFloat(),
            _bottomWeight = reader.ReadFloat(),
            _textureID = reader.ReadInt(),
            _bodyColorHue = reader.ReadFloat(),
            _bodyColorBrightness = reader.ReadFloat(),
            _bodyColorContrast = reader.ReadFloat(),
            _bodyColorSaturation = reader.ReadFloat(),
            _hairStyleHue = reader.ReadFloat(),
            _hairStyleBrightness = reader.ReadFloat(),
            _hairStyleContrast = reader.ReadFloat(),
            _hairStyleSaturation = reader.ReadFloat(),
            _hairIsBodyColor = reader.ReadBool(),
            _miscHue = reader.ReadFloat(),
            _miscBrightness = reader.ReadFloat(),
            _miscContrast = reader.ReadFloat(),
            _miscSaturation = reader.ReadFloat(),
            _hideHelm = reader.ReadBool(),
            _hideCape = reader.ReadBool(),
            _hideChest = reader.ReadBool(),
            _hideLeggings = reader.ReadBool()
        };
        /// <summary>
        /// Unity runs this at startup, before the first scene loads, so the converters are in place
        /// before scene objects send or receive. Each assignment stores a delegate in a static
        /// field of a closed generic type, giving one slot per type, and a later assignment to the
        /// same slot replaces the earlier one.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitReadWriters()
        {
            // Primitive, string and Unity value types are mapped to Mirror's extension methods,
            // each non-nullable type followed by its nullable variant where one is listed.
            Writer<byte>.write = Mirror.NetworkWriterExtensions.WriteByte;
            Writer<byte?>.write = Mirror.NetworkWriterExtensions.WriteByteNullable;
            Writer<sbyte>.write = Mirror.NetworkWriterExtensions.WriteSByte;
            Writer<sbyte?>.write = Mirror.NetworkWriterExtensions.WriteSByteNullable;
            Writer<char>.write = Mirror.NetworkWriterExtensions.WriteChar;
            Writer<char?>.write = Mirror.NetworkWriterExtensions.WriteCharNullable;
            Writer<bool>.write = Mirror.NetworkWriterExtensions.WriteBool;
            Writer<bool?>.write = Mirror.NetworkWriterExtensions.WriteBoolNullable;
            Writer<short>.write = Mirror.NetworkWriterExtensions.WriteShort;
            Writer<short?>.write = Mirror.NetworkWriterExtensions.WriteShortNullable;
            Writer<ushort>.write = Mirror.NetworkWriterExtensions.WriteUShort;
            Writer<ushort?>.write = Mirror.NetworkWriterExtensions.WriteUShortNullable;
            Writer<int>.write = Mirror.NetworkWriterExtensions.WriteInt;
            Writer<int?>.write = Mirror.NetworkWriterExtensions.WriteIntNullable;
            Writer<uint>.write = Mirror.NetworkWriterExtensions.WriteUInt;
            Writer<uint?>.write = Mirror.NetworkWriterExtensions.WriteUIntNullable;
            Writer<long>.write = Mirror.NetworkWriterExtensions.WriteLong;
            Writer<long?>.write = Mirror.NetworkWriterExtensions.WriteLongNullable;
            Writer<ulong>.write = Mirror.NetworkWriterExtensions.WriteULong;
            Writer<ulong?>.write = Mirror.NetworkWriterExtensions.WriteULongNullable;
            Writer<float>.write = Mirror.NetworkWriterExtensions.WriteFloat;
            Writer<float?>.write = Mirror.NetworkWriterExtensions.WriteFloatNullable;
            Writer<double>.write = Mirror.NetworkWriterExtensions.WriteDouble;
            Writer<double?>.write = Mirror.NetworkWriterExtensions.WriteDoubleNullable;
            Writer<decimal>.write = Mirror.NetworkWriterExtensions.WriteDecimal;
            Writer<decimal?>.write = Mirror.NetworkWriterExtensions.WriteDecimalNullable;
            Writer<string>.write = Mirror.NetworkWriterExtensions.WriteString;
            // These helpers write byte segments and byte arrays with a length prefix. The payload
            // fields in the command, RPC, spawn and entity-state messages rely on that prefix to
            // carry their size.
            Writer<System.ArraySegment<byte>>.write = Mirror.NetworkWriterExtensions.WriteBytesAndSizeSegment;
            Writer<byte[]>.write = Mirror.NetworkWriterExtensions.WriteBytesAndSize;
            Writer<UnityEngine.Vector2>.write = Mirror.NetworkWriterExtensions.WriteVector2;
            Writer<UnityEngine.Vector2?>.write = Mirror.NetworkWriterExtensions.WriteVector2Nullable;
            Writer<UnityEngine.Vector3>.write = Mirror.NetworkWriterExtensions.WriteVector3;
            Writer<UnityEngine.Vector3?>.write = Mirror.NetworkWriterExtensions.WriteVector3Nullable;
            Writer<UnityEngine.Vector4>.write = Mirror.NetworkWriterExtensions.WriteVector4;
            Writer<UnityEngine.Vector4?>.write = Mirror.NetworkWriterExtensions.WriteVector4Nullable;
            Writer<UnityEngine.Vector2Int>.write = Mirror.NetworkWriterExtensions.WriteVector2Int;
            Writer<UnityEngine.Vector2Int?>.write = Mirror.NetworkWriterExtensions.WriteVector2IntNullable;
            Writer<UnityEngine.Vector3Int>.write = Mirror.NetworkWriterExtensions.WriteVector3Int;
            Writer<UnityEngine.Vector3Int?>.write = Mirror.NetworkWriterExtensions.WriteVector3IntNullable;
            Writer<UnityEngine.Color>.write = Mirror.NetworkWriterExtensions.WriteColor;
            Writer<UnityEngine.Color?>.write = Mirror.NetworkWriterExtensions.WriteColorNullable;
            Writer<UnityEngine.Color32>.write = Mirror.NetworkWriterExtensions.WriteColor32;
            Writer<UnityEngine.Color32?>.write = Mirror.NetworkWriterExtensions.WriteColor32Nullable;
            Writer<UnityEngine.Quaternion>.write = Mirror.NetworkWriterExtensions.WriteQuaternion;
            Writer<UnityEngine.Quaternion?>.write = Mirror.NetworkWriterExtensions.WriteQuaternionNullable;
            Writer<UnityEngine.Rect>.write = Mirror.NetworkWriterExtensions.WriteRect;
            Writer<UnityEngine.Rect?>.write = Mirror.NetworkWriterExtensions.WriteRectNullable;
            Writer<UnityEngine.Plane>.write = Mirror.NetworkWriterExtensions.WritePlane;
            Writer<UnityEngine.Plane?>.write = Mirror.NetworkWriterExtensions.WritePlaneNullable;
            Writer<UnityEngine.Ray>.write = Mirror.NetworkWriterExtensions.WriteRay;
            Writer<UnityEngine.Ray?>.write = Mirror.NetworkWriterExtensions.WriteRayNullable;
            Writer<UnityEngine.Matrix4x4>.write = Mirror.NetworkWriterExtensions.WriteMatrix4x4;
            Writer<UnityEngine.Matrix4x4?>.write = Mirror.NetworkWriterExtensions.WriteMatrix4x4Nullable;
            Writer<System.Guid>.write = Mirror.NetworkWriterExtensions.WriteGuid;
            Writer<System.Guid?>.write = Mirror.NetworkWriterExtensions.WriteGuidNullable;
            // Network identities, behaviours, transforms, game objects and the other reference
            // types in this group are written through Mirror's helpers rather than field by field
            // here.
            Writer<Mirror.NetworkIdentity>.write = Mirror.NetworkWriterExtensions.WriteNetworkIdentity;
            Writer<Mirror.NetworkBehaviour>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<UnityEngine.Transform>.write = Mirror.NetworkWriterExtensions.WriteTransform;
            Writer<UnityEngine.GameObject>.write = Mirror.NetworkWriterExtensions.WriteGameObject;
            Writer<System.Uri>.write = Mirror.NetworkWriterExtensions.WriteUri;
            Writer<UnityEngine.Texture2D>.write = Mirror.NetworkWriterExtensions.WriteTexture2D;
            Writer<UnityEngine.Sprite>.write = Mirror.NetworkWriterExtensions.WriteSprite;
            Writer<System.DateTime>.write = Mirror.NetworkWriterExtensions.WriteDateTime;
            Writer<System.DateTime?>.write = Mirror.NetworkWriterExtensions.WriteDateTimeNullable;
            // From here on, each message and record type is mapped to its _Write_ method above. A
            // type left out of this list gets no writer from this method.
            Writer<Mirror.TimeSnapshotMessage>.write = _Write_Mirror_TimeSnapshotMessage;
            Writer<Mirror.ReadyMessage>.write = _Write_Mirror_ReadyMessage;
            Writer<Mirror.NotReadyMessage>.write = _Write_Mirror_NotReadyMessage;
            Writer<Mirror.AddPlayerMessage>.write = _Write_Mirror_AddPlayerMessage;
            Writer<Mirror.SceneMessage>.write = _Write_Mirror_SceneMessage;
            Writer<Mirror.SceneOperation>.write = _Write_Mirror_SceneOperation;
            Writer<Mirror.CommandMessage>.write = _Write_Mirror_CommandMessage;
            Writer<Mirror.RpcMessage>.write = _Write_Mirror_RpcMessage;
            Writer<Mirror.SpawnMessage>.write = _Write_Mirror_SpawnMessage;
            Writer<Mirror.ChangeOwnerMessage>.write = _Write_Mirror_ChangeOwnerMessage;
            Writer<Mirror.ObjectSpawnStartedMessage>.write = _Write_Mirror_ObjectSpawnStartedMessage;
            Writer<Mirror.ObjectSpawnFinishedMessage>.write = _Write_Mirror_ObjectSpawnFinishedMessage;
            Writer<Mirror.ObjectDestroyMessage>.write = _Write_Mirror_ObjectDestroyMessage;
            Writer<Mirror.ObjectHideMessage>.write = _Write_Mirror_ObjectHideMessage;
            Writer<Mirror.EntityStateMessage>.write = _Write_Mirror_EntityStateMessage;
            Writer<Mirror.NetworkPingMessage>.write = _Write_Mirror_NetworkPingMessage;
            Writer<Mirror.NetworkPongMessage>.write = _Write_Mirror_NetworkPongMessage;
            Writer<MoveObjectUpdateMessage>.write = _Write_MoveObjectUpdateMessage;
            Writer<UnityEngine.Vector3[]>.write = _Write_UnityEngine_Vector3_Array;
            Writer<PlayerProfileDataMessage>.write = _Write_PlayerProfileDataMessage;
            Writer<PlayerAppearance_Profile>.write = _Write_PlayerAppearance_Profile;
            Writer<ColorAdjustShader_Profile>.write = _Write_ColorAdjustShader_Profile;
            Writer<PlayerStats_Profile>.write = _Write_PlayerStats_Profile;
            Writer<AttributeStruct[]>.write = _Write_AttributeStruct_Array;
            Writer<AttributeStruct>.write = _Write_AttributeStruct;
            Writer<PlayerCasting_SkillsProfile>.write = _Write_PlayerCasting_SkillsProfile;
            Writer<SkillStruct[]>.write = _Write_SkillStruct_Array;
            Writer<SkillStruct>.write = _Write_SkillStruct;
            Writer<string[]>.write = _Write_System_String_Array;
            Writer<EquipSyncStruct>.write = _Write_EquipSyncStruct;
            Writer<ServerMessage>.write = _Write_ServerMessage;
            Writer<CreepCondition>.write = _Write_CreepCondition;
            Writer<StatStruct>.write = _Write_StatStruct;
            // Creep, Player, PushBlock, Portal, ItemDropEntity_Chest and Net_ItemObject all reuse
            // the base WriteNetworkBehaviour. C# lets a method that takes a NetworkBehaviour fill
            // a delegate slot whose parameter is a derived type, so one writer covers all six.
            Writer<Creep>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<ShopkeepItemStruct>.write = _Write_ShopkeepItemStruct;
            Writer<ItemData>.write = _Write_ItemData;
            Writer<WorldTime>.write = _Write_WorldTime;
            Writer<ClockSetting>.write = _Write_ClockSetting;
            Writer<Player>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<ZoneDifficulty>.write = _Write_ZoneDifficulty;
            Writer<DamageWeight>.write = _Write_DamageWeight;
            Writer<DamageType>.write = _Write_DamageType;
            Writer<FloatTextColor>.write = _Write_FloatTextColor;
            Writer<ChatBehaviour.ChatChannel>.write = _Write_ChatBehaviour_ChatChannel;
            Writer<PartyInviteStatus>.write = _Write_PartyInviteStatus;
            Writer<GameCondition>.write = _Write_GameCondition;
            Writer<PlayerCondition>.write = _Write_PlayerCondition;
            Writer<ZoneType>.write = _Write_ZoneType;
            Writer<WeaponSheatheCondition>.write = _Write_WeaponSheatheCondition;
            Writer<PushBlock>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<Portal>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<ItemDropEntity_Chest>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<Net_ItemObject>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<MaxInventorySlotStruct>.write = _Write_MaxInventorySlotStruct;
            Writer<MovementLockType>.write = _Write_MovementLockType;
            Writer<VersusCondition>.write = _Write_VersusCondition;
            Writer<System.Int32[]>.write = _Write_System_Int32_Array;
            Writer<PlayerAppearanceStruct>.write = _Write_PlayerAppearanceStruct;
            // Readers follow in the same groups as the writers. Here byte[] is listed before
            // ArraySegment<byte>, the reverse of the writer list; this has no effect, because each
            // assignment targets its own slot.
            Reader<byte>.read = Mirror.NetworkReaderExtensions.ReadByte;
            Reader<byte?>.read = Mirror.NetworkReaderExtensions.ReadByteNullable;
            Reader<sbyte>.read = Mirror.NetworkReaderExtensions.ReadSByte;
            Reader<sbyte?>.read = Mirror.NetworkReaderExtensions.ReadSByteNullable;
            Reader<char>.read = Mirror.NetworkReaderExtensions.ReadChar;
            Reader<char?>.read = Mirror.NetworkReaderExtensions.ReadCharNullable;
            Reader<bool>.read = Mirror.NetworkReaderExtensions.ReadBool;
            Reader<bool?>.read = Mirror.NetworkReaderExtensions.ReadBoolNullable;
            Reader<short>.read = Mirror.NetworkReaderExtensions.ReadShort;
            Reader<short?>.read = Mirror.NetworkReaderExtensions.ReadShortNullable;
            Reader<ushort>.read = Mirror.NetworkReaderExtensions.ReadUShort;
            Reader<ushort?>.read = Mirror.NetworkReaderExtensions.ReadUShortNullable;
            Reader<int>.read = Mirror.NetworkReaderExtensions.ReadInt;
            Reader<int?>.read = Mirror.NetworkReaderExtensions.ReadIntNullable;
            Reader<uint>.read = Mirror.NetworkReaderExtensions.ReadUInt;
            Reader<uint?>.read = Mirror.NetworkReaderExtensions.ReadUIntNullable;
            Reader<long>.read = Mirror.NetworkReaderExtensions.ReadLong;
            Reader<long?>.read = Mirror.NetworkReaderExtensions.ReadLongNullable;
            Reader<ulong>.read = Mirror.NetworkReaderExtensions.ReadULong;
            Reader<ulong?>.read = Mirror.NetworkReaderExtensions.ReadULongNullable;
            Reader<float>.read = Mirror.NetworkReaderExtensions.ReadFloat;
            Reader<float?>.read = Mirror.NetworkReaderExtensions.ReadFloatNullable;
            Reader<double>.read = Mirror.NetworkReaderExtensions.ReadDouble;
            Reader<double?>.read = Mirror.NetworkReaderExtensions.ReadDoubleNullable;
            Reader<decimal>.read = Mirror.NetworkReaderExtensions.ReadDecimal;
            Reader<decimal?>.read = Mirror.NetworkReaderExtensions.ReadDecimalNullable;
            Reader<string>.read = Mirror.NetworkReaderExtensions.ReadString;
            Reader<byte[]>.read = Mirror.NetworkReaderExtensions.ReadBytesAndSize;
            Reader<System.ArraySegment<byte>>.read = Mirror.NetworkReaderExtensions.ReadBytesAndSizeSegment;
            Reader<UnityEngine.Vector2>.read = Mirror.NetworkReaderExtensions.ReadVector2;
            Reader<UnityEngine.Vector2?>.read = Mirror.NetworkReaderExtensions.ReadVector2Nullable;
            Reader<UnityEngine.Vector3>.read = Mirror.NetworkReaderExtensions.ReadVector3;
            Reader<UnityEngine.Vector3?>.read = Mirror.NetworkReaderExtensions.ReadVector3Nullable;
            Reader<UnityEngine.Vector4>.read = Mirror.NetworkReaderExtensions.ReadVector4;
            Reader<UnityEngine.Vector4?>.read = Mirror.NetworkReaderExtensions.ReadVector4Nullable;
            Reader<UnityEngine.Vector2Int>.read = Mirror.NetworkReaderExtensions.ReadVector2Int;
            Reader<UnityEngine.Vector2Int?>.read = Mirror.NetworkReaderExtensions.ReadVector2IntNullable;
            Reader<UnityEngine.Vector3Int>.read = Mirror.NetworkReaderExtensions.ReadVector3Int;
            Reader<UnityEngine.Vector3Int?>.read = Mirror.NetworkReaderExtensions.ReadVector3IntNullable;
            Reader<UnityEngine.Color>.read = Mirror.NetworkReaderExtensions.ReadColor;
            Reader<UnityEngine.Color?>.read = Mirror.NetworkReaderExtensions.ReadColorNullable;
            Reader<UnityEngine.Color32>.read = Mirror.NetworkReaderExtensions.ReadColor32;
            Reader<UnityEngine.Color32?>.read = Mirror.NetworkReaderExtensions.ReadColor32Nullable;
            Reader<UnityEngine.Quaternion>.read = Mirror.NetworkReaderExtensions.ReadQuaternion;
            Reader<UnityEngine.Quaternion?>.read = Mirror.NetworkReaderExtensions.ReadQuaternionNullable;
            Reader<UnityEngine.Rect>.read = Mirror.NetworkReaderExtensions.ReadRect;
            Reader<UnityEngine.Rect?>.read = Mirror.NetworkReaderExtensions.ReadRectNullable;
            Reader<UnityEngine.Plane>.read = Mirror.NetworkReaderExtensions.ReadPlane;
            Reader<UnityEngine.Plane?>.read = Mirror.NetworkReaderExtensions.ReadPlaneNullable;
            Reader<UnityEngine.Ray>.read = Mirror.NetworkReaderExtensions.ReadRay;
            Reader<UnityEngine.Ray?>.read = Mirror.NetworkReaderExtensions.ReadRayNullable;
            Reader<UnityEngine.Matrix4x4>.read = Mirror.NetworkReaderExtensions.ReadMatrix4x4;
            Reader<UnityEngine.Matrix4x4?>.read = Mirror.NetworkReaderExtensions.ReadMatrix4x4Nullable;
            Reader<System.Guid>.read = Mirror.NetworkReaderExtensions.ReadGuid;
            Reader<System.Guid?>.read = Mirror.NetworkReaderExtensions.ReadGuidNullable;
            Reader<Mirror.NetworkIdentity>.read = Mirror.NetworkReaderExtensions.ReadNetworkIdentity;
            Reader<Mirror.NetworkBehaviour>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour;
            Reader<Mirror.NetworkBehaviourSyncVar>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
            Reader<UnityEngine.Transform>.read = Mirror.NetworkReaderExtensions.ReadTransform;
            Reader<UnityEngine.GameObject>.read = Mirror.NetworkReaderExtensions.ReadGameObject;
            Reader<System.Uri>.read = Mirror.NetworkReaderExtensions.ReadUri;
            Reader<UnityEngine.Texture2D>.read = Mirror.NetworkReaderExtensions.ReadTexture2D;
            Reader<UnityEngine.Sprite>.read = Mirror.NetworkReaderExtensions.ReadSprite;
            Reader<System.DateTime>.read = Mirror.NetworkReaderExtensions.ReadDateTime;
            Reader<System.DateTime?>.read = Mirror.NetworkReaderExtensions.ReadDateTimeNullable;
            // The message and record readers come in the same sequence as the writers, one reader
            // for each writer type above.
            Reader<Mirror.TimeSnapshotMessage>.read = _Read_Mirror_TimeSnapshotMessage;
            Reader<Mirror.ReadyMessage>.read = _Read_Mirror_ReadyMessage;
            Reader<Mirror.NotReadyMessage>.read = _Read_Mirror_NotReadyMessage;
            Reader<Mirror.AddPlayerMessage>.read = _Read_Mirror_AddPlayerMessage;
            Reader<Mirror.SceneMessage>.read = _Read_Mirror_SceneMessage;
            Reader<Mirror.SceneOperation>.read = _Read_Mirror_SceneOperation;
            Reader<Mirror.CommandMessage>.read = _Read_Mirror_CommandMessage;
            Reader<Mirror.RpcMessage>.read = _Read_Mirror_RpcMessage;
            Reader<Mirror.SpawnMessage>.read = _Read_Mirror_SpawnMessage;
            Reader<Mirror.ChangeOwnerMessage>.read = _Read_Mirror_ChangeOwnerMessage;
            Reader<Mirror.ObjectSpawnStartedMessage>.read = _Read_Mirror_ObjectSpawnStartedMessage;
            Reader<Mirror.ObjectSpawnFinishedMessage>.read = _Read_Mirror_ObjectSpawnFinishedMessage;
            Reader<Mirror.ObjectDestroyMessage>.read = _Read_Mirror_ObjectDestroyMessage;
            Reader<Mirror.ObjectHideMessage>.read = _Read_Mirror_ObjectHideMessage;
            Reader<Mirror.EntityStateMessage>.read = _Read_Mirror_EntityStateMessage;
            Reader<Mirror.NetworkPingMessage>.read = _Read_Mirror_NetworkPingMessage;
            Reader<Mirror.NetworkPongMessage>.read = _Read_Mirror_NetworkPongMessage;
            Reader<MoveObjectUpdateMessage>.read = _Read_MoveObjectUpdateMessage;
            Reader<UnityEngine.Vector3[]>.read = _Read_UnityEngine_Vector3_Array;
            Reader<PlayerProfileDataMessage>.read = _Read_PlayerProfileDataMessage;
            Reader<PlayerAppearance_Profile>.read = _Read_PlayerAppearance_Profile;
            Reader<ColorAdjustShader_Profile>.read = _Read_ColorAdjustShader_Profile;
            Reader<PlayerStats_Profile>.read = _Read_PlayerStats_Profile;
            // Both the array reader and the element reader are registered. The array reader looks
            // up the element reader when it runs, not when it is registered, so their order in
            // this list does not matter.
            Reader<AttributeStruct[]>.read = _Read_AttributeStruct_Array;
            Reader<AttributeStruct>.read = _Read_AttributeStruct;
            Reader<PlayerCasting_SkillsProfile>.read = _Read_PlayerCasting_SkillsProfile;
            Reader<SkillStruct[]>.read = _Read_SkillStruct_Array;
            Reader<SkillStruct>.read = _Read_SkillStruct;
            Reader<string[]>.read = _Read_System_String_Array;
            Reader<EquipSyncStruct>.read = _Read_EquipSyncStruct;
            Reader<ServerMessage>.read = _Read_ServerMessage;
            Reader<CreepCondition>.read = _Read_CreepCondition;
            Reader<StatStruct>.read = _Read_StatStruct;
            // Behaviour subtypes need the generic ReadNetworkBehaviour<T>, because the delegate
            // must return the exact subtype its slot expects. A method returning the base
            // NetworkBehaviour cannot fill a Reader<Creep> slot.
            Reader<Creep>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<Creep>;
            Reader<ShopkeepItemStruct>.read = _Read_ShopkeepItemStruct;
            Reader<ItemData>.read = _Read_ItemData;
            Reader<WorldTime>.read = _Read_WorldTime;
            Reader<ClockSetting>.read = _Read_ClockSetting;
            Reader<Player>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<Player>;
            Reader<ZoneDifficulty>.read = _Read_ZoneDifficulty;
            Reader<DamageWeight>.read = _Read_DamageWeight;
            Reader<DamageType>.read = _Read_DamageType;
            Reader<FloatTextColor>.read = _Read_FloatTextColor;
            Reader<ChatBehaviour.ChatChannel>.read = _Read_ChatBehaviour_ChatChannel;
            Reader<PartyInviteStatus>.read = _Read_PartyInviteStatus;
            Reader<GameCondition>.read = _Read_GameCondition;
            Reader<PlayerCondition>.read = _Read_PlayerCondition;
            Reader<ZoneType>.read = _Read_ZoneType;
            Reader<WeaponSheatheCondition>.read = _Read_WeaponSheatheCondition;
            Reader<PushBlock>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<PushBlock>;
            Reader<Portal>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<Portal>;
            Reader<ItemDropEntity_Chest>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<ItemDropEntity_Chest>;
            Reader<Net_ItemObject>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<Net_ItemObject>;
            Reader<MaxInventorySlotStruct>.read = _Read_MaxInventorySlotStruct;
            Reader<MovementLockType>.read = _Read_MovementLockType;
            Reader<VersusCondition>.read = _Read_VersusCondition;
            // These are the last two types registered. A new network type needs both a writer line
            // and a reader line here, alongside the methods that encode it.
            Reader<System.Int32[]>.read = _Read_System_Int32_Array;
            Reader<PlayerAppearanceStruct>.read = _Read_PlayerAppearanceStruct;
        }
    }
}
#pragma warning restore CS8981
