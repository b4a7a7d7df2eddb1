using System.Collections;
using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// UIManager 가 불러서 켜고 끄는 화면.
	/// UIManager.Activate&lt;T&gt; → Activate(args) : 활성화 → Init(한 번) → PrevOpen → PostOpen (등장 애니는 화면이 직접 PlayAnim)
	/// UIManager.Deactivate&lt;T&gt; → Deactivate() : PrevClose → 비활성화 → PostClose
	/// Close&lt;T&gt; : 퇴장 애니 + CloseAction → 애니 시간 후 UIManager.Deactivate&lt;T&gt;
	/// </summary>
	public class UIBase : UIObjectBase
	{
		/// <summary>
		/// 렌더 순서도 이 순서 (Scene 이 가장 뒤)
		/// Scene 이 켜지면 다른 Scene 과 Popup 은 꺼진다.
		/// </summary>
		public enum TYPE
		{
			Scene,
			HUD,
			Popup,
			Tack,
		}

		public TYPE type = TYPE.Popup;
		public int renderOrder = 0;

		private bool m_activateComplete = false;

		public bool ActivateComplete
		{
			get { return m_activateComplete; }
			set { m_activateComplete = value; }
		}

		public bool IsActivate
		{
			get { return IsActive; }
		}

		/// <summary>
		/// 켜기 : 활성화 → Init(한 번) → PrevOpen → PostOpen. 등장 애니는 화면이 직접 PlayAnim 한다.
		/// </summary>
		internal virtual void Activate(params object[] args)
		{
			// Every activation turns the back button on again.
			isDisableBackButton = false;
			BeginOpen();
			// Unlike Open, PostOpen runs at once rather than after the open animation.
			PostOpen();
		}

		/// <summary>
		/// 끄기 : PrevClose → 비활성화 → PostClose.
		/// 다른 화면을 따라 읽힌 화면(UIManager 의 Dynamic UI, 예: 전투의 결과 화면)은 꺼지면 내린다:
		/// 그 화면이 다음에 켜질 때 새로 읽는다.
		/// </summary>
		internal virtual void Deactivate()
		{
			// Passing false finishes a close already in progress at once instead of waiting for
			// its Invoke.
			if (BeginClose(false))
			{
				EndClose();
			}

			UIManager manager = SingletonBase<UIManager>.Instance;
			// Only the instance UIManager holds acts here. If the type no longer resolves after
			// clearing, it was loaded dynamically and is released and destroyed.
			if (manager.Get(GetType()) == this)
			{
				manager.ClearDynamicDict(GetType());
				if (manager.Get(GetType()) == null)
				{
					Release();
					Destroy(gameObject);
				}
			}
		}

		/// <summary>
		/// 닫힐 때 할 일 (Close&lt;T&gt; 에서 퇴장 애니와 함께 부른다)
		/// </summary>
		protected virtual void CloseAction()
		{
		}

		/// <summary>
		/// 화면을 터치했을 때 (UIManager.OnTabScreen 에서 현재 Scene 에게)
		/// </summary>
		internal virtual void OnTabScreen(Transform trSelect, Vector3 worldPosition)
		{
		}

		/// <summary>
		/// 퇴장 애니를 재생하고 끝나면 UIManager 에서 끈다.
		/// </summary>
		public void Close<T>(System.Action onClosed = null) where T : UIBase
		{
			// A coroutine cannot start on an object that is inactive in the hierarchy, so it is
			// closed at once without animation.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(CloseCoroutine<T>(onClosed));
			}
			else
			{
				SingletonBase<UIManager>.Instance.Deactivate<T>();
				if (onClosed != null)
				{
					onClosed();
				}
			}
		}

		/// <summary>
		/// 씬 전환 (GameMain 에 맡긴다)
		/// </summary>
		protected void ChangeScene(GameMain.SCENE scene, params object[] args)
		{
			GlobalBase<GameMain>.Instance.ChangeScene(scene, args);
		}

		private IEnumerator CloseCoroutine<T>(System.Action onClosed) where T : UIBase
		{
			PlayAnim(false);
			CloseAction();

			// The wait is 0 when there is no "Anim" child.
			yield return YieldInsturctionCache.WaitForSeconds(GetAnimTime(false));

			SingletonBase<UIManager>.Instance.Deactivate<T>();
			if (onClosed != null)
			{
				onClosed();
			}
		}
	}

	/// <summary>
	/// 공용 레이어(제목, 배경, 뒤로가기 버튼)를 쓰는 화면.
	/// 공용 레이어는 하나를 모든 화면이 같이 쓴다. 마지막으로 켠 화면이 꺼질 때 닫힌다.
	/// </summary>
	public class UICommonBase : UIBase
	{
		private const string kCommonLayerPrefab = "CommonLayer";

		private static UICommonLayer s_commonLayer = null;
		private static UICommonBase s_owner = null;

		protected UICommonLayer CommonLayer
		{
			get
			{
				if (s_commonLayer == null)
				{
					GameObject obj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, kCommonLayerPrefab);
					obj.transform.parent = SingletonBase<UIManager>.Instance.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localRotation = Quaternion.identity;
					obj.transform.localScale = Vector3.one;

					s_commonLayer = obj.GetComponent<UICommonLayer>();
					// A new layer starts hidden without animation.
					s_commonLayer.Close(false);
				}
				return s_commonLayer;
			}
		}

		internal override void Activate(params object[] args)
		{
			base.Activate(args);

			// The screen activated last owns the layer. An earlier screen deactivating leaves the
			// layer open.
			s_owner = this;
			CommonLayer.Open(true);
		}

		internal override void Deactivate()
		{
			base.Deactivate();

			if (s_owner == this)
			{
				s_owner = null;
				if (s_commonLayer != null)
				{
					// The back handler is cleared so the layer no longer calls into the closed
					// screen.
					s_commonLayer.onClickBack = null;
					s_commonLayer.Close(true);
				}
			}
		}

		/// <summary>
		/// 공용 레이어를 닫고 퇴장 애니가 끝날 때까지 기다린다.
		/// </summary>
		public static IEnumerator HideCoroutine()
		{
			if (s_commonLayer != null && s_commonLayer.IsActive)
			{
				// The owner is cleared so the owner's later Deactivate does not close the layer a
				// second time.
				s_owner = null;
				s_commonLayer.Close(true);
				yield return YieldInsturctionCache.WaitForSeconds(s_commonLayer.GetAnimTime(false));
			}
		}
	}
}
