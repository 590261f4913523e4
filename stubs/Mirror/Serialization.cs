// Stand-in for Mirror's serialization (NetworkWriter/NetworkReader, Writer<T>/Reader<T> and the built-in read/write extensions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T> { public static Action<NetworkWriter, T> write; }
    public static class Reader<T> { public static Func<NetworkReader, T> read; }

    public class NetworkWriter
    {
        readonly MemoryStream _stream = new MemoryStream();
        internal readonly BinaryWriter bw;
        public NetworkWriter() { bw = new BinaryWriter(_stream, Encoding.UTF8, true); }
        public int Position => (int)_stream.Position;
        public void Reset() { _stream.SetLength(0); }
        public byte[] ToArray() => _stream.ToArray();
        public void WriteBytes(byte[] bytes, int offset, int count) => _stream.Write(bytes, offset, count);
        public void Write<T>(T value)
        {
            GeneratedCode.Init();
            // In this stub, a type with no registered writer throws here; Mirror logs an error and
            // writes nothing.
            if (Writer<T>.write == null) throw new InvalidOperationException($"No writer found for {typeof(T)}");
            Writer<T>.write(this, value);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader _br;
        readonly MemoryStream _stream;
        public NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes ?? Array.Empty<byte>())) { }
        public NetworkReader(ArraySegment<byte> segment)
        {
            _stream = new MemoryStream(segment.Array ?? Array.Empty<byte>(), segment.Offset, segment.Count, false);
            _br = new BinaryReader(_stream, Encoding.UTF8, true);
        }
        internal BinaryReader br => _br;
        public int Position => (int)_stream.Position;
        public int Remaining => (int)(_stream.Length - _stream.Position);
        /// <summary>
        /// Here, and in the string and byte-array readers below that call br.ReadBytes, too few
        /// remaining bytes give a shorter array; Mirror throws EndOfStreamException.
        /// </summary>
        public byte[] ReadBytes(int count) => _br.ReadBytes(count);
        public T Read<T>()
        {
            GeneratedCode.Init();
            // In this stub, a type with no registered reader throws here; Mirror logs an error and
            // returns the default value.
            if (Reader<T>.read == null) throw new InvalidOperationException($"No reader found for {typeof(T)}");
            return Reader<T>.read(this);
        }
    }

    // Runs the game's GeneratedNetworkCode.InitReadWriters once (Unity runs it before the first scene loads).
    static class GeneratedCode
    {
        static bool _done;
        internal static void Init()
        {
            if (_done) return;
            _done = true;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType("Mirror.GeneratedNetworkCode", false);
                t?.GetMethod("InitReadWriters", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.Invoke(null, null);
            }
        }
    }

    // In-process object table for asset references (Texture2D, Sprite): they travel by instance id.
    static class AssetRefs
    {
        static readonly Dictionary<int, UnityEngine.Object> _byId = new Dictionary<int, UnityEngine.Object>();
        /// <summary>
        /// Mirror sends a texture's size and pixels, and a sprite's texture, rect and pivot. Here
        /// only an instance id is written, with 0 kept for null and a zero id moved to
        /// int.MinValue, so the asset can be read back only in this same process and only after it
        /// was written.
        /// </summary>
        internal static void Write(NetworkWriter w, UnityEngine.Object o)
        {
            if (o == null) { w.bw.Write(0); return; }
            int id = o.GetInstanceID(); if (id == 0) id = int.MinValue;
            _byId[id] = o; w.bw.Write(id);
        }
        internal static T Read<T>(NetworkReader r) where T : UnityEngine.Object
        {
            // An id that was not written earlier in this process reads back as null, where Mirror
            // would rebuild the asset from the sent data.
            int id = r.br.ReadInt32();
            return id != 0 && _byId.TryGetValue(id, out var o) ? o as T : null;
        }
    }

    public static class NetworkWriterExtensions
    {
        static void WriteNullable<T>(NetworkWriter w, T? v, Action<NetworkWriter, T> f) where T : struct { w.bw.Write(v.HasValue); if (v.HasValue) f(w, v.Value); }

        public static void WriteByte(this NetworkWriter w, byte v) => w.bw.Write(v);
        public static void WriteByteNullable(this NetworkWriter w, byte? v) => WriteNullable(w, v, WriteByte);
        public static void WriteSByte(this NetworkWriter w, sbyte v) => w.bw.Write(v);
        public static void WriteSByteNullable(this NetworkWriter w, sbyte? v) => WriteNullable(w, v, WriteSByte);
        public static void WriteChar(this NetworkWriter w, char v) => w.bw.Write((ushort)v);
        public static void WriteCharNullable(this NetworkWriter w, char? v) => WriteNullable(w, v, WriteChar);
        public static void WriteBool(this NetworkWriter w, bool v) => w.bw.Write(v);
        public static void WriteBoolNullable(this NetworkWriter w, bool? v) => WriteNullable(w, v, WriteBool);
        public static void WriteShort(this NetworkWriter w, short v) => w.bw.Write(v);
        public static void WriteShortNullable(this NetworkWriter w, short? v) => WriteNullable(w, v, WriteShort);
        public static void WriteUShort(this NetworkWriter w, ushort v) => w.bw.Write(v);
        public static void WriteUShortNullable(this NetworkWriter w, ushort? v) => WriteNullable(w, v, WriteUShort);
        public static void WriteInt(this NetworkWriter w, int v) => w.bw.Write(v);
        public static void WriteIntNullable(this NetworkWriter w, int? v) => WriteNullable(w, v, WriteInt);
        public static void WriteUInt(this NetworkWriter w, uint v) => w.bw.Write(v);
        public static void WriteUIntNullable(this NetworkWriter w, uint? v) => WriteNullable(w, v, WriteUInt);
        public static void WriteLong(this NetworkWriter w, long v) => w.bw.Write(v);
        public static void WriteLongNullable(this NetworkWriter w, long? v) => WriteNullable(w, v, WriteLong);
        public static void WriteULong(this NetworkWriter w, ulong v) => w.bw.Write(v);
        public static void WriteULongNullable(this NetworkWriter w, ulong? v) => WriteNullable(w, v, WriteULong);
        public static void WriteFloat(this NetworkWriter w, float v) => w.bw.Write(v);
        public static void WriteFloatNullable(this NetworkWriter w, float? v) => WriteNullable(w, v, WriteFloat);
        public static void WriteDouble(this NetworkWriter w, double v) => w.bw.Write(v);
        public static void WriteDoubleNullable(this NetworkWriter w, double? v) => WriteNullable(w, v, WriteDouble);
        public static void WriteDecimal(this NetworkWriter w, decimal v) => w.bw.Write(v);
        public static void WriteDecimalNullable(this NetworkWriter w, decimal? v) => WriteNullable(w, v, WriteDecimal);
        // null string: size 0; otherwise size+1 then UTF8 bytes
        public static void WriteString(this NetworkWriter w, string v)
        {
            if (v == null) { w.bw.Write((ushort)0); return; }
            byte[] b = Encoding.UTF8.GetBytes(v);
            w.bw.Write(checked((ushort)(b.Length + 1))); w.bw.Write(b);
        }
        public static void WriteBytesAndSizeSegment(this NetworkWriter w, ArraySegment<byte> v)
        {
            if (v.Array == null) { w.bw.Write(0u); return; }
            w.bw.Write(checked((uint)v.Count + 1u)); w.WriteBytes(v.Array, v.Offset, v.Count);
        }
        public static void WriteBytesAndSize(this NetworkWriter w, byte[] v)
        {
            if (v == null) { w.bw.Write(0u); return; }
            WriteBytesAndSizeSegment(w, new ArraySegment<byte>(v));
        }
        public static void WriteVector2(this NetworkWriter w, Vector2 v) { w.bw.Write(v.x); w.bw.Write(v.y); }
        public static void WriteVector2Nullable(this NetworkWriter w, Vector2? v) => WriteNullable(w, v, WriteVector2);
        public static void WriteVector3(this NetworkWriter w, Vector3 v) { w.bw.Write(v.x); w.bw.Write(v.y); w.bw.Write(v.z); }
        public static void WriteVector3Nullable(this NetworkWriter w, Vector3? v) => WriteNullable(w, v, WriteVector3);
        public static void WriteVector4(this NetworkWriter w, Vector4 v) { w.bw.Write(v.x); w.bw.Write(v.y); w.bw.Write(v.z); w.bw.Write(v.w); }
        public static void WriteVector4Nullable(this NetworkWriter w, Vector4? v) => WriteNullable(w, v, WriteVector4);
        public static void WriteVector2Int(this NetworkWriter w, Vector2Int v) { w.bw.Write(v.x); w.bw.Write(v.y); }
        public static void WriteVector2IntNullable(this NetworkWriter w, Vector2Int? v) => WriteNullable(w, v, WriteVector2Int);
        public static void WriteVector3Int(this NetworkWriter w, Vector3Int v) { w.bw.Write(v.x); w.bw.Write(v.y); w.bw.Write(v.z); }
        public static void WriteVector3IntNullable(this NetworkWriter w, Vector3Int? v) => WriteNullable(w, v, WriteVector3Int);
        public static void WriteColor(this NetworkWriter w, Color v) { w.bw.Write(v.r); w.bw.Write(v.g); w.bw.Write(v.b); w.bw.Write(v.a); }
        public static void WriteColorNullable(this NetworkWriter w, Color? v) => WriteNullable(w, v, WriteColor);
        public static void WriteColor32(this NetworkWriter w, Color32 v) { w.bw.Write(v.r); w.bw.Write(v.g); w.bw.Write(v.b); w.bw.Write(v.a); }
        public static void WriteColor32Nullable(this NetworkWriter w, Color32? v) => WriteNullable(w, v, WriteColor32);
        public static void WriteQuaternion(this NetworkWriter w, Quaternion v) { w.bw.Write(v.x); w.bw.Write(v.y); w.bw.Write(v.z); w.bw.Write(v.w); }
        public static void WriteQuaternionNullable(this NetworkWriter w, Quaternion? v) => WriteNullable(w, v, WriteQuaternion);
        public static void WriteRect(this NetworkWriter w, Rect v) { w.bw.Write(v.x); w.bw.Write(v.y); w.bw.Write(v.width); w.bw.Write(v.height); }
        public static void WriteRectNullable(this NetworkWriter w, Rect? v) => WriteNullable(w, v, WriteRect);
        public static void WritePlane(this NetworkWriter w, Plane v) { WriteVector3(w, v.normal); w.bw.Write(v.distance); }
        public static void WritePlaneNullable(this NetworkWriter w, Plane? v) => WriteNullable(w, v, WritePlane);
        public static void WriteRay(this NetworkWriter w, Ray v) { WriteVector3(w, v.origin); WriteVector3(w, v.direction); }
        public static void WriteRayNullable(this NetworkWriter w, Ray? v) => WriteNullable(w, v, WriteRay);
        public static void WriteMatrix4x4(this NetworkWriter w, Matrix4x4 v) { for (int c = 0; c < 4; c++) for (int r = 0; r < 4; r++) w.bw.Write(v[r, c]); }
        public static void WriteMatrix4x4Nullable(this NetworkWriter w, Matrix4x4? v) => WriteNullable(w, v, WriteMatrix4x4);
        public static void WriteGuid(this NetworkWriter w, Guid v) => w.bw.Write(v.ToByteArray());
        public static void WriteGuidNullable(this NetworkWriter w, Guid? v) => WriteNullable(w, v, WriteGuid);
        public static void WriteDateTime(this NetworkWriter w, DateTime v) => w.bw.Write(v.ToOADate());
        public static void WriteDateTimeNullable(this NetworkWriter w, DateTime? v) => WriteNullable(w, v, WriteDateTime);
        public static void WriteUri(this NetworkWriter w, Uri v) => WriteString(w, v?.ToString());
        public static void WriteNetworkIdentity(this NetworkWriter w, NetworkIdentity v) => w.bw.Write(v == null ? 0u : v.netId);
        public static void WriteNetworkBehaviour(this NetworkWriter w, NetworkBehaviour v)
        {
            if (v == null || v.netId == 0) { w.bw.Write(0u); return; }
            w.bw.Write(v.netId); w.bw.Write(v.ComponentIndex);
        }
        public static void WriteTransform(this NetworkWriter w, Transform v) => WriteNetworkIdentity(w, v == null ? null : v.GetComponent<NetworkIdentity>());
        public static void WriteGameObject(this NetworkWriter w, GameObject v) => WriteNetworkIdentity(w, v == null ? null : v.GetComponent<NetworkIdentity>());
        public static void WriteTexture2D(this NetworkWriter w, Texture2D v) => AssetRefs.Write(w, v);
        public static void WriteSprite(this NetworkWriter w, Sprite v) => AssetRefs.Write(w, v);
        public static void WriteArray<T>(this NetworkWriter w, T[] array)
        {
            if (array == null) { w.bw.Write(-1); return; }
            w.bw.Write(array.Length);
            foreach (T item in array) w.Write(item);
        }
    }

    public static class NetworkReaderExtensions
    {
        static T? ReadNullable<T>(NetworkReader r, Func<NetworkReader, T> f) where T : struct => r.br.ReadBoolean() ? f(r) : (T?)null;

        public static byte ReadByte(this NetworkReader r) => r.br.ReadByte();
        public static byte? ReadByteNullable(this NetworkReader r) => ReadNullable(r, ReadByte);
        public static sbyte ReadSByte(this NetworkReader r) => r.br.ReadSByte();
        public static sbyte? ReadSByteNullable(this NetworkReader r) => ReadNullable(r, ReadSByte);
        public static char ReadChar(this NetworkReader r) => (char)r.br.ReadUInt16();
        public static char? ReadCharNullable(this NetworkReader r) => ReadNullable(r, ReadChar);
        public static bool ReadBool(this NetworkReader r) => r.br.ReadBoolean();
        public static bool? ReadBoolNullable(this NetworkReader r) => ReadNullable(r, ReadBool);
        public static short ReadShort(this NetworkReader r) => r.br.ReadInt16();
        public static short? ReadShortNullable(this NetworkReader r) => ReadNullable(r, ReadShort);
        public static ushort ReadUShort(this NetworkReader r) => r.br.ReadUInt16();
        public static ushort? ReadUShortNullable(this NetworkReader r) => ReadNullable(r, ReadUShort);
        public static int ReadInt(this NetworkReader r) => r.br.ReadInt32();
        public static int? ReadIntNullable(this NetworkReader r) => ReadNullable(r, ReadInt);
        public static uint ReadUInt(this NetworkReader r) => r.br.ReadUInt32();
        public static uint? ReadUIntNullable(this NetworkReader r) => ReadNullable(r, ReadUInt);
        public static long ReadLong(this NetworkReader r) => r.br.ReadInt64();
        public static long? ReadLongNullable(this NetworkReader r) => ReadNullable(r, ReadLong);
        public static ulong ReadULong(this NetworkReader r) => r.br.ReadUInt64();
        public static ulong? ReadULongNullable(this NetworkReader r) => ReadNullable(r, ReadULong);
        public static float ReadFloat(this NetworkReader r) => r.br.ReadSingle();
        public static float? ReadFloatNullable(this NetworkReader r) => ReadNullable(r, ReadFloat);
        public static double ReadDouble(this NetworkReader r) => r.br.ReadDouble();
        public static double? ReadDoubleNullable(this NetworkReader r) => ReadNullable(r, ReadDouble);
        public static decimal ReadDecimal(this NetworkReader r) => r.br.ReadDecimal();
        public static decimal? ReadDecimalNullable(this NetworkReader r) => ReadNullable(r, ReadDecimal);
        public static string ReadString(this NetworkReader r)
        {
            ushort size = r.br.ReadUInt16();
            return size == 0 ? null : Encoding.UTF8.GetString(r.br.ReadBytes(size - 1));
        }
        public static ArraySegment<byte> ReadBytesAndSizeSegment(this NetworkReader r)
        {
            uint count = r.br.ReadUInt32();
            return count == 0 ? default : new ArraySegment<byte>(r.br.ReadBytes((int)(count - 1)));
        }
        public static byte[] ReadBytesAndSize(this NetworkReader r)
        {
            uint count = r.br.ReadUInt32();
            return count == 0 ? null : r.br.ReadBytes((int)(count - 1));
        }
        public static Vector2 ReadVector2(this NetworkReader r) => new Vector2(r.br.ReadSingle(), r.br.ReadSingle());
        public static Vector2? ReadVector2Nullable(this NetworkReader r) => ReadNullable(r, ReadVector2);
        public static Vector3 ReadVector3(this NetworkReader r) => new Vector3(r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle());
        public static Vector3? ReadVector3Nullable(this NetworkReader r) => ReadNullable(r, ReadVector3);
        public static Vector4 ReadVector4(this NetworkReader r) => new Vector4(r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle());
        public static Vector4? ReadVector4Nullable(this NetworkReader r) => ReadNullable(r, ReadVector4);
        public static Vector2Int ReadVector2Int(this NetworkReader r) => new Vector2Int(r.br.ReadInt32(), r.br.ReadInt32());
        public static Vector2Int? ReadVector2IntNullable(this NetworkReader r) => ReadNullable(r, ReadVector2Int);
        public static Vector3Int ReadVector3Int(this NetworkReader r) => new Vector3Int(r.br.ReadInt32(), r.br.ReadInt32(), r.br.ReadInt32());
        public static Vector3Int? ReadVector3IntNullable(this NetworkReader r) => ReadNullable(r, ReadVector3Int);
        public static Color ReadColor(this NetworkReader r) => new Color(r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle());
        public static Color? ReadColorNullable(this NetworkReader r) => ReadNullable(r, ReadColor);
        public static Color32 ReadColor32(this NetworkReader r) => new Color32(r.br.ReadByte(), r.br.ReadByte(), r.br.ReadByte(), r.br.ReadByte());
        public static Color32? ReadColor32Nullable(this NetworkReader r) => ReadNullable(r, ReadColor32);
        public static Quaternion ReadQuaternion(this NetworkReader r) => new Quaternion(r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle());
        public static Quaternion? ReadQuaternionNullable(this NetworkReader r) => ReadNullable(r, ReadQuaternion);
        public static Rect ReadRect(this NetworkReader r) => new Rect(r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle(), r.br.ReadSingle());
        public static Rect? ReadRectNullable(this NetworkReader r) => ReadNullable(r, ReadRect);
        public static Plane ReadPlane(this NetworkReader r) => new Plane(ReadVector3(r), r.br.ReadSingle());
        public static Plane? ReadPlaneNullable(this NetworkReader r) => ReadNullable(r, ReadPlane);
        public static Ray ReadRay(this NetworkReader r) => new Ray(ReadVector3(r), ReadVector3(r));
        public static Ray? ReadRayNullable(this NetworkReader r) => ReadNullable(r, ReadRay);
        public static Matrix4x4 ReadMatrix4x4(this NetworkReader r)
        {
            var m = new Matrix4x4();
            for (int c = 0; c < 4; c++) for (int row = 0; row < 4; row++) m[row, c] = r.br.ReadSingle();
            return m;
        }
        public static Matrix4x4? ReadMatrix4x4Nullable(this NetworkReader r) => ReadNullable(r, ReadMatrix4x4);
        public static Guid ReadGuid(this NetworkReader r) => new Guid(r.br.ReadBytes(16));
        public static Guid? ReadGuidNullable(this NetworkReader r) => ReadNullable(r, ReadGuid);
        public static DateTime ReadDateTime(this NetworkReader r) => DateTime.FromOADate(r.br.ReadDouble());
        public static DateTime? ReadDateTimeNullable(this NetworkReader r) => ReadNullable(r, ReadDateTime);
        public static Uri ReadUri(this NetworkReader r) { string s = ReadString(r); return string.IsNullOrWhiteSpace(s) ? null : new Uri(s); }
        public static NetworkIdentity ReadNetworkIdentity(this NetworkReader r)
        {
            uint id = r.br.ReadUInt32();
            return id != 0 && NetworkIdentity.spawned.TryGetValue(id, out var ni) ? ni : null;
        }
        public static NetworkBehaviour ReadNetworkBehaviour(this NetworkReader r)
        {
            uint id = r.br.ReadUInt32();
            if (id == 0) return null;
            byte index = r.br.ReadByte();
            return NetworkIdentity.spawned.TryGetValue(id, out var ni) && ni != null ? ni.BehaviourAt(index) : null;
        }
        public static T ReadNetworkBehaviour<T>(this NetworkReader r) where T : NetworkBehaviour => ReadNetworkBehaviour(r) as T;
        public static NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar(this NetworkReader r)
        {
            uint id = r.br.ReadUInt32();
            return id == 0 ? new NetworkBehaviourSyncVar(0, 0) : new NetworkBehaviourSyncVar(id, r.br.ReadByte());
        }
        public static Transform ReadTransform(this NetworkReader r) { var ni = ReadNetworkIdentity(r); return ni != null ? ni.transform : null; }
        public static GameObject ReadGameObject(this NetworkReader r) { var ni = ReadNetworkIdentity(r); return ni != null ? ni.gameObject : null; }
        public static Texture2D ReadTexture2D(this NetworkReader r) => AssetRefs.Read<Texture2D>(r);
        public static Sprite ReadSprite(this NetworkReader r) => AssetRefs.Read<Sprite>(r);
        public static T[] ReadArray<T>(this NetworkReader r)
        {
            int length = r.br.ReadInt32();
            if (length < 0) return null;
            var result = new T[length];
            for (int i = 0; i < length; i++) result[i] = r.Read<T>();
            return result;
        }
    }
}
