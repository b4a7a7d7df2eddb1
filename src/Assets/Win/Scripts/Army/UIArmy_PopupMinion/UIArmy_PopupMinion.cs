/*
 * Popup for one unit that shows one of three sub-panels (info, training, register) and keeps them
 * in step with a shared unit index. SetData stores the index and the caller's callbacks, picks the
 * panel from ownership and the deck manager's page, and then refreshes. PrevOpen calls SetData
 * with no arguments, which sets the index to 0 and clears the callbacks. Sub-panels read the index
 * through GetUnitIndex and call Refresh, which runs the caller's refresh and then redraws the
 * shared card, the 3D model and the info and training panels. A hidden acquisition list is built
 * in Init, and back closes that list before the popup itself.
 */
namespace UIArmy
{
	using System;
	using System.Linq;
	using UnityEngine;
	using JalroRio;

	public class UIArmy_PopupMinion : UIObjectBase
	{
		enum PAGE
		{
			Info,
			Training,
			Regist,
		}

		UIDeckManager _deckManager;
		public UIDeckManager DeckManager
		{
			get
			{
				// Fetched from the UI manager on first use and cached after that.
				if (_deckManager == null)
				{
					_deckManager = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
				}
				return _deckManager;
			}
		}

		public Action onRefresh = null;
		public Action<int> onUnitDeckSettingWant = null;
		public Action<int> onUnitLift = null;
		public Action<int> onRegist = null;
		public Func<int, int> onRegistCount = null;

		public UICard.UIMinionInfo m_commonMinionInfo = null;

		public UIArmy_PopupMinionInfo m_armyMinionInfo = null;
		public UIArmy_PopupMinionTraining m_armyMinionTraining = null;
		public UIArmy_PopupRegist m_armyRegist = null;
		public UISprite m_cameraView = null;

		/// <summary>
		/// Unit shown by the popup; it is set back to 0 by Close and by a SetData call with no
		/// arguments.
		/// </summary>
		int m_unitIndex = 0;

		UIArmy_GetInfo m_armyGetInfo = null;

		public int GetUnitIndex ()
		{
			return m_unitIndex;
		}

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				if (m_armyMinionInfo != null)
				{
					// Sub-panels are given delegates to read the current unit index and to trigger
					// a popup refresh.
					m_armyMinionInfo.onRefresh = Refresh;
					m_armyMinionInfo.onGetUnitIndex = GetUnitIndex;
				}

				if (m_armyMinionTraining != null)
				{
					m_armyMinionTraining.onRefresh = Refresh;
					m_armyMinionTraining.onGetUnitIndex = GetUnitIndex;
				}

				if (m_armyRegist != null)
				{
					m_armyRegist.onRefresh = Refresh;
					m_armyRegist.onGetUnitIndex = GetUnitIndex;
					m_armyRegist.onRegist = OnClick_Regist;
					m_armyRegist.onGetRegistCount = GetRegistCount;
				}

				// The acquisition list is created under this popup once and stays hidden until
				// OnClick_GetInfo opens it.
				m_armyGetInfo = UIArmy_GetInfo.LoadPrefab(transform);
				m_armyGetInfo.SetActive(false);
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			SetData();
			Refresh();

			PlayAnim ( true, true );
		}

		public override void Close(bool waitAnim = true)
		{
			// The 3D preview camera is switched off only when this popup has a camera target and
			// is currently active.
			if (m_cameraView != null && IsActive)
			{
				SingletonBase<UI3DCamera>.Instance.SetEnable(false);
			}

			base.Close();

			m_unitIndex = 0;

			if (m_armyMinionInfo != null)
			{
				m_armyMinionInfo.Close();
			}

			if (m_armyMinionTraining != null)
			{
				m_armyMinionTraining.Close();
			}

			if (m_armyRegist != null)
			{
				m_armyRegist.Close();
			}

			this.m_armyGetInfo.Close();
		}

		public override void OnClickBack()
		{
			// While the acquisition list is open, back only closes that list and leaves the popup
			// open.
			if (m_armyGetInfo != null && m_armyGetInfo.IsActive)
			{
				m_armyGetInfo.OnClickBack();
			}
			else
			{
				base.OnClickBack();

				Close();

				if (onClose != null)
					onClose();
			}
		}

