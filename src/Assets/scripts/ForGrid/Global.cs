/*
 * Lets enum members carry a string through the StringValue attribute, which GetStringValue reads
 * back by reflection.
 */
using System;
using System.Reflection;

namespace Global
{
	#region StringValue 
	public class StringValue : System.Attribute
	{
		private readonly string _value;
		
		public StringValue(string value)
		{
			this._value = value;
		}
		
		public string Value { get { return this._value; } }
	}
	
	public static class StringEnum
	{
		public static string GetStringValue(Enum value)
		{
			string output = null;
			Type type = value.GetType();
			
			// value.ToString() must be a declared member name for GetField to find it. The first
			// StringValue attribute is used, and a member without one yields null.
			FieldInfo fi = type.GetField(value.ToString());
			StringValue[] attrs = fi.GetCustomAttributes(typeof(StringValue), false) as StringValue[];
			if(attrs.Length > 0)
				output = attrs[0].Value;
			
			return output;
		}
	}
	#endregion
}
