// Small working version of CodeStage Anti-Cheat Toolkit written for this project: Obscured types behave as the values they hold, ObscuredPrefs lives in PlayerPrefs, detectors report only what they detect.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		/// <summary>
		/// The toolkit's Obscured types keep their value encrypted in memory with a key; in this
		/// stub each one holds the plain value, and reading it back needs no decryption.
		/// </summary>
		private bool m_value;

		private ObscuredBool(bool value) { m_value = value; }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.m_value; }

		public bool Equals(ObscuredBool other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredByte : IEquatable<ObscuredByte>
	{
		private byte m_value;

		private ObscuredByte(byte value) { m_value = value; }

		public static implicit operator ObscuredByte(byte value) { return new ObscuredByte(value); }
		public static implicit operator byte(ObscuredByte value) { return value.m_value; }
		public static ObscuredByte operator ++(ObscuredByte input) { input.m_value++; return input; }
		public static ObscuredByte operator --(ObscuredByte input) { input.m_value--; return input; }

		public bool Equals(ObscuredByte other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredByte && Equals((ObscuredByte)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredChar : IEquatable<ObscuredChar>
	{
		private char m_value;

		private ObscuredChar(char value) { m_value = value; }

		public static implicit operator ObscuredChar(char value) { return new ObscuredChar(value); }
		public static implicit operator char(ObscuredChar value) { return value.m_value; }
		public static ObscuredChar operator ++(ObscuredChar input) { input.m_value++; return input; }
		public static ObscuredChar operator --(ObscuredChar input) { input.m_value--; return input; }

		public bool Equals(ObscuredChar other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredChar && Equals((ObscuredChar)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredDecimal : IEquatable<ObscuredDecimal>
	{
		private decimal m_value;

		private ObscuredDecimal(decimal value) { m_value = value; }

		public static implicit operator ObscuredDecimal(decimal value) { return new ObscuredDecimal(value); }
		public static implicit operator decimal(ObscuredDecimal value) { return value.m_value; }
		public static ObscuredDecimal operator ++(ObscuredDecimal input) { input.m_value++; return input; }
		public static ObscuredDecimal operator --(ObscuredDecimal input) { input.m_value--; return input; }

		public bool Equals(ObscuredDecimal other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredDecimal && Equals((ObscuredDecimal)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>
	{
		private double m_value;

		private ObscuredDouble(double value) { m_value = value; }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.m_value; }
		public static ObscuredDouble operator ++(ObscuredDouble input) { input.m_value++; return input; }
		public static ObscuredDouble operator --(ObscuredDouble input) { input.m_value--; return input; }

		public bool Equals(ObscuredDouble other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredDouble && Equals((ObscuredDouble)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		private float m_value;

		private ObscuredFloat(float value) { m_value = value; }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.m_value; }
		public static ObscuredFloat operator ++(ObscuredFloat input) { input.m_value++; return input; }
		public static ObscuredFloat operator --(ObscuredFloat input) { input.m_value--; return input; }

		public bool Equals(ObscuredFloat other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int m_value;

		private ObscuredInt(int value) { m_value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.m_value; }
		public static ObscuredInt operator ++(ObscuredInt input) { input.m_value++; return input; }
		public static ObscuredInt operator --(ObscuredInt input) { input.m_value--; return input; }

		public bool Equals(ObscuredInt other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>
	{
		private long m_value;

		private ObscuredLong(long value) { m_value = value; }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.m_value; }
		public static ObscuredLong operator ++(ObscuredLong input) { input.m_value++; return input; }
		public static ObscuredLong operator --(ObscuredLong input) { input.m_value--; return input; }

		public bool Equals(ObscuredLong other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredSByte : IEquatable<ObscuredSByte>
	{
		private sbyte m_value;

		private ObscuredSByte(sbyte value) { m_value = value; }

		public static implicit operator ObscuredSByte(sbyte value) { return new ObscuredSByte(value); }
		public static implicit operator sbyte(ObscuredSByte value) { return value.m_value; }
		public static ObscuredSByte operator ++(ObscuredSByte input) { input.m_value++; return input; }
		public static ObscuredSByte operator --(ObscuredSByte input) { input.m_value--; return input; }

		public bool Equals(ObscuredSByte other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredSByte && Equals((ObscuredSByte)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredShort : IEquatable<ObscuredShort>
	{
		private short m_value;

		private ObscuredShort(short value) { m_value = value; }

		public static implicit operator ObscuredShort(short value) { return new ObscuredShort(value); }
		public static implicit operator short(ObscuredShort value) { return value.m_value; }
		public static ObscuredShort operator ++(ObscuredShort input) { input.m_value++; return input; }
		public static ObscuredShort operator --(ObscuredShort input) { input.m_value--; return input; }

		public bool Equals(ObscuredShort other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredShort && Equals((ObscuredShort)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredUInt : IEquatable<ObscuredUInt>
	{
		private uint m_value;

		private ObscuredUInt(uint value) { m_value = value; }

		public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt(value); }
		public static implicit operator uint(ObscuredUInt value) { return value.m_value; }
		public static ObscuredUInt operator ++(ObscuredUInt input) { input.m_value++; return input; }
		public static ObscuredUInt operator --(ObscuredUInt input) { input.m_value--; return input; }

		public bool Equals(ObscuredUInt other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredUInt && Equals((ObscuredUInt)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredUShort : IEquatable<ObscuredUShort>
	{
		private ushort m_value;

		private ObscuredUShort(ushort value) { m_value = value; }

		public static implicit operator ObscuredUShort(ushort value) { return new ObscuredUShort(value); }
		public static implicit operator ushort(ObscuredUShort value) { return value.m_value; }
		public static ObscuredUShort operator ++(ObscuredUShort input) { input.m_value++; return input; }
		public static ObscuredUShort operator --(ObscuredUShort input) { input.m_value--; return input; }

		public bool Equals(ObscuredUShort other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredUShort && Equals((ObscuredUShort)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public struct ObscuredULong : IEquatable<ObscuredULong>
	{
		private ulong m_value;

		private ObscuredULong(ulong value) { m_value = value; }

		public static implicit operator ObscuredULong(ulong value) { return new ObscuredULong(value); }
		public static implicit operator ulong(ObscuredULong value) { return value.m_value; }
		public static ObscuredULong operator ++(ObscuredULong input) { input.m_value++; return input; }
		public static ObscuredULong operator --(ObscuredULong input) { input.m_value--; return input; }

		public bool Equals(ObscuredULong other) { return m_value.Equals(other.m_value); }
		public override bool Equals(object obj) { return obj is ObscuredULong && Equals((ObscuredULong)obj); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value.ToString(); }
	}

	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private string m_value;

		private ObscuredString(string value) { m_value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value == null ? null : value.m_value; }

		public bool Equals(ObscuredString other) { return other != null && m_value == other.m_value; }
		public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
		public override int GetHashCode() { return m_value.GetHashCode(); }
		public override string ToString() { return m_value; }
	}

	// Keeps its values in PlayerPrefs under the given keys. Nothing else writes them, so no alteration is ever detected.
	public static class ObscuredPrefs
	{
		/// <summary>
		/// SetNewCryptoKey stores the key here but nothing reads it; the toolkit's ObscuredPrefs
		/// encrypts what it writes to PlayerPrefs, while this stub writes plain values under the
		/// given keys.
		/// </summary>
		private static string s_cryptoKey = "";

		public static Action onAlterationDetected;

		public static void SetNewCryptoKey(string newKey)
		{
			s_cryptoKey = newKey;
		}

		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
		public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
		public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
		public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
		public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
		}
	}
}

namespace CodeStage.AntiCheat.Detectors
{
	// Watches the Obscured types for memory tampering. They hold plain values in this build, so the callback is registered and never raised.
	public class ObscuredCheatingDetector
	{
		private static Action s_onDetection;

		/// <summary>
		/// The toolkit's StartDetection also starts the detector; this stub only stores the
		/// callback, and a later call replaces an earlier one.
		/// </summary>
		public static void StartDetection(Action callback)
		{
			s_onDetection = callback;
		}
	}
}
