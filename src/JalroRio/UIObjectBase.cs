using System.Collections;
using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// UI 한 덩어리(페이지, 팝업, 리스트)의 기본.
	/// Open  : 활성화 → Init(한 번) → PrevOpen → 등장 애니 → (애니 시간 후) PostOpen
	/// Close : Init(한 번) → PrevClose → 퇴장 애니 → (애니 시간 후) 비활성화 → PostClose
	/// 켜져 있음(IsActive)은 오브젝트가 켜져 있고 닫히는 중이 아닌 것이다 (gameObject.SetActive 로 직접 켠 것도 열려 있다).
	/// 애니는 자식 "Anim" 의 NguiAnimSystem 이다 (없으면 바로 처리).
	/// </summary>
	public class UIObjectBase : MonoBehaviour
	{
		/// <summary>뒤로가기 버튼 막기</summary>
		public bool isDisableBackButton = false;

		/// <summary>닫을 때 부르는 쪽에서 호출한다</summary>
		public System.Action onClose;

		private bool m_isInit = false;
		private bool m_isClosing = false;
		private bool m_isFindAnim = false;
		private NguiAnimSystem m_anim = null;
		private IEnumerator m_etorOpenClose = null;

		public bool IsInit
		{
			get { return m_isInit; }
		}

		public bool IsActive
		{
			// While closing, the object is still active but already counts as closed.
			get { return m_isClosing == false && gameObject.activeSelf; }
		}

		#region Sequence
		protected virtual void Init()
		{
			m_isInit = true;
		}

		public virtual void Release()
		{
			m_isInit = false;
		}

		public virtual void Open(bool waitAnim = true)
		{
			BeginOpen();
			PlayAnim(true);

			// A coroutine cannot start on an object inactive in the hierarchy, so PostOpen runs at
			// once there.
			if (waitAnim && gameObject.activeInHierarchy)
			{
				// The enumerator is kept so StopOpenClose can cancel the pending PostOpen if a
				// close starts first.
				m_etorOpenClose = WaitPostOpen(GetAnimTime(true));
				StartCoroutine(m_etorOpenClose);
			}
			else
			{
				PostOpen();
			}
		}

		public virtual void Close(bool waitAnim = true)
		{
			// Init runs before closing, so a page closed before it was ever opened still gets set
			// up.
			Init();
			if (BeginClose(waitAnim) == false)
			{
				return;
			}

			PlayAnim(false);

			float animTime = GetAnimTime(false);
			// With no wait requested, no animation time, or an inactive parent, the close finishes
			// in this call.
			if (waitAnim && animTime > 0f && gameObject.activeInHierarchy)
			{
				// Invoke 는 (코루틴과 달리) 그 사이 부모가 꺼져도 멈추지 않는다: 시작한 닫기는 PostClose 까지 간다
				Invoke("EndClose", animTime);
			}
			else
			{
				EndClose();
			}
		}

		/// <summary>
		/// 활성화 → Init(한 번) → PrevOpen (Init 은 켜진 자식들을 찾는다)
		/// </summary>
		internal void BeginOpen()
		{
			// Cancelling first keeps an earlier pending EndClose from hiding a page that is
			// reopened mid-close.
			StopOpenClose();

			gameObject.SetActive(true);
			Init();

			PrevOpen();
		}

		/// <summary>
		/// 열려 있으면 PrevClose 까지 하고 true.
		/// 이미 닫혀 있으면 false (닫히는 중이면 waitAnim 이 false 일 때 바로 끝낸다)
		/// </summary>
		internal bool BeginClose(bool waitAnim)
		{
			if (IsActive == false)
			{
				if (m_isClosing)
				{
					if (waitAnim == false)
					{
						StopOpenClose();
						EndClose();
					}
				}
				else
				{
					gameObject.SetActive(false);
				}
				return false;
			}

			StopOpenClose();
			// Set before PrevClose so IsActive already reads false inside it.
			m_isClosing = true;

			PrevClose();
			return true;
		}

		/// <summary>
		/// 비활성화 → PostClose
		/// </summary>
		internal void EndClose()
		{
			// Cleared before deactivation so IsActive and BeginClose see a finished close during
			// PostClose.
			m_isClosing = false;
			gameObject.SetActive(false);
			PostClose();
		}

		protected virtual void PrevOpen()
		{
		}

		protected virtual void PostOpen()
		{
		}

		protected virtual void PrevClose()
		{
		}

		protected virtual void PostClose()
		{
		}

		// a page refreshed before it was ever opened (its owner refreshes every page) sets itself up first
		public virtual void Refresh()
		{
			Init();
		}

		public virtual void OnClickBack()
		{
		}

		/// <summary>
		/// 콜백 없이 상태와 오브젝트만 켜고 끈다.
		/// </summary>
		public void SetActive(bool isActive)
		{
			// No PrevOpen, PostOpen, PrevClose or PostClose runs, but any pending open or close is
			// cancelled.
			StopOpenClose();
			gameObject.SetActive(isActive);
		}

		private IEnumerator WaitPostOpen(float waitTime)
		{
			yield return YieldInsturctionCache.WaitForSeconds(waitTime);
			m_etorOpenClose = null;
			PostOpen();
		}

		private void StopOpenClose()
		{
			if (m_etorOpenClose != null)
			{
				StopCoroutine(m_etorOpenClose);
				m_etorOpenClose = null;
			}
			// Only Close schedules EndClose, and m_isClosing marks that it may be pending.
			if (m_isClosing)
			{
				CancelInvoke("EndClose");
				m_isClosing = false;
			}
		}
		#endregion

		#region Anim
		/// <summary>
		/// 자식 "Anim" 의 애니 (없으면 null)
		/// </summary>
		public NguiAnimSystem GetAnim()
		{
			if (m_isFindAnim == false)
			{
				// The lookup runs once; a missing child is cached as null, and an "Anim" child
				// added later is not found.
				m_isFindAnim = true;
				Transform trAnim = transform.FindChild("Anim");
				if (trAnim != null)
				{
					m_anim = trAnim.GetComponent<NguiAnimSystem>();
				}
			}
			return m_anim;
		}

		/// <summary>
		/// 등장(isActive) / 퇴장 애니를 재생한다.
		/// force 면 이미 그 상태여도 처음 프레임부터 다시 재생한다.
		/// </summary>
		public virtual void PlayAnim(bool isActive, bool force = false)
		{
			NguiAnimSystem anim = GetAnim();
			if (anim == null)
			{
				return;
			}

			if (isActive)
			{
				if (force)
				{
					anim.PlayForwardFirstFrame();
				}
				// Without force, the open animation plays only when it is not already in the
				// forward state.
				if (force || anim.isState == false)
				{
					anim.PlayForward();
				}
			}
			else
			{
				if (force)
				{
					anim.PlayForwardLastFrame();
				}
				// Without force, the close animation plays only when it is in the forward state.
				if (force || anim.isState)
				{
					anim.PlayReverse();
				}
			}
		}

		/// <summary>
		/// 등장(isActive) / 퇴장 애니 재생 시간
		/// </summary>
		public virtual float GetAnimTime(bool isActive = false)
		{
			NguiAnimSystem anim = GetAnim();
			if (anim == null)
			{
				return 0f;
			}
			return isActive ? anim.MoveInTime() : anim.MoveOutTime();
		}
		#endregion
	}
}
