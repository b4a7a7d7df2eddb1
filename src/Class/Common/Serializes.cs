/*
 * Lets Unity serialize a keyed table as a list of KeyAndValue entries and builds a Dictionary from
 * that list on demand.
 */
using System.Collections.Generic;
using UnityEngine;



namespace Serialize
{
	[System.Serializable]
	public class TableBase< TKey, TValue, Type > where Type : KeyAndValue< TKey, TValue >
	{
		[SerializeField]
		private List<Type> list;
		private Dictionary< TKey, TValue > table;
		
		public Dictionary< TKey, TValue > GetTable()
		{
			// The first call converts the list and caches it, so later edits to the list are not
			// seen; a duplicate key makes Dictionary.Add throw.
			if(null == table)
			{
				table = ConvertListToDictionary(list);
			}
			
			return table;
		}
		
		public List<Type> GetList()
		{
			return list;
		}

		private static Dictionary<TKey,TValue> ConvertListToDictionary(List<Type> list)
		{
			Dictionary< TKey, TValue > dic = new Dictionary< TKey, TValue >();
			
			foreach( Type item in list )
			{
				KeyAndValue<TKey,TValue> pair = item;
				dic.Add(pair.Key, pair.Value);
			}
			
			return dic;
		}
	}

	[System.Serializable]
	public class KeyAndValue< TKey, TValue >
	{
		public TKey		Key;
		public TValue	Value;
		
		
		public KeyAndValue( TKey key, TValue value )
		{
			this.Key = key;
			this.Value = value;
		}
		public KeyAndValue(KeyValuePair<TKey,TValue> pair)
		{
			this.Key = pair.Key;
			this.Value = pair.Value;
		}
	}
}
