using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// 씬 하나에 하나만 있는 MonoBehaviour.
	/// Instance 는 씬에 있는 것을 찾고, 없으면 타입 이름으로 새 오브젝트를 만든다.
	/// 씬이 바뀌어 오브젝트가 사라지면 다음 Instance 에서 다시 찾거나 만든다.
	/// </summary>
	public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_instance = null;

		public static T Instance
		{
			get
			{
				// Unity's == treats a destroyed object as null, so after a scene change the
				// instance is found or created again.
				if (m_instance == null)
				{
					m_instance = FindOrCreate();
				}
				return m_instance;
			}
		}

		/// <summary>
		/// 이미 만들어져 있는지 (새로 만들지 않는다)
		/// </summary>
		public static bool Instantiated
		{
			get
			{
				return m_instance != null;
			}
		}

		internal static T FindOrCreate()
		{
			// FindObjectOfType skips inactive objects, so an inactive instance in the scene leads
			// to a new one being created.
			T instance = FindObjectOfType<T>();
			if (instance == null)
			{
				GameObject obj = new GameObject(typeof(T).Name);
				instance = obj.AddComponent<T>();
			}
			return instance;
		}
	}

	/// <summary>
	/// 게임 전체에서 쓰는 매니저.
	/// 씬에 있는 것을 찾거나 새로 만든다.
	/// </summary>
	public class GlobalBase<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_instance = null;

		public static T Instance
		{
			get
			{
				if (m_instance == null)
				{
					// This cache is separate from SingletonBase<T>'s, though both resolve to the
					// same scene object when one exists.
					m_instance = SingletonBase<T>.FindOrCreate();
				}
				return m_instance;
			}
		}
	}

	/// <summary>
	/// 게임 전체에서 쓰는 매니저. 씬이 바뀌어도 사라지지 않는다 (DontDestroyOnLoad).
	/// </summary>
	public class GlobalBaseDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_instance = null;

		public static T Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = SingletonBase<T>.FindOrCreate();
					// This also applies to a found scene object; DontDestroyOnLoad keeps an object
					// only when it is at the root.
					DontDestroyOnLoad(m_instance.gameObject);
				}
				return m_instance;
			}
		}
	}
}
