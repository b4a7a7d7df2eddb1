/*
 * Equality comparer that treats two struct values as equal when their Int32 conversions match, and
 * uses that integer as the hash.
 */
using System;
using System.Collections.Generic;

public struct FastEnumIntEqualityComparer<T> : IEqualityComparer<T>
	where T : struct, IConvertible
{
	int ToInt<T0>(T0 en)
		where T0 : struct, IConvertible
	{
		// Assuming enum base is int (default).
		if(typeof(T0).IsEnum || typeof(T0) == typeof(int))
			return en.ToInt32(null);
		// Types that are neither enums nor int map to 0, so all their values compare equal and
		// hash alike.
		return 0;
	}
	
	public bool Equals(T firstEnum, T secondEnum)
	{
		return ToInt(firstEnum) == ToInt(secondEnum);
	}

	public int GetHashCode(T firstEnum)
	{
		return ToInt(firstEnum);
	}	
}
