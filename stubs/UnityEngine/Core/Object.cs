// Stand-in for Unity's Object: identity, destroyed-means-null comparisons, Instantiate (clones a hierarchy and remaps references inside it) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		readonly int m_id = ++s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID()
		{
			return m_id;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && m_destroyed);
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, true, position, rotation);
		}

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcGo == null && srcComp == null)
			{
				// MemberwiseClone copies every field and leaves lists and arrays shared with the
				// original, unlike Unity, which fills the new instance from the serialized fields
				// only.
				Object copy = (Object)original.MemberwiseClone();
				typeof(Object).GetField("m_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++s_nextId);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (srcGo == null)
			{
				srcGo = srcComp.gameObject;
			}
			var map = new Dictionary<Object, Object>();
			var order = new List<GameObject>();
			GameObject root = CloneShells(srcGo, map, order);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			Transform t = root.transform;
			if (parent != null)
			{
				t.SetParentRaw(parent);
				// With worldStays, only the world position and rotation are kept, not the scale,
				// unlike Unity, which also keeps the world scale as far as it can.
				if (worldStays && position == null)
				{
					t.position = srcGo.transform.position;
					t.rotation = srcGo.transform.rotation;
				}
			}
			if (position != null)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			foreach (GameObject go in order)
			{
				go.Register();
			}
			foreach (GameObject go in order)
			{
				if (go.activeInHierarchy)
				{
					go.NotifyActivated();
				}
			}
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject CloneShells(GameObject src, Dictionary<Object, Object> map, List<GameObject> order)
		{
			GameObject go = new GameObject(src.name, false);
			go.CopyStateFrom(src);
			map[src] = go;
			map[src.transform] = go.transform;
			order.Add(go);
			go.transform.CopyLocalFrom(src.transform);
			foreach (Component c in src.RawComponents)
			{
				if (c is Transform)
				{
					continue;
				}
				Component nc = GameObject.NewComponent(c.GetType());
				go.AttachRaw(nc);
				if (c is Behaviour b)
				{
					((Behaviour)nc).SetEnabledRaw(b.enabled);
				}
				map[c] = nc;
			}
			for (int i = 0; i < src.transform.childCount; i++)
			{
				GameObject child = CloneShells(src.transform.GetChild(i).gameObject, map, order);
				child.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		// ---- field copying (clone and serialization rules) ----

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] InstanceFields(Type type)
		{
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result))
			{
				return result;
			}
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			result = list.ToArray();
			s_fields[type] = result;
			return result;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// As Unity does: serialized fields are copied (references into the cloned hierarchy remapped), the rest keep the
		// new instance's own values. Engine stand-in components (this assembly) copy all their state, like native ones.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in InstanceFields(src.GetType()))
			{
				if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
				{
					continue;
				}
				object value = f.GetValue(src);
				if (IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly)
				{
					object copy;
					if (TryCopyValue(value, map, 0, out copy))
					{
						f.SetValue(dst, copy);
					}
				}
			}
		}

		static object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object mapped;
			return !ReferenceEquals(o, null) && map.TryGetValue(o, out mapped) ? mapped : o;
		}

		static bool TryCopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			// A null value stays null, so a null field of a serializable class stays null in the
			// clone, unlike Unity, which gives the clone a new instance there.
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Object o)
			{
				copy = Remap(o, map);
				return true;
			}
			Type type = value.GetType();
			if (depth > 8 || value is Delegate)
			{
				return false;
			}
			if (value is Array array)
			{
				Array a = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					TryCopyValue(array.GetValue(i), map, depth + 1, out item);
					a.SetValue(item, i);
				}
				copy = a;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					object item;
					TryCopyValue(element, map, depth + 1, out item);
					list.Add(item);
				}
				copy = list;
				return true;
			}
			// A serializable class comes back as Unity deserializes it: a new instance (its parameterless constructor run, if it
			// has one) with the serialized fields copied; the rest (cached delegates, lookups) keep the new instance's values.
			if (type.IsSerializable && !(value is IEnumerable))
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object c;
						if (IsSerialized(f) && TryCopyValue(f.GetValue(value), map, depth + 1, out c))
						{
							f.SetValue(copy, c);
						}
					}
				}
				return true;
			}
			return false;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				go.DestroyHierarchy();
			}
			else if (obj is Component c)
			{
				// Destroying a Transform here destroys its whole GameObject, unlike Unity, which
				// refuses to destroy a Transform and logs an error.
				if (c is Transform)
				{
					c.gameObject.DestroyHierarchy();
				}
				else
				{
					c.gameObject.RemoveComponent(c);
				}
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component c)
			{
				go = c.gameObject;
			}
			if (go != null)
			{
				// An object anywhere in a hierarchy marks its root, unlike Unity, which applies
				// DontDestroyOnLoad only to root objects and warns for the rest.
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in GameObject.FindAllLive(type, true))
			{
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.FindAllLive(typeof(T), false).ConvertAll(o => (T)o).ToArray();
		}
	}

	// Stand-in for Unity's ScriptableObject: a plain data object made by CreateInstance.
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
	}
}
