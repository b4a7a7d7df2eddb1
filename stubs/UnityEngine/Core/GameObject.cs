// Stand-in for Unity's GameObject: components, active state, tags, Find, SendMessage by reflection, and the placeholder rules.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		// every GameObject of the scene (not prefab assets), in creation order
		internal static readonly List<GameObject> s_scene = new List<GameObject>();

		readonly List<Component> m_components = new List<Component>();
		readonly Transform m_transform;
		bool m_activeSelf = true;
		internal bool m_registered;
		internal bool m_dontDestroy;
		bool m_placeholder;
		int m_fillDepth;

		/// <summary>
		/// Any string is accepted here; Unity throws when a tag that is not defined in the project
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for any
		/// other value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			AttachRaw(m_transform);
			if (register)
			{
				Register();
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>True for an object made to stand in for missing scene/prefab content, and for everything under it.</summary>
		public bool IsPlaceholder
		{
			get
			{
				return m_placeholder || (m_transform.parent != null && m_transform.parent.gameObject.IsPlaceholder);
			}
			internal set { m_placeholder = value; }
		}

		internal List<Component> RawComponents
		{
			get { return m_components; }
		}

		internal bool Live
		{
			get { return m_registered && !m_destroyed && activeInHierarchy; }
		}

		internal void AttachRaw(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		internal void CopyStateFrom(GameObject src)
		{
			tag = src.tag;
			layer = src.layer;
			m_activeSelf = src.m_activeSelf;
			m_placeholder = src.IsPlaceholder;
			m_fillDepth = src.m_fillDepth;
		}

		internal void Register()
		{
			if (m_registered)
			{
				return;
			}
			m_registered = true;
			s_scene.Add(this);
			foreach (Component c in m_components)
			{
				if (c is MonoBehaviour mb)
				{
					EngineLoop.s_behaviours.Add(mb);
				}
			}
		}

		// ---- active state ----

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				return !m_destroyed && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			// A destroyed object silently ignores the call here, whereas in Unity any call on a
			// destroyed GameObject throws MissingReferenceException.
			if (value == m_activeSelf || m_destroyed)
			{
				return;
			}
			ChangeHierarchy(this, () => m_activeSelf = value);
		}

		// Runs a change that may alter activeInHierarchy below root, then sends OnEnable/OnDisable (and first Awake) as Unity does.
		internal static void ChangeHierarchy(GameObject root, Action change)
		{
			var all = new List<GameObject>();
			root.CollectHierarchy(all);
			var before = new bool[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				before[i] = all[i].Live;
			}
			change();
			for (int i = 0; i < all.Count; i++)
			{
				bool after = all[i].Live;
				if (after && !before[i])
				{
					all[i].NotifyActivated();
				}
				else if (!after && before[i])
				{
					all[i].NotifyDeactivated();
				}
			}
		}

		internal void CollectHierarchy(List<GameObject> all)
		{
			all.Add(this);
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.CollectHierarchy(all);
			}
		}

		internal void NotifyActivated()
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb && Live)
				{
					mb.BecameLive();
				}
			}
		}

		void NotifyDeactivated()
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					mb.BecameDead();
				}
			}
		}

		// ---- tags ----

		public bool CompareTag(string tag)
		{
			// Tags are compared as plain strings, so a tag that is not defined just gives false
			// here; Unity reports an error for an undefined tag.
			return this.tag == tag;
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && !t.IsAbstract && GetComponentRaw(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			var c = NewComponent(componentType);
			AttachRaw(c);
			InitSerializedFields(c);
			if (m_registered && c is MonoBehaviour mb)
			{
				EngineLoop.s_behaviours.Add(mb);
				if (Live)
				{
					mb.BecameLive();
				}
			}
			return c;
		}

		// What Unity's serializer puts in a null serialized field that holds no reference: an empty array or
		// list, or a [Serializable] class of the game with its own such fields made the same way (null for anything else:
		// .NET's own classes such as Dictionary are not serialized by Unity).
		static object SerializedValue(Type ft, int depth)
		{
			if (ft.IsArray)
			{
				return Array.CreateInstance(ft.GetElementType(), 0);
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(ft);
			}
			if (depth > 6 || !ft.IsClass || ft.IsAbstract || ft.Assembly == typeof(object).Assembly || typeof(Object).IsAssignableFrom(ft)
				|| !ft.IsDefined(typeof(SerializableAttribute), false) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			object o = Activator.CreateInstance(ft, true);
			foreach (FieldInfo f in InstanceFields(ft))
			{
				object value = IsSerialized(f) && f.GetValue(o) == null ? SerializedValue(f.FieldType, depth + 1) : null;
				if (value != null)
				{
					f.SetValue(o, value);
				}
			}
			return o;
		}

		// As Unity's serializer does: null serialized arrays and lists become empty; inside a placeholder,
		// null references to GameObjects/Components become placeholder children named after the field.
		void InitSerializedFields(Component c)
		{
			bool fill = IsPlaceholder && m_fillDepth < 6;
			foreach (FieldInfo f in InstanceFields(c.GetType()))
			{
				if (!IsSerialized(f) || f.GetValue(c) != null)
				{
					continue;
				}
				Type ft = f.FieldType;
				object plain = SerializedValue(ft, 0);
				if (plain != null)
				{
					f.SetValue(c, plain);
				}
				else if (fill && ft == typeof(GameObject))
				{
					f.SetValue(c, PlaceholderChild(f.Name, true).gameObject);
				}
				else if (fill && Addable(ft))
				{
					// a type already made further up this placeholder chain is reused, which ends self-referencing chains
					Component above = null;
					for (GameObject go = this; ft != typeof(Transform) && go.m_fillDepth > 0 && go.m_transform.parent != null && above == null; )
					{
						go = go.m_transform.parent.gameObject;
						above = go.GetComponentRaw(ft);
					}
					if (above == null)
					{
						Transform child = PlaceholderChild(f.Name, true);
						above = child.gameObject.GetComponentRaw(ft) ?? child.gameObject.AddComponent(ft);
					}
					f.SetValue(c, above);
				}
			}
		}

		internal Transform PlaceholderChild(string childName, bool forField)
		{
			Transform found = m_transform.FindDirect(childName);
			if (found != null)
			{
				return found;
			}
			var go = new GameObject(childName, false);
			go.m_placeholder = true;
			go.m_fillDepth = forField ? m_fillDepth + 1 : m_fillDepth;
			go.layer = layer;
			go.m_transform.SetParentRaw(m_transform);
			if (m_registered)
			{
				go.Register();
			}
			return go.m_transform;
		}

		static bool Addable(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		internal Component GetComponentRaw(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		// In a placeholder hierarchy a missing concrete component is added on request, unless the object
		// already holds a sibling of it (a component of the same game base class): one object carries one
		// controller of a kind, so a loop that asks each child for its own module finds none on the others.
		Component GetOrAddPlaceholder(Type type)
		{
			Component c = GetComponentRaw(type);
			if (c == null && !m_destroyed && IsPlaceholder && Addable(type) && !HoldsSibling(type))
			{
				c = AddComponent(type);
			}
			return c;
		}

		// The type's own parameterless constructor runs; Unity makes a script that has none all the same, and
		// the nearest base's one runs.
		internal static Component NewComponent(Type type)
		{
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; t != null; t = t.BaseType)
			{
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null)
				{
					ctor.Invoke(c, null);
					break;
				}
			}
			return (Component)c;
		}

		bool HoldsSibling(Type type)
		{
			Type family = type.BaseType;
			return family != null && family != typeof(MonoBehaviour) && family.Assembly != typeof(GameObject).Assembly
				&& !family.Assembly.GetName().Name.Equals("Plugins") && GetComponentRaw(family) != null;
		}

		public T GetComponent<T>()
		{
			// Unity returns null when the object has no such component; here a placeholder object
			// may first add one, so this call can change the object and run that component's Awake
			// and OnEnable.
			return (T)(object)GetOrAddPlaceholder(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return GetOrAddPlaceholder(type);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (!c.m_destroyed && (t.Name == type || t.FullName == type))
					{
						return c;
					}
				}
			}
			if (IsPlaceholder)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type t = a.GetType(type, false);
					if (t != null && typeof(Component).IsAssignableFrom(t))
					{
						// Unity looks only at the components already on the object; here a
						// placeholder object resolves the type name across every loaded assembly
						// and may add a component of that type.
						return GetOrAddPlaceholder(t);
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var result = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T t)
				{
					result.Add(t);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectInChildren(found, includeInactive, true);
			if (found.Count == 0 && IsPlaceholder)
			{
				// Unity returns null when nothing in the hierarchy matches; a placeholder object
				// instead falls back to GetComponent, which may add the component to it.
				return GetComponent<T>();
			}
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectInChildren(found, includeInactive, false);
			return found.ToArray();
		}

		bool CollectInChildren<T>(List<T> found, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T t)
				{
					found.Add(t);
					if (firstOnly)
					{
						return true;
					}
				}
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				if (child.gameObject.CollectInChildren(found, includeInactive, firstOnly))
				{
					return true;
				}
			}
			return false;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in t.gameObject.m_components)
				{
					if (!c.m_destroyed && c is T found)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		internal void RemoveComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.BecameDead();
				mb.SendDestroy();
			}
			c.m_destroyed = true;
			m_components.Remove(c);
		}

		internal void DestroyHierarchy()
		{
			if (m_destroyed)
			{
				return;
			}
			var all = new List<GameObject>();
			CollectHierarchy(all);
			foreach (GameObject go in all)
			{
				go.NotifyDeactivated();
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						mb.SendDestroy();
					}
					c.m_destroyed = true;
				}
			}
			m_transform.SetParentRaw(null);
			foreach (GameObject go in all)
			{
				go.m_destroyed = true;
				if (go.m_registered)
				{
					s_scene.Remove(go);
				}
			}
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var all = new List<GameObject>();
			CollectHierarchy(all);
			bool any = false;
			foreach (GameObject go in all)
			{
				any |= go.Deliver(methodName, parameter);
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Deliver(string methodName, object value)
		{
			if (m_destroyed || !activeInHierarchy)
			{
				return false;
			}
			bool any = false;
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed)
				{
					any |= mb.CallMessage(methodName, value);
				}
			}
			return any;
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			string first = name.TrimStart('/');
			string rest = null;
			int slash = first.IndexOf('/');
			if (slash >= 0)
			{
				rest = first.Substring(slash + 1);
				first = first.Substring(0, slash);
			}
			foreach (GameObject go in s_scene)
			{
				if (go.name != first || go.m_destroyed || (name.StartsWith("/") && go.m_transform.parent != null))
				{
					continue;
				}
				GameObject found = rest == null ? go : go.m_transform.Find(rest)?.gameObject;
				if (found != null && found.activeInHierarchy)
				{
					return found;
				}
			}
			return null;
		}

		internal static List<Object> FindAllLive(Type type, bool firstOnly)
		{
			var result = new List<Object>();
			foreach (GameObject go in s_scene)
			{
				if (!go.Live)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
					{
						result.Add(c);
					}
				}
				if (firstOnly && result.Count > 0)
				{
					break;
				}
			}
			return result;
		}
	}
}
