// Stand-in for the anti-cheat plug-in's obscured values: serializable values that convert both ways
// with their plain types; the value is kept masked with a per-value key while in memory.
using System;
using System.Linq;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// These types never check for tampering, unlike the plug-in's obscured types, which report a
    /// mismatch to its cheating detector.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        int key, hidden;
        ObscuredInt(int value) { key = value.GetHashCode() ^ 0x5a5a5a5; hidden = value ^ key; }
        int Value { get { return hidden ^ key; } }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return value.Value + 1; }
        public static ObscuredInt operator --(ObscuredInt value) { return value.Value - 1; }
        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object o) { return o is ObscuredInt && Equals((ObscuredInt)o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format) { return Value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        long key, hidden;
        ObscuredLong(long value) { key = value.GetHashCode() ^ 0x5a5a5a5; hidden = value ^ key; }
        long Value { get { return hidden ^ key; } }
        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.Value; }
        public bool Equals(ObscuredLong other) { return Value == other.Value; }
        public override bool Equals(object o) { return o is ObscuredLong && Equals((ObscuredLong)o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        int key, hidden;
        ObscuredFloat(float value) { key = value.GetHashCode() ^ 0x5a5a5a5; hidden = BitConverter.SingleToInt32Bits(value) ^ key; }
        float Value { get { return BitConverter.Int32BitsToSingle(hidden ^ key); } }
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public bool Equals(ObscuredFloat other) { return Value == other.Value; }
        public override bool Equals(object o) { return o is ObscuredFloat && Equals((ObscuredFloat)o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        int key, hidden;
        ObscuredBool(bool value) { key = 0x5a5a5a5; hidden = (value ? 1 : 0) ^ key; }
        bool Value { get { return (hidden ^ key) == 1; } }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }
        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object o) { return o is ObscuredBool && Equals((ObscuredBool)o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        readonly char[] hidden;
        ObscuredString(string value) { hidden = value.Select(c => (char)(c ^ 0x5a)).ToArray(); }
        string Value { get { return new string(hidden.Select(c => (char)(c ^ 0x5a)).ToArray()); } }
        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value.Value; }
        public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return (string)a != (string)b; }
        public bool Equals(ObscuredString other) { return this == other; }
        public override bool Equals(object o) { return o is ObscuredString && this == (ObscuredString)o || o is string && Value == (string)o; }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value; }
    }
}


