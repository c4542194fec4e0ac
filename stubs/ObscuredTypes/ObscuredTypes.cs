// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes; not available here): plain
// values with implicit conversions both ways, convertible (IConvertible) so boxed values load back from saves.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IConvertible
    {
        /// <summary>
        /// The value is kept as it is, unlike the toolkit, which keeps it encrypted in memory.
        /// </summary>
        int m_value;
        public static implicit operator ObscuredInt(int value) => new ObscuredInt { m_value = value };
        public static implicit operator int(ObscuredInt value) => value.m_value;
        public bool Equals(ObscuredInt o) => m_value == o.m_value;
        public override bool Equals(object o) => o is ObscuredInt v && Equals(v);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString();
        public string ToString(IFormatProvider provider) => m_value.ToString(provider);

        IConvertible V => m_value;
        public TypeCode GetTypeCode() => TypeCode.Int32;
        public bool ToBoolean(IFormatProvider p) => V.ToBoolean(p);
        public byte ToByte(IFormatProvider p) => V.ToByte(p);
        public char ToChar(IFormatProvider p) => V.ToChar(p);
        public DateTime ToDateTime(IFormatProvider p) => V.ToDateTime(p);
        public decimal ToDecimal(IFormatProvider p) => V.ToDecimal(p);
        public double ToDouble(IFormatProvider p) => V.ToDouble(p);
        public short ToInt16(IFormatProvider p) => V.ToInt16(p);
        public int ToInt32(IFormatProvider p) => V.ToInt32(p);
        public long ToInt64(IFormatProvider p) => V.ToInt64(p);
        public sbyte ToSByte(IFormatProvider p) => V.ToSByte(p);
        public float ToSingle(IFormatProvider p) => V.ToSingle(p);
        public object ToType(Type t, IFormatProvider p) => V.ToType(t, p);
        public ushort ToUInt16(IFormatProvider p) => V.ToUInt16(p);
        public uint ToUInt32(IFormatProvider p) => V.ToUInt32(p);
        public ulong ToUInt64(IFormatProvider p) => V.ToUInt64(p);
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IConvertible
    {
        /// <summary>
        /// Kept as a plain float, unlike the toolkit's encrypted storage.
        /// </summary>
        float m_value;
        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat { m_value = value };
        public static implicit operator float(ObscuredFloat value) => value.m_value;
        public bool Equals(ObscuredFloat o) => m_value.Equals(o.m_value);
        public override bool Equals(object o) => o is ObscuredFloat v && Equals(v);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString();
        public string ToString(IFormatProvider provider) => m_value.ToString(provider);

        IConvertible V => m_value;
        public TypeCode GetTypeCode() => TypeCode.Single;
        public bool ToBoolean(IFormatProvider p) => V.ToBoolean(p);
        public byte ToByte(IFormatProvider p) => V.ToByte(p);
        public char ToChar(IFormatProvider p) => V.ToChar(p);
        public DateTime ToDateTime(IFormatProvider p) => V.ToDateTime(p);
        public decimal ToDecimal(IFormatProvider p) => V.ToDecimal(p);
        public double ToDouble(IFormatProvider p) => V.ToDouble(p);
        public short ToInt16(IFormatProvider p) => V.ToInt16(p);
        public int ToInt32(IFormatProvider p) => V.ToInt32(p);
        public long ToInt64(IFormatProvider p) => V.ToInt64(p);
        public sbyte ToSByte(IFormatProvider p) => V.ToSByte(p);
        public float ToSingle(IFormatProvider p) => V.ToSingle(p);
        public object ToType(Type t, IFormatProvider p) => V.ToType(t, p);
        public ushort ToUInt16(IFormatProvider p) => V.ToUInt16(p);
        public uint ToUInt32(IFormatProvider p) => V.ToUInt32(p);
        public ulong ToUInt64(IFormatProvider p) => V.ToUInt64(p);
    }

    /// <summary>Only named by the game (a using alias); no member is used.</summary>
    [Serializable] public struct ObscuredDouble { }
    /// <summary>Only named by the game (a using alias); no member is used.</summary>
    [Serializable] public sealed class ObscuredString { }
}
