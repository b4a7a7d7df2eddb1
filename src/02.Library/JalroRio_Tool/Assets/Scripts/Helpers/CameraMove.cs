using System.Collections;
using UnityEngine;
using JalroRio;

/// <summary>
/// 메인 카메라(직교)의 자리와 줌.
/// Reset : 마을/전투 시작 자리로 옮기고 줌을 가장 멀리 둔다.
/// StartDirection / EndDirection : 연출 중 표시 (type 은 비트, 255 는 모두). Direction : 정한 자리로 천천히 옮긴다.
/// OnShake : 잠깐 흔든다.
/// </summary>
public class CameraMove : SingletonBase<CameraMove>
{
	/// <summary>줌(orthographicSize) 최소, 최대</summary>
	public Vector2 zoomMinMax = new Vector2(4f, 30f);

	/// <summary>마을(PVP 포함)의 카메라 자리</summary>
	public Vector3 initPosition = new Vector3(0f, 0f, -61.2f);

	/// <summary>스테이지(PVE)의 카메라 자리</summary>
	public Vector3 initPositionPve = new Vector3(0f, 0f, -46f);

	private const float kShakeTime = 0.3f;

	private Camera m_camera = null;
	private int m_direction = 0;
	private Vector3 m_position = Vector3.zero;
	private IEnumerator m_etorMove = null;
	private IEnumerator m_etorShake = null;

	private Camera TargetCamera
	{
		get
		{
			if (m_camera == null)
			{
				m_camera = GetComponent<Camera>();
				if (m_camera == null)
				{
					m_camera = Camera.main;
				}
			}
			return m_camera;
		}
	}

	private Transform TargetTransform
	{
		get { return TargetCamera != null ? TargetCamera.transform : transform; }
	}

	/// <summary>
	/// 시작 자리로 : isTown 이면 마을 자리(mapLevel 은 마을 맵 레벨), 아니면 스테이지 자리. 줌은 가장 멀리.
	/// </summary>
	public void Reset(bool isTown, int mapLevel, bool isBattle = false)
	{
		Reset(isTown, isTown ? initPosition : initPositionPve, isBattle);
	}

	/// <summary>position 으로 옮기고 줌을 가장 멀리 둔다.</summary>
	public void Reset(bool isTown, Vector3 position, bool isBattle = false)
	{
		StopMove();
		m_position = position;
		TargetTransform.position = position;
		if (TargetCamera != null)
		{
			TargetCamera.orthographicSize = zoomMinMax.y;
		}
	}

	/// <summary>연출 시작 (type 비트를 켠다. 0 은 1 번 비트)</summary>
	public void StartDirection(int type, int value = 0)
	{
		m_direction |= (type == 0 ? 1 : type);
	}

	/// <summary>연출 끝 (type 비트를 끈다)</summary>
	public void EndDirection(int type)
	{
		m_direction &= ~type;
	}

	/// <summary>(x, y) 로 time 초 동안 옮긴다.</summary>
	public void Direction(float x, float y, float time)
	{
		StopMove();
		Vector3 target = new Vector3(x, y, TargetTransform.position.z);
		if (time <= 0f || gameObject.activeInHierarchy == false)
		{
			m_position = target;
			TargetTransform.position = target;
			return;
		}
		m_etorMove = MoveRoutine(target, time);
		StartCoroutine(m_etorMove);
	}

	/// <summary>amount 만큼 잠깐 흔들고 제자리로</summary>
	public void OnShake(Vector3 amount)
	{
		if (gameObject.activeInHierarchy == false)
		{
			return;
		}
		if (m_etorShake != null)
		{
			StopCoroutine(m_etorShake);
			TargetTransform.position = m_position;
		}
		m_position = TargetTransform.position;
		m_etorShake = ShakeRoutine(amount);
		StartCoroutine(m_etorShake);
	}

	private IEnumerator MoveRoutine(Vector3 target, float time)
	{
		Vector3 start = TargetTransform.position;
		float elapsed = 0f;
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			TargetTransform.position = Vector3.Lerp(start, target, Mathf.Clamp01(elapsed / time));
			yield return null;
		}
		m_position = target;
		TargetTransform.position = target;
		m_etorMove = null;
	}

	private IEnumerator ShakeRoutine(Vector3 amount)
	{
		float elapsed = 0f;
		while (elapsed < kShakeTime)
		{
			float power = 1f - elapsed / kShakeTime;
			Vector3 offset = new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z)) * power;
			TargetTransform.position = m_position + offset;
			elapsed += Time.deltaTime;
			yield return null;
		}
		TargetTransform.position = m_position;
		m_etorShake = null;
	}

	private void StopMove()
	{
		if (m_etorMove != null)
		{
			StopCoroutine(m_etorMove);
			m_etorMove = null;
		}
		if (m_etorShake != null)
		{
			StopCoroutine(m_etorShake);
			m_etorShake = null;
		}
	}
}