		public void SetData(int unitIdx = 0, Action refresh = null, Action<int> unitDeckSettingWant = null, Action<int> unitLift = null)
		{
			m_unitIndex = unitIdx;
			onRefresh = refresh;
			onUnitDeckSettingWant = unitDeckSettingWant;
			onUnitLift = unitLift;

			PAGE page = PAGE.Info;
			var minion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIdx);

			// Info is used when the deck manager is not active or the user does not own the unit.
			// Otherwise the page decides: EDIT gives info, COMPOSE_RANDOM gives register, and any
			// other page gives training.
			if (DeckManager.IsActivate.Equals(false) || minion == null)
			{
				page = PAGE.Info;
			}
			else
			{
				switch (DeckManager.currPage)
				{
				case UIDeckManager.DeckPage.EDIT:
					page = PAGE.Info;
					break;

				case UIDeckManager.DeckPage.COMPOSE_RANDOM:
					page = PAGE.Regist;
					break;

				default:
					page = PAGE.Training;
					break;
				}
			}

			// Each panel that exists is opened if it matches the chosen page and closed if it does
			// not.
			if (m_armyMinionInfo != null)
			{
				if (page == PAGE.Info)
				{
					m_armyMinionInfo.Open();
				}
				else
				{
					m_armyMinionInfo.Close();
				}
			}

			if (m_armyMinionTraining != null)
			{
				if (page == PAGE.Training)
				{
					m_armyMinionTraining.Open();
				}
				else
				{
					m_armyMinionTraining.Close();
				}
			}

			if (m_armyRegist != null)
			{
				if (page == PAGE.Regist)
				{
					m_armyRegist.Open();
				}
				else
				{
					m_armyRegist.Close();
				}
			}

			Refresh();
		}

		void UpdateUI()
		{
			TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(GetUnitIndex());
			UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(GetUnitIndex());

			// m_commonMinionInfo is used without a null check, so it must be assigned.
			m_commonMinionInfo.SetData(GetUnitIndex(), true, 1);

			if (m_cameraView != null)
			{
				SingletonBase<UI3DCamera>.Instance.TargetUI(m_cameraView, new Rect(0, 0, 0, 0), true);
				SingletonBase<UI3DCamera>.Instance.ViewPrefab(GetUnitIndex());
			}
		}

		public override void Refresh()
		{
			// The caller's refresh runs first; after it only the shared card, the info panel and
			// the training panel are redrawn here, not the register panel.
			if (onRefresh != null)
				onRefresh();

			UpdateUI();

			if (m_armyMinionInfo != null)
				m_armyMinionInfo.Refresh();

			if (m_armyMinionTraining != null)
				m_armyMinionTraining.Refresh();
		}

		public void OnClick_DeckSetting()
		{
			// The tutorial gate can reject the click, and then the deck-setting callback is not
			// called.
			if ( UITutorialManager.ClickUIButton () == false )
				return ;

			if (onUnitDeckSettingWant != null)
				onUnitDeckSettingWant(GetUnitIndex());
		}

		public void OnClick_DeckLift()
		{
			if (onUnitLift != null)
				onUnitLift(GetUnitIndex());
		}

		public void OnClick_Model()
		{
			SingletonBase<UI3DCamera>.Instance.SetAnimation(Global.UNIT_ANIMATION_CLIP.Attack, true);
		}


		public void OnClick_GetInfo()
		{
			TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(GetUnitIndex());

			if (data != null)
			{
				var list = data.collect_idx.ToList();
				// collect_idx entries of zero or below are removed, e.g. {3, 0, 7, -1} becomes {3,
				// 7}, so only these indices become slots.
				list.RemoveAll(item =>
				{
					return item <= 0;
				});

				m_armyGetInfo.SetData(list);
				m_armyGetInfo.Open();
			}
		}

		void OnClick_Regist()
		{
			if (onRegist != null)
				onRegist(GetUnitIndex());
		}

		int GetRegistCount()
		{
			// With no count provider the register panel gets 0.
			if (onRegistCount != null)
				return onRegistCount(GetUnitIndex());

			return 0;
		}
	}
}
