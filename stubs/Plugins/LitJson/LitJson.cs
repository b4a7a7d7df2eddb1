// Small working version of LitJson written for this project: JsonData wraps parsed values; parsing and writing are handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
	internal enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}

	// A JSON value: object (keys keep their order), array, string, int, long, double or bool. JSON null is a null JsonData.
	public class JsonData : IDictionary
	{
		private JsonType m_type;
		private object m_value;
		private List<JsonData> m_list;
		private OrderedDictionary<string, JsonData> m_object;

		public JsonData()
		{
		}

		public JsonData(bool value)
		{
			m_type = JsonType.Boolean;
			m_value = value;
		}

		public JsonData(int value)
		{
			m_type = JsonType.Int;
			m_value = value;
		}

		public JsonData(long value)
		{
			m_type = JsonType.Long;
			m_value = value;
		}

		public JsonData(double value)
		{
			m_type = JsonType.Double;
			m_value = value;
		}

		public JsonData(string value)
		{
			m_type = JsonType.String;
			m_value = value;
		}

		public bool IsArray { get { return m_type == JsonType.Array; } }
		public bool IsObject { get { return m_type == JsonType.Object; } }
		public bool IsString { get { return m_type == JsonType.String; } }

		/// <summary>
		/// An uninitialised JsonData turns into an empty object here and counts 0, whereas LitJson
		/// throws InvalidOperationException for an instance that is neither array nor object.
		/// </summary>
		public int Count
		{
			get
			{
				if (m_type == JsonType.Array)
				{
					return m_list.Count;
				}
				return EnsureObject().Count;
			}
		}

		public ICollection<string> Keys { get { return EnsureObject().Keys; } }

		public JsonData this[string key]
		{
			get
			{
				JsonData value;
				if (!EnsureObject().TryGetValue(key, out value))
				{
					throw new KeyNotFoundException("The given key '" + key + "' was not present in the JsonData object.");
				}
				return value;
			}
			set
			{
				EnsureObject()[key] = value;
			}
		}

		public JsonData this[int index]
		{
			get
			{
				if (m_type == JsonType.Object)
				{
					return m_object.GetAt(index).Value;
				}
				return EnsureArray()[index];
			}
			set
			{
				if (m_type == JsonType.Object)
				{
					m_object.SetAt(index, value);
					return;
				}
				EnsureArray()[index] = value;
			}
		}

		private void SetJsonType(JsonType type)
		{
			if (m_type == type)
			{
				return;
			}
			m_type = type;
			m_list = type == JsonType.Array ? new List<JsonData>() : null;
			m_object = type == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
			switch (type)
			{
				case JsonType.String: m_value = default(string); break;
				case JsonType.Int: m_value = 0; break;
				case JsonType.Long: m_value = 0L; break;
				case JsonType.Double: m_value = 0.0; break;
				case JsonType.Boolean: m_value = false; break;
				default: m_value = null; break;
			}
		}

		public string ToJson()
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				WriteTo(writer, this);
			}
			return text.ToString();
		}

		public override string ToString()
		{
			switch (m_type)
			{
				case JsonType.Object: return "JsonData object";
				case JsonType.Array: return "JsonData array";
				case JsonType.String: return (string)m_value;
				case JsonType.Double: return ((double)m_value).ToString(CultureInfo.InvariantCulture);
				case JsonType.None: return "Uninitialized JsonData";
				default: return Convert.ToString(m_value, CultureInfo.InvariantCulture);
			}
		}

		#region conversions
		public static implicit operator JsonData(bool value) { return new JsonData(value); }
		public static implicit operator JsonData(int value) { return new JsonData(value); }
		public static implicit operator JsonData(long value) { return new JsonData(value); }
		public static implicit operator JsonData(double value) { return new JsonData(value); }
		public static implicit operator JsonData(string value) { return new JsonData(value); }

		public static explicit operator bool(JsonData data)
		{
			if (data == null || data.m_type != JsonType.Boolean)
			{
				throw new InvalidCastException("JsonData does not hold a bool");
			}
			return (bool)data.m_value;
		}

		public static explicit operator int(JsonData data) { return Convert.ToInt32(data.Number(), CultureInfo.InvariantCulture); }
		public static explicit operator long(JsonData data) { return Convert.ToInt64(data.Number(), CultureInfo.InvariantCulture); }
		public static explicit operator double(JsonData data) { return Convert.ToDouble(data.Number(), CultureInfo.InvariantCulture); }

		/// <summary>
		/// A null JsonData casts to a null string here, whereas LitJson's cast reads the instance's
		/// type and fails on null.
		/// </summary>
		public static explicit operator string(JsonData data)
		{
			if (data == null)
			{
				return null;
			}
			if (data.m_type != JsonType.String)
			{
				throw new InvalidCastException("JsonData does not hold a string");
			}
			return (string)data.m_value;
		}

		// The numeric casts convert between int, long and double; anything else is a cast error, as in LitJson.
		private object Number()
		{
			if (m_type != JsonType.Int && m_type != JsonType.Long && m_type != JsonType.Double)
			{
				throw new InvalidCastException("JsonData does not hold a number but " + m_type);
			}
			return m_value;
		}
		#endregion

		#region parsing and writing
		internal static JsonData Parse(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				return FromToken(JToken.ReadFrom(reader));
			}
		}

		private static JsonData FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					JsonData obj = new JsonData();
					obj.SetJsonType(JsonType.Object);
					foreach (JProperty property in ((JObject)token).Properties())
					{
						obj.m_object[property.Name] = FromToken(property.Value);
					}
					return obj;
				case JTokenType.Array:
					JsonData array = new JsonData();
					array.SetJsonType(JsonType.Array);
					foreach (JToken item in (JArray)token)
					{
						array.m_list.Add(FromToken(item));
					}
					return array;
				case JTokenType.Integer:
					object number = ((JValue)token).Value;
					if (number is long)
					{
						long l = (long)number;
						if (l >= int.MinValue && l <= int.MaxValue)
						{
							return new JsonData((int)l);
						}
						return new JsonData(l);
					}
					return new JsonData(Convert.ToDouble(number, CultureInfo.InvariantCulture));
				case JTokenType.Float:
					return new JsonData(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
				case JTokenType.Boolean:
					return new JsonData((bool)((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return new JsonData(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
			}
		}

		internal static void WriteTo(Newtonsoft.Json.JsonWriter writer, JsonData data)
		{
			if (data == null)
			{
				writer.WriteNull();
				return;
			}
			switch (data.m_type)
			{
				case JsonType.Object:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, JsonData> pair in data.m_object)
					{
						writer.WritePropertyName(pair.Key);
						WriteTo(writer, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case JsonType.Array:
					writer.WriteStartArray();
					foreach (JsonData item in data.m_list)
					{
						WriteTo(writer, item);
					}
					writer.WriteEndArray();
					break;
				case JsonType.None:
					writer.WriteNull();
					break;
				default:
					writer.WriteValue(data.m_value);
					break;
			}
		}

		private static JsonData ToJsonData(object value)
		{
			if (value == null || value is JsonData)
			{
				return (JsonData)value;
			}
			if (value is bool) return new JsonData((bool)value);
			if (value is int) return new JsonData((int)value);
			if (value is long) return new JsonData((long)value);
			if (value is double || value is float) return new JsonData(Convert.ToDouble(value));
			if (value is string) return new JsonData((string)value);
			return Parse(JsonMapper.ToJson(value));
		}
		#endregion

		private OrderedDictionary<string, JsonData> EnsureObject()
		{
			if (m_type == JsonType.None)
			{
				SetJsonType(JsonType.Object);
			}
			if (m_type != JsonType.Object)
			{
				throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			}
			return m_object;
		}

		private List<JsonData> EnsureArray()
		{
			if (m_type == JsonType.None)
			{
				SetJsonType(JsonType.Array);
			}
			if (m_type != JsonType.Array)
			{
				throw new InvalidOperationException("Instance of JsonData is not a list");
			}
			return m_list;
		}

		#region IDictionary (the game reads objects through it)
		object IDictionary.this[object key]
		{
			get { return this[(string)key]; }
			set { this[(string)key] = ToJsonData(value); }
		}

		ICollection IDictionary.Keys { get { return new List<string>(EnsureObject().Keys); } }
		ICollection IDictionary.Values { get { return new List<JsonData>(EnsureObject().Values); } }
		bool IDictionary.IsFixedSize { get { return false; } }
		bool IDictionary.IsReadOnly { get { return false; } }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }

		bool IDictionary.Contains(object key)
		{
			return key is string && EnsureObject().ContainsKey((string)key);
		}

		void IDictionary.Add(object key, object value)
		{
			EnsureObject().Add((string)key, ToJsonData(value));
		}

		void IDictionary.Clear()
		{
			EnsureObject().Clear();
		}

		void IDictionary.Remove(object key)
		{
			EnsureObject().Remove((string)key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return ((IDictionary)EnsureObject()).GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (m_type == JsonType.Array)
			{
				((ICollection)m_list).CopyTo(array, index);
			}
			else
			{
				((ICollection)EnsureObject()).CopyTo(array, index);
			}
		}

		// Arrays enumerate their items, objects their key/value pairs.
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (m_type == JsonType.Array)
			{
				return m_list.GetEnumerator();
			}
			return EnsureObject().GetEnumerator();
		}
		#endregion
	}

	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			return JsonData.Parse(json);
		}

		public static T ToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string ToJson(object obj)
		{
			JsonData data = obj as JsonData;
			if (data != null)
			{
				return data.ToJson();
			}
			return JsonConvert.SerializeObject(obj);
		}
	}

	// Writes JSON step by step into a StringBuilder.
	public class JsonWriter
	{
		private StringBuilder m_builder;
		private JsonTextWriter m_writer;

		public JsonWriter() : this(new StringBuilder())
		{
		}

		public JsonWriter(StringBuilder builder)
		{
			m_builder = builder;
			Open();
		}

		private void Open()
		{
			m_writer = new JsonTextWriter(new StringWriter(m_builder, CultureInfo.InvariantCulture));
		}

		public void Reset()
		{
			m_builder.Clear();
			Open();
		}

		public void WriteObjectStart() { m_writer.WriteStartObject(); }
		public void WriteObjectEnd() { m_writer.WriteEndObject(); }
		public void WriteArrayStart() { m_writer.WriteStartArray(); }
		public void WriteArrayEnd() { m_writer.WriteEndArray(); }
		public void WritePropertyName(string name) { m_writer.WritePropertyName(name); }
		public void Write(bool value) { m_writer.WriteValue(value); }
		public void Write(int value) { m_writer.WriteValue(value); }
		public void Write(double value) { m_writer.WriteValue(value); }
		public void Write(string value) { m_writer.WriteValue(value); }

		public override string ToString()
		{
			m_writer.Flush();
			return m_builder.ToString();
		}
	}
}
