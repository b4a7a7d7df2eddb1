// The game's value helpers: vector and colour makers, and the cache of yield instructions.
using System.Collections.Generic;
using UnityEngine;

public static class VVector2
{
	public static Vector2 GetVec2(float x, float y)
	{
		return new Vector2(x, y);
	}
}

public static class VVector3
{
	public static Vector3 GetVec3(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}
}

public static class VVector4
{
	public static Vector4 GetVec4(float x, float y, float z, float w)
	{
		return new Vector4(x, y, z, w);
	}
}

/// <summary>Colours of the game's UI, and colours made from 0-255 values, hex strings or the colour table.</summary>
public static class CColor
{
	public static readonly Color gold = GetColor(255f, 204f, 0f);
	public static readonly Color red = GetColor(255f, 0f, 0f);
	public static readonly Color yellow = GetColor(255f, 255f, 0f);
	public static readonly Color orange = GetColor(255f, 102f, 0f);
	public static readonly Color whilte = GetColor(255f, 255f, 255f);
	public static readonly Color sky_blue = GetColor(99f, 214f, 238f);
	public static readonly Color green = GetColor(0f, 255f, 0f);

	/// <summary>A colour from 0-255 channel values.</summary>
	public static Color GetColor(float r, float g, float b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	/// <summary>A colour from 0-1 channel values.</summary>
	public static Color GetColor(float r, float g, float b, float a)
	{
		return new Color(r, g, b, a);
	}

	/// <summary>A colour from "RRGGBB" or "RRGGBBAA"; white when the text is not such a value.</summary>
	public static Color GetColor(string hex)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return Color.white;
		}

		if (hex[0] == '#')
		{
			hex = hex.Substring(1);
		}

		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out value))
		{
			return Color.white;
		}

		if (hex.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}

		return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}

	/// <summary>The colour of a colour group's code in the colour table (clan marks).</summary>
	public static Color GetColor(int colorGroupIdx, int colorCode)
	{
		TableColor table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableColor>();
		return GetColor(table == null ? string.Empty : table.GetColorValue(colorGroupIdx, colorCode));
	}
}

/// <summary>Yield instructions made once and reused by every coroutine (they hold no state of their own).</summary>
public static class YieldInsturctionCache
{
	public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();

	private static readonly Dictionary<float, WaitForSeconds> s_waitForSeconds = new Dictionary<float, WaitForSeconds>();

	public static WaitForSeconds WaitForSeconds(float seconds)
	{
		WaitForSeconds wait;
		if (!s_waitForSeconds.TryGetValue(seconds, out wait))
		{
			wait = new WaitForSeconds(seconds);
			s_waitForSeconds.Add(seconds, wait);
		}
		return wait;
	}
}
