using UnityEngine;
using LitJson;
using UI_Lobby.LobbyPopup;

namespace JalroRio
{
	/// <summary>
	/// 공용 버튼 : 버튼 종류에 맞는 색과, 누를 때 나는 소리
	/// </summary>
	public class UICommonButton : MonoBehaviour
	{
		public enum EButtonType
		{
			Normal,
			Positive,
			Negative,
		}

		public enum ESoundType
		{
			Normal,
			Back,
			None,
		}

		private const string kSoundNormal = "ui_button";
		private const string kSoundBack = "ui_back";

		private static readonly Color kColorPositive = new Color(0.45f, 0.85f, 0.35f, 1f);
		private static readonly Color kColorNegative = new Color(0.9f, 0.35f, 0.3f, 1f);

		public EButtonType m_buttonType = EButtonType.Normal;
		public ESoundType m_soundType = ESoundType.Normal;

		private string m_soundName = string.Empty;

		/// <summary>
		/// Colour and sound are applied once here. Changing m_buttonType or m_soundType later needs
		/// another SetButton call.
		/// </summary>
		public void Awake()
		{
			SetButton();
		}

		/// <summary>
		/// 색과 소리를 지금 설정으로 맞춘다.
		/// </summary>
		public void SetButton()
		{
			SetButtonColor();

			switch (m_soundType)
			{
				case ESoundType.Normal:
					m_soundName = kSoundNormal;
					break;
				case ESoundType.Back:
					m_soundName = kSoundBack;
					break;
				default:
					m_soundName = string.Empty;
					break;
			}
		}

		/// <summary>
		/// 버튼 종류의 색을 입힌다 (Normal 은 지금 색 그대로).
		/// </summary>
		public void SetButtonColor()
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget == null)
			{
				return;
			}

			// Normal leaves the widget colour untouched, so switching from Positive back to Normal
			// does not restore the earlier colour.
			switch (m_buttonType)
			{
				case EButtonType.Positive:
					widget.color = kColorPositive;
					break;
				case EButtonType.Negative:
					widget.color = kColorNegative;
					break;
			}
		}

		/// <summary>
		/// NGUI sends OnClick as a message when the object is clicked. With sound type None nothing
		/// plays.
		/// </summary>
		private void OnClick()
		{
			if (string.IsNullOrEmpty(m_soundName) == false)
			{
				SoundManager.PlaySFX(m_soundName);
			}
		}
	}

	/// <summary>
	/// 대상 오브젝트(건물)를 UI 위젯 영역에 비춰 주는 카메라.
	/// 대상, 영역, 켜짐 상태를 가진다 (그리지는 않는다).
	/// </summary>
	public class UIObjectCamera : SingletonBase<UIObjectCamera>
	{
		private GameObject m_targetObj = null;
		private UIWidget m_targetUI = null;
		private Rect m_padding;
		private Camera m_camera = null;

		public GameObject targetObj
		{
			get { return m_targetObj; }
		}

		private Camera ObjectCamera
		{
			get
			{
				// Created on first use and left disabled, so it renders only once Open runs with a
				// target set.
				if (m_camera == null)
				{
					m_camera = GetComponent<Camera>();
					if (m_camera == null)
					{
						m_camera = gameObject.AddComponent<Camera>();
					}
					m_camera.enabled = false;
				}
				return m_camera;
			}
		}

		public void SetTargetObject(GameObject target)
		{
			m_targetObj = target;
		}

		/// <summary>
		/// 비출 UI 영역 (padding : 위젯 가장자리에서 안쪽으로 줄이는 값)
		/// </summary>
		public void TargetUI(UIWidget widget, Rect padding)
		{
			m_targetUI = widget;
			m_padding = padding;
		}

		public void Open()
		{
			// Open without a target keeps the camera off.
			ObjectCamera.enabled = (m_targetObj != null);
		}

		public void Close()
		{
			ObjectCamera.enabled = false;
		}
	}
}

/// <summary>
/// 눌릴 때마다 펼침/접힘 상태가 바뀌는 버튼. 붙어 있는 트윈을 그 방향으로 재생한다.
/// </summary>
public class UINguiFlip : MonoBehaviour
{
	private bool m_state = false;

	/// <summary>펼쳐져 있는지</summary>
	public bool State
	{
		get { return m_state; }
	}

	public void OnClick()
	{
		// State flips before the tweens play, so the first click plays forward and State reads
		// true.
		m_state = !m_state;

		UITweener[] tweens = GetComponents<UITweener>();
		for (int i = 0; i < tweens.Length; ++i)
		{
			if (m_state)
			{
				tweens[i].PlayForward();
			}
			else
			{
				tweens[i].PlayReverse();
			}
		}
	}
}

