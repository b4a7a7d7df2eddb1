using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 건물이 부서질 때 나오는 마나 구슬 : 게이지 (finish point) 까지 날아가서 닿으면 마나를 더한다.
/// </summary>
public class ManaPoint : MonoBehaviour
{
	private Transform m_finish;
	private float m_delay;
	private float m_duration;
	private int m_value;
	private Action<int> m_onArrive;
	private float m_elapsed;
	private Vector3 m_start;

	public void Spawn(Transform finishPoint, float delay, float duration, int value, Action<int> onArrive)
	{
		m_finish = finishPoint;
		m_delay = delay;
		m_duration = duration;
		m_value = value;
		m_onArrive = onArrive;
		m_elapsed = 0f;
		m_start = transform.position;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		if (m_onArrive == null)
		{
			return;
		}
		m_elapsed += Time.deltaTime;
		if (m_elapsed < m_delay)
		{
			return;
		}
		float t = m_duration > 0f ? Mathf.Clamp01((m_elapsed - m_delay) / m_duration) : 1f;
		if (m_finish != null)
		{
			transform.position = Vector3.Lerp(m_start, m_finish.position, t);
		}
		if (t >= 1f)
		{
			Action<int> arrive = m_onArrive;
			m_onArrive = null;
			arrive(m_value);
			gameObject.SetActive(false);
		}
	}
}

/// <summary>
/// 유닛 주위의 원 (소환 범위 / 제물 / 부활 구역) : 반지름과 종류를 가진다. Nothing is drawn.
/// </summary>
public class AvatarSpawnCircle : MonoBehaviour
{
	public enum Circle_Material
	{
		AvatarSpawn,
		Sacrifice,
		Revive,
	}

	public float radius;
	public Circle_Material material;

	public void SetParent(Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
	}

	public void Create_CircleMesh(float angle, float width, float radius, bool follow, Circle_Material material)
	{
		this.radius = radius;
		this.material = material;
	}
}

/// <summary>
/// 유닛 모델의 타격 표시 : 드래그 스킬 범위 안에 들면 외곽선 색을 바꾼다.
/// </summary>
public class Unit_Hit : MonoBehaviour
{
	public Color outlineColor = Color.white;

	public void Set_DragSkillColor(Color color)
	{
		outlineColor = color;
	}

	public void Clear()
	{
		outlineColor = Color.white;
	}
}

/// <summary>
/// 카메라 흔들기 : 정해진 시간 동안 카메라를 흔들고 제자리로 돌린다.
/// </summary>
public class CameraShake : MonoBehaviour
{
	private static CameraShake s_instance;

	public static CameraShake instance
	{
		get
		{
			if (s_instance == null)
			{
				Camera cam = Camera.main;
				GameObject go = cam != null ? cam.gameObject : new GameObject("CameraShake");
				s_instance = go.GetComponent<CameraShake>() ?? go.AddComponent<CameraShake>();
			}
			return s_instance;
		}
	}

	private float m_remain;
	private float m_amount;
	private Vector3 m_origin;

	public void PlayShake(float time, float amount, float speed)
	{
		if (m_remain <= 0f)
		{
			m_origin = transform.localPosition;
		}
		m_remain = time;
		m_amount = amount;
	}

	private void Update()
	{
		if (m_remain <= 0f)
		{
			return;
		}
		m_remain -= Time.deltaTime;
		transform.localPosition = m_remain > 0f ? m_origin + UnityEngine.Random.insideUnitSphere * m_amount : m_origin;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}

/// <summary>
/// 번개 : 시작점에서 끝점까지 조금씩 흔들리는 마디들. The line renderers are only placeholders here.
/// </summary>
public class LightningBolt
{
	public float randomValue;
	private float m_segmentLength;
	private List<GameObject> m_lines = new List<GameObject>();
	private GameObject m_light;
	public List<Vector3> points = new List<Vector3>();

	public bool IsActive { get; private set; }

	public LightningBolt(float segmentLength, int index)
	{
		m_segmentLength = segmentLength;
	}

	public void Init(int lightnings, GameObject lineRendererPrefab, GameObject lightRendererPrefab, Transform parent)
	{
		for (int i = 0; i < lightnings; i++)
		{
			GameObject line = lineRendererPrefab != null ? UnityEngine.Object.Instantiate(lineRendererPrefab, parent) as GameObject : new GameObject("Lightning");
			line.SetActive(false);
			m_lines.Add(line);
		}
		if (lightRendererPrefab != null)
		{
			m_light = UnityEngine.Object.Instantiate(lightRendererPrefab, parent) as GameObject;
			m_light.SetActive(false);
		}
	}

