// Stand-in for Unity's JsonUtility over Newtonsoft.Json: reads and writes what Unity serializes (public fields and [SerializeField] ones).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		class UnityFields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				List<MemberInfo> fields = new List<MemberInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					// Public readonly fields pass here and are made writable, unlike Unity, which
					// skips readonly fields.
					fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
				}
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFields(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Converters = { new Resources.PrefabReference() },
		};

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
		}

		public static T FromJson<T>(string json)
		{
			// Unlike Unity, which throws for types derived from Object, this stub accepts any T.
			return JsonConvert.DeserializeObject<T>(json, s_settings);
		}

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, s_settings);
		}
	}
}