/// <summary>
/// 남은 시간 표시 : 끝나는 서버 시간까지 남은 시간을 라벨에 쓰고, 다 되면 알린다.
/// </summary>
public class UITimer : MonoBehaviour
{
	private UILabel m_label = null;
	private double m_endTime = 0;
	private bool m_isRun = false;
	private System.Action m_onFinished = null;

	private UILabel Label
	{
		get
		{
			if (m_label == null)
			{
				// Cached after it is found. A failed lookup is retried on every access.
				m_label = GetComponentInChildren<UILabel>();
			}
			return m_label;
		}
	}

	/// <summary>
	/// 멈추고 표시를 지운다.
	/// </summary>
	public void SetDefualt()
	{
		m_isRun = false;
		if (Label != null)
		{
			Label.text = string.Empty;
		}
	}

	public void SetFinished(System.Action onFinished)
	{
		m_onFinished = onFinished;
	}

	/// <summary>
	/// endTime(서버 시간, 초)까지 센다.
	/// </summary>
	public void SetRemainTime(double endTime)
	{
		m_endTime = endTime;
		m_isRun = true;
		UpdateTime();
	}

	private void Update()
	{
		if (m_isRun)
		{
			UpdateTime();
		}
	}

	private void UpdateTime()
	{
		// Both values are server time in seconds.
		double remain = m_endTime - JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;
		if (remain <= 0)
		{
			// Stops before the callback, so a callback that calls SetRemainTime starts a new count
			// that stays running.
			SetDefualt();
			if (m_onFinished != null)
			{
				m_onFinished();
			}
			return;
		}

		if (Label != null)
		{
			// Rounded up, so 0.2 s left shows "00:01" rather than "00:00". 3600 shows "1:00:00"
			// and 3599 shows "59:59".
			int seconds = (int)System.Math.Ceiling(remain);
			if (seconds >= 3600)
			{
				Label.text = string.Format("{0}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
			}
			else
			{
				Label.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
			}
		}
	}
}

/// <summary>
/// 방어 실패 알림 팝업 : 자리를 비운 사이 약탈당한 자원을 보여 준다.
/// </summary>
public class UIDefenceFail : JalroRio.UIBase
{
	/// <summary>
	/// 약탈당한 자원 (로비 응답의 plunder_gold, plunder_lime)
	/// </summary>
	public class PlunderData
	{
		private int m_plunderGold = 0;
		private int m_plunderLime = 0;

		public PlunderData(JsonData jsonData)
		{
			// Fields are zeroed before the JSON values are read.
			Release();
			UpdateData(jsonData);
		}

		public int PlunderGold
		{
			get { return m_plunderGold; }
		}

		public int PlunderLime
		{
			get { return m_plunderLime; }
		}

		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.To(jsonData, "plunder_gold", ref m_plunderGold);
			ConvertJson.To(jsonData, "plunder_lime", ref m_plunderLime);
		}

		public void Release()
		{
			m_plunderGold = 0;
			m_plunderLime = 0;
		}
	}

	private UILabel m_lblGold = null;
	private UILabel m_lblLime = null;
	private PlunderData m_data = null;

	protected override void Init()
	{
		if (IsInit == false)
		{
			base.Init();

			m_lblGold = JalroRio.UITool.FindComponent<UILabel>(transform, "Anim/Content/Gold/lblValue");
			m_lblLime = JalroRio.UITool.FindComponent<UILabel>(transform, "Anim/Content/Lime/lblValue");
		}
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);

		// A missing argument, or one that is not PlunderData, shows 0 for both resources.
		m_data = (args.Length > 0) ? args[0] as PlunderData : null;
		SetUI();

		PlayAnim(true, true);
	}

	internal override void Deactivate()
	{
		base.Deactivate();

		JalroRio.SingletonBase<UILobbyPopupManager>.Instance.EndView(UILobbyPopupManager.EPopup_Type.DEFENCE_FAIL);
	}

	public override void OnClickBack()
	{
		if (isDisableBackButton)
		{
			return;
		}

		// The flag is set before Close so repeated back presses close the popup only once.
		isDisableBackButton = true;
		Close<UIDefenceFail>(null);
	}

	private void SetUI()
	{
		int gold = (m_data != null) ? m_data.PlunderGold : 0;
		int lime = (m_data != null) ? m_data.PlunderLime : 0;

		if (m_lblGold != null)
		{
			m_lblGold.text = string.Format("{0:#,##0}", gold);
		}
		if (m_lblLime != null)
		{
			m_lblLime.text = string.Format("{0:#,##0}", lime);
		}
	}
}
