// Stand-in for CodeStage Anti-Cheat's obscured types: plain values, no obscuring.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
	{
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.value;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.value - 1);
		}

		public bool Equals(ObscuredInt other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt other ? Equals(other) : obj is int plain && value.Equals(plain);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredInt other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(object obj)
		{
			return obj is ObscuredInt other ? CompareTo(other) : value.CompareTo(obj);
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}

		public string ToString(IFormatProvider provider)
		{
			return value.ToString(provider);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return value.ToString(format, provider);
		}
	}

	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>, IComparable, IFormattable
	{
		private long value;

		private ObscuredLong(long value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.value;
		}

		public static ObscuredLong operator ++(ObscuredLong input)
		{
			return new ObscuredLong(input.value + 1);
		}

		public static ObscuredLong operator --(ObscuredLong input)
		{
			return new ObscuredLong(input.value - 1);
		}

		public bool Equals(ObscuredLong other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong other ? Equals(other) : obj is long plain && value.Equals(plain);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredLong other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(object obj)
		{
			return obj is ObscuredLong other ? CompareTo(other) : value.CompareTo(obj);
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}

		public string ToString(IFormatProvider provider)
		{
			return value.ToString(provider);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return value.ToString(format, provider);
		}
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable, IFormattable
	{
		private float value;

		private ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.value;
		}

		public static ObscuredFloat operator ++(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value + 1);
		}

		public static ObscuredFloat operator --(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value - 1);
		}

		public bool Equals(ObscuredFloat other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat other ? Equals(other) : obj is float plain && value.Equals(plain);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredFloat other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(object obj)
		{
			return obj is ObscuredFloat other ? CompareTo(other) : value.CompareTo(obj);
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}

		public string ToString(IFormatProvider provider)
		{
			return value.ToString(provider);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return value.ToString(format, provider);
		}
	}

	[Serializable]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>, IComparable<ObscuredDouble>, IComparable, IFormattable
	{
		private double value;

		private ObscuredDouble(double value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.value;
		}

		public static ObscuredDouble operator ++(ObscuredDouble input)
		{
			return new ObscuredDouble(input.value + 1);
		}

		public static ObscuredDouble operator --(ObscuredDouble input)
		{
			return new ObscuredDouble(input.value - 1);
		}

		public bool Equals(ObscuredDouble other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDouble other ? Equals(other) : obj is double plain && value.Equals(plain);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredDouble other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(object obj)
		{
			return obj is ObscuredDouble other ? CompareTo(other) : value.CompareTo(obj);
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}

		public string ToString(IFormatProvider provider)
		{
			return value.ToString(provider);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return value.ToString(format, provider);
		}
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private bool value;

		private ObscuredBool(bool value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.value;
		}

		public bool Equals(ObscuredBool other)
		{
			return value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool other ? Equals(other) : obj is bool plain && value == plain;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	/// A string holder; null converts to null, so callers may compare with null and with strings.
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>, IComparable<ObscuredString>, IComparable
	{
		private readonly string value;

		private ObscuredString(string value)
		{
			this.value = value;
		}

		public int Length
		{
			get { return value.Length; }
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return (object)value == null ? null : value.value;
		}

		public static bool operator ==(ObscuredString a, ObscuredString b)
		{
			return string.Equals((string)a, (string)b);
		}

		public static bool operator !=(ObscuredString a, ObscuredString b)
		{
			return !string.Equals((string)a, (string)b);
		}

		public bool Equals(ObscuredString other)
		{
			return string.Equals(value, (string)other);
		}

		public bool Equals(string other)
		{
			return string.Equals(value, other);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredString other ? Equals(other) : obj is string plain && value == plain;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredString other)
		{
			return string.CompareOrdinal(value, (string)other);
		}

		public int CompareTo(object obj)
		{
			return string.CompareOrdinal(value, obj as string ?? (string)(obj as ObscuredString));
		}

		public override string ToString()
		{
			return value;
		}
	}
}
