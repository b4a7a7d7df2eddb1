/*
 * Static helpers that read LitJson JsonData values as primitive types, as separated-number arrays,
 * and as the anti-cheat Obscured wrappers. Each scalar converter first turns the node into text
 * through ToString, maps a null node or empty text to a fixed default, and otherwise hands the
 * text to the matching System.Convert method, so text that does not parse or is out of range
 * throws. The array converters split that text on SplitChar and parse each piece leniently. The
 * keyed overloads look up a key on an object node and assign through the matching converter only
 * when the key exists, leaving the caller's variable untouched otherwise.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
/// <summary>
///  ConvertJson 
/// JsonData에서 기본 타입으로 형변환(Convert) 해주는 클래스
/// </summary>
public class ConvertJson
{
	#region Member Variable
	/// <summary>
	/// Separators accepted between array elements, in any mix within one string; for example
	/// "1:2,3;4" yields four elements.
	/// </summary>
	static readonly char[] SplitChar = new char []{ ':' , ',' , ';' };
	#endregion

	#region Public Function
	public static bool ToBoolean(JsonData jsonData)
	{
		string boolStr = ToString(jsonData);
		// A null node or empty text reads as false.
		if( String.IsNullOrEmpty(boolStr) )
			return false;
		
		// Lowercasing lets "Y", "Yes" and "YES" match the cases below.
		switch(boolStr.ToLower())
		{
		case "y" :
		case "yes" :
			return true;
		case "n" :
		case "no" :
			return false;
		}
		
		// Any other text goes to Convert.ToBoolean, which accepts only true/false text in any
		// letter case and throws FormatException otherwise, for example on "1".
		return Convert.ToBoolean(boolStr);
	}
	
	public static byte ToByte(JsonData jsonData)
	{
		string byteStr = ToString(jsonData);
		if( String.IsNullOrEmpty(byteStr) )
			return 0;
		
		// Convert throws OverflowException outside 0..255, for example on "300", and
		// FormatException on non-numeric text; the other integer converters follow the same rule
		// for their own ranges.
		return Convert.ToByte(byteStr);
	}
	
	public static char ToChar(JsonData jsonData)
	{
		string charStr = ToString(jsonData);
		if( String.IsNullOrEmpty(charStr) )
			return '\0';
		
		// Convert.ToChar(string) needs exactly one character, so "ab" throws FormatException.
		return Convert.ToChar(charStr);
	}
	
	public static DateTime ToDateTime(JsonData jsonData)
	{
		string dateTimeStr = ToString(jsonData);
		// An empty value yields the current local time, so two reads of the same empty field give
		// different results.
		if( String.IsNullOrEmpty(dateTimeStr) )
			return DateTime.Now;
		
		// Parsing follows the current culture's date formats.
		return Convert.ToDateTime(dateTimeStr);
	}
	
	public static decimal ToDecimal(JsonData jsonData)
	{
		string decimalStr = ToString(jsonData);
		if( String.IsNullOrEmpty(decimalStr) )
			return (decimal)0.0f;
		
		return Convert.ToDecimal(decimalStr);
	}
	
	public static double ToDouble(JsonData jsonData)
	{
		string doubleStr = ToString(jsonData);
		if( String.IsNullOrEmpty(doubleStr) )
			return 0.0d;
		
		return Convert.ToDouble(doubleStr);
	}
	
	public static short ToInt16(JsonData jsonData)
	{
		string shortStr = ToString(jsonData);
		if( String.IsNullOrEmpty(shortStr) )
			return 0;
		
		return Convert.ToInt16(shortStr);
	}
	
	public static int ToInt32(JsonData jsonData)
	{
		string intStr = ToString(jsonData);
		if( String.IsNullOrEmpty(intStr) )
			return 0;
		
		return Convert.ToInt32(intStr);
	}
	
	public static long ToInt64(JsonData jsonData)
	{
		string longStr = ToString(jsonData);
		if( String.IsNullOrEmpty(longStr) )
			return 0L;
		
		return Convert.ToInt64(longStr);
	}
	
	public static sbyte ToSByte(JsonData jsonData)
	{
		string sbyteStr = ToString(jsonData);
		if( String.IsNullOrEmpty(sbyteStr) )
			return 0;
		
		return Convert.ToSByte(sbyteStr);
	}
	
	public static float ToSingle(JsonData jsonData)
	{
		string singleStr = ToString(jsonData);
		if( String.IsNullOrEmpty(singleStr) )
			return 0.0f;
		
		return Convert.ToSingle(singleStr);
	}
	
	/// <summary>
	/// Shared entry point for every scalar and array converter: a null node becomes string.Empty,
	/// which each caller then turns into its own default.
	/// </summary>
	public static string ToString(JsonData jsonData)
	{
		if( null == jsonData )
			return string.Empty;
		
		// Convert.ToString produces the node's text form, which the numeric converters then parse
		// again.
		return Convert.ToString(jsonData);
	}
	
	public static ushort ToUInt16(JsonData jsonData)
	{
		string ushortStr = ToString(jsonData);
		if( String.IsNullOrEmpty(ushortStr) )
			return 0;
		
		return Convert.ToUInt16(ushortStr);
	}
	
	public static uint ToUInt32(JsonData jsonData)
	{
		string uintStr = ToString(jsonData);
		if( String.IsNullOrEmpty(uintStr) )
			return 0;
		
		return Convert.ToUInt32(uintStr);
	}
	
	public static ulong ToUInt64(JsonData jsonData)
	{
		string ulongStr = ToString(jsonData);
		if( String.IsNullOrEmpty(ulongStr) )
			return 0L;
		
		return Convert.ToUInt64(ulongStr);
	}
	
	/// <summary>
	/// Returns null rather than an empty array for a null node or empty text. Otherwise there is
	/// one element per split piece, and any piece that fails short.TryParse, whether empty,
	/// non-numeric or out of range, becomes 0. For example, "5,,x;70000" gives [5, 0, 0, 0].
	/// </summary>
	public static short[] ToInt16Array(JsonData jsonData)
	{
		string shortArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(shortArrayStr) )
			return null;
		
		// A trailing separator adds an empty last piece, so "1,2," gives three elements, the last
		// of them 0.
		string[] split = shortArrayStr.Split(SplitChar);
		short[] retArray = new short[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0;
			}
			else if( !short.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0;
			}
		}
		
		return retArray;
	}
	
	/// <summary>
	/// Same splitting and lenient parsing as ToInt16Array, but with the int range; for example,
	/// "3;-4:9" gives [3, -4, 9].
	/// </summary>
	public static int[] ToInt32Array(JsonData jsonData)
	{
		string intArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(intArrayStr) )
			return null;
		
		string[] split = intArrayStr.Split(SplitChar);
		int[] retArray = new int[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0;
			}
			else if( !int.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0;
			}
		}
		
		return retArray;
	}
	
	/// <summary>
	/// Same as ToInt16Array with the long range, so values such as "5000000000" are kept instead of
	/// becoming 0.
	/// </summary>
	public static long[] ToInt64Array(JsonData jsonData)
	{
		string longArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(longArrayStr) )
			return null;
		
		string[] split = longArrayStr.Split(SplitChar);
		long[] retArray = new long[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0L;
			}
			else if( !long.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0L;
			}
		}
		
		return retArray;
	}
	
	/// <summary>
	/// Unsigned variant: a negative piece such as "-1" fails ushort.TryParse and becomes 0, and so
	/// does any value above 65535.
	/// </summary>
	public static ushort[] ToUInt16Array(JsonData jsonData)
	{
		string ushortArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(ushortArrayStr) )
			return null;
		
		string[] split = ushortArrayStr.Split(SplitChar);
		ushort[] retArray = new ushort[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0;
			}
			else if( !ushort.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0;
			}
		}
		
		return retArray;
	}
	
	/// <summary>
	/// Same as ToUInt16Array with the uint range; "4294967296" is one past the maximum and becomes
	/// 0.
	/// </summary>
	public static uint[] ToUInt32Array(JsonData jsonData)
	{
		string uintArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(uintArrayStr) )
			return null;
		
		string[] split = uintArrayStr.Split(SplitChar);
		uint[] retArray = new uint[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0;
			}
			else if( !uint.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0;
			}
		}
		
		return retArray;
	}
	
	/// <summary>
	/// Same as ToUInt16Array with the ulong range; negative pieces still become 0.
	/// </summary>
	public static ulong[] ToUInt64Array(JsonData jsonData)
	{
		string ulongArrayStr = ToString(jsonData);
		if( String.IsNullOrEmpty(ulongArrayStr) )
			return null;
		
		string[] split = ulongArrayStr.Split(SplitChar);
		ulong[] retArray = new ulong[split.Length];
		
		for( int Index = 0; split.Length > Index; ++Index )
		{
			if( split.Length <= Index )
			{
				retArray[Index] = 0L;
			}
			else if( !ulong.TryParse(split[Index], out retArray[Index]) )
			{
				retArray[Index] = 0L;
			}
		}
		
		return retArray;
	}

	/// <summary>
	/// Leaves refValue as it was when the node is null or lacks the key. When the key exists, its
	/// value goes through ToInt32, so a present but null or empty value resets refValue to 0. This
	/// matches the int To overload.
	/// </summary>
	public static void ToInt32(JsonData jsonData, string key, ref int refValue)
	{
		if( null == jsonData )
			return;

		// Checking the key before converting is what preserves the caller's existing value for
		// absent fields, so a value set before the call acts as a default.
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt32(jsonData[key]);
	}

	/// <summary>
	/// Same as the string To overload: an absent key keeps refValue, while a present key with a
	/// null value sets it to string.Empty.
	/// </summary>
	public static void ToString(JsonData jsonData, string key, ref string refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToString(jsonData[key]);
	}
	
	/// <summary>
	/// Same as the double To overload, including the culture-dependent parse.
	/// </summary>
	public static void ToDouble(JsonData jsonData, string key, ref double refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDouble(jsonData[key]);
	}

	/// <summary>
	/// The keyed To overloads below all share this shape and differ only in the converter they
	/// call, so the type of the ref variable picks the overload and with it the parsing rule.
	/// </summary>
	public static void To(JsonData jsonData, string key, ref bool refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToBoolean(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref byte refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToByte(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref char refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToChar(jsonData[key]);
	}

	/// <summary>
	/// A present but empty value sets refValue to the current time, through ToDateTime.
	/// </summary>
	public static void To(JsonData jsonData, string key, ref DateTime refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDateTime(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref decimal refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDecimal(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref double refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDouble(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref short refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt16(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref int refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt32(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref long refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt64(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref sbyte refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToSByte(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref float refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToSingle(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref string refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToString(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref ushort refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt16(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref uint refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt32(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref ulong refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt64(jsonData[key]);
	}

	/// <summary>
	/// A present key with an empty value sets refValue to null, replacing any array the caller
	/// held.
	/// </summary>
	public static void To(JsonData jsonData, string key, ref short[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt16Array(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref int[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt32Array(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref long[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt64Array(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref ushort[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt16Array(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref uint[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt32Array(jsonData[key]);
	}

	public static void To(JsonData jsonData, string key, ref ulong[] refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt64Array(jsonData[key]);
	}

	/// <summary>
	/// The Obscured overloads parse with the plain converter and then assign the plain result,
	/// which the Obscured type's implicit conversion wraps.
	/// </summary>
	public static void To(JsonData jsonData, string key, ref ObscuredBool refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToBoolean(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredByte refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToByte(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredChar refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToChar(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredDecimal refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDecimal(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredDouble refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToDouble(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredShort refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt16(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredInt refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt32(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredLong refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToInt64(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredSByte refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToSByte(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredFloat refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToSingle(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredString refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToString(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredUInt refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt32(jsonData[key]);
	}
	
	public static void To(JsonData jsonData, string key, ref ObscuredUShort refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt16(jsonData[key]);
	}
	
	/// <summary>
	/// A present key with non-numeric text throws FormatException from Convert.ToUInt64 before the
	/// assignment, so refValue keeps its old value.
	/// </summary>
	public static void To(JsonData jsonData, string key, ref ObscuredULong refValue)
	{
		if( null == jsonData )
			return;
		
		if( jsonData.Keys.Contains(key) )
			refValue = ToUInt64(jsonData[key]);
	}
	#endregion
}