	public void DrawLightning(Vector3 from, Vector3 to, int count, float elapsed)
	{
		points.Clear();
		float length = Vector3.Distance(from, to);
		int segments = Mathf.Max(1, Mathf.CeilToInt(length / Mathf.Max(0.01f, m_segmentLength)));
		for (int i = 0; i <= segments; i++)
		{
			Vector3 p = Vector3.Lerp(from, to, (float)i / segments);
			if (i > 0 && i < segments)
			{
				p += UnityEngine.Random.insideUnitSphere * randomValue;
			}
			points.Add(p);
		}
		for (int i = 0; i < m_lines.Count; i++)
		{
			m_lines[i].SetActive(i < count);
		}
	}

	public void SetActive(bool flag)
	{
		IsActive = flag;
		for (int i = 0; i < m_lines.Count; i++)
		{
			m_lines[i].SetActive(false);
		}
		if (m_light != null)
		{
			m_light.SetActive(flag);
		}
	}

	public void Release()
	{
		for (int i = 0; i < m_lines.Count; i++)
		{
			UnityEngine.Object.Destroy(m_lines[i]);
		}
		m_lines.Clear();
		if (m_light != null)
		{
			UnityEngine.Object.Destroy(m_light);
		}
		m_light = null;
		IsActive = false;
	}
}

/// <summary>
/// 잠시 후 스스로 꺼지는 이펙트.
/// </summary>
public class EffectDisableTime : MonoBehaviour
{
	public float disableTime = 1f;
	private float m_elapsed;

	private void OnEnable()
	{
		m_elapsed = 0f;
	}

	private void Update()
	{
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= disableTime)
		{
			gameObject.SetActive(false);
		}
	}
}

/// <summary>
/// 방어 건물의 사거리 구 (트리거) : 유닛이 반지름 안에 들어오면 onEnter, 나가면 onExit.
/// The stand-in has no trigger physics, so the sphere checks the unit colliders itself each frame.
/// </summary>
public class DefenceCollider : MonoBehaviour
{
	public float radius;
	public Action<Collider> onEnter;
	public Action<Collider> onExit;

	private HashSet<Collider> m_inside = new HashSet<Collider>();

	private void OnDisable()
	{
		m_inside.Clear();
	}

	private void Update()
	{
		Vector3 center = transform.position;
		foreach (Collider other in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			if (!other.CompareTag("Minion") && !other.CompareTag("Avatar"))
			{
				continue;
			}
			Vector3 d = other.transform.position - center;
			d.y = 0f;
			bool inside = other.enabled && other.gameObject.activeInHierarchy && d.magnitude <= radius;
			if (inside && m_inside.Add(other))
			{
				if (onEnter != null)
				{
					onEnter(other);
				}
			}
			else if (!inside && m_inside.Remove(other))
			{
				if (onExit != null)
				{
					onExit(other);
				}
			}
		}
	}
}

/// <summary>
/// 이펙트 크기 조절 : 파티클의 크기를 배율만큼 키운다 (here: the object's scale).
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public void SetScale(float scale)
	{
		transform.localScale = transform.localScale * scale;
	}
}

/// <summary>
/// 3D UI 아바타의 애니메이션 : 클립으로 넘어가고 그 길이를 알려준다.
/// </summary>
public class AvatarAnimationHandler : MonoBehaviour
{
	public float clipLength = 1f;

	public void CrossFade(Global.UNIT_ANIMATION_CLIP clip, float fadeLength, bool force)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.CrossFade(clip.ToString(), fadeLength);
		}
	}

	public float GetPlayTime(Global.UNIT_ANIMATION_CLIP clip)
	{
		return clipLength;
	}
}

/// <summary>
/// 첫 화살 표시 : 쏜 곳에서 맞을 곳을 향한다.
/// </summary>
public class ArrowPoint : MonoBehaviour
{
	public void PlayArrow(Vector3 from, Transform to)
	{
		transform.localPosition = from;
		if (to != null)
		{
			transform.LookAt(to);
		}
	}
}

/// <summary>
/// 그리기 순서 : 렌더러의 정렬 레이어와 순서 (only kept, nothing is drawn).
/// </summary>
public class RenderSort : MonoBehaviour
{
	public string sortingLayerName;
	public int sortingOrder;

	public static void Set(GameObject go, string layerName, int order)
	{
		RenderSort sort = go.GetComponent<RenderSort>() ?? go.AddComponent<RenderSort>();
		sort.sortingLayerName = layerName;
		sort.sortingOrder = order;
	}
}
