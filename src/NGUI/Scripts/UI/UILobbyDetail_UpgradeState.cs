/*
 * Shows a building's upgrade cost, time and button in the lobby detail. Set picks one of three
 * states: an upgrade already in progress (time only), upgradable (costs plus a
 * prerequisite-building check), or max level (a label). While the panel is open it is subscribed
 * to the resource manager's update event, so the gold and lime bars redraw whenever the user's
 * stock changes. The button forwards to the owning UILobbyDetail after the tutorial gate allows
 * the click.
 */
using JalroRio;
using Global;
using UICard;
using UnityEngine;
using GameTable = TableManager;
using UserData = UserDataManager;
using YieldCache = YieldInsturctionCache;
namespace LobbyDetail
{
    public class UILobbyDetail_UpgradeState : UILobbyDetail_PartBase
    {
		//---- Component
		private UIGrid m_gridResource = null;
		private GameObject m_objLime = null;
		private GameObject m_objGold = null;
		private UILabel m_lblTime = null;

		private UICard.UIItemInfo m_needGold = null;
		private UICard.UIItemInfo m_needLime = null;
		private UIProgressBar m_barLime = null;
		private UIProgressBar m_barGold = null;
		private UILabel m_lblNeed = null;
		private UILabel m_lblMaxLevel = null;
		private UIButton m_btnUpgrade = null;

		/// <summary>
		/// True when the building's status is anything other than IDLE.
		/// </summary>
		private bool isUpgrade = false;
		/// <summary>
		/// In seconds: the table value times 60.
		/// </summary>
		private int needTime = 0;
		/// <summary>
		/// Kept in fields so UpdateResource can redraw the bars on resource events without reading
		/// the table again.
		/// </summary>
		private int need_gold = 0;
		private int need_lime = 0;

		/// <summary>
		/// Created once so the same instance is added in PrevOpen and removed in PostClose.
		/// </summary>
		private EventDelegate delUpdateResource = null;
        //------------------------
        //Common
        //------------------------
        protected override void Init()
        {
            // Lookups run only once. Set calls Init, so Set also works before the panel has been
            // opened.
            if (IsInit.Equals(false))
            {
                base.Init();

				Transform tUI = this.transform;
				Transform tResource = tUI.FindChild("Resource");
				m_gridResource = UITool.FindComponent<UIGrid>(tResource);
				m_objGold = tResource.FindChild("Gold").gameObject;
				m_objLime = tResource.FindChild("Lime").gameObject;
				m_lblTime = UITool.FindComponent<UILabel>(tResource.FindChild("Time/lblTime"));

				m_needGold = UITool.FindComponent<UICard.UIItemInfo>(m_objGold.transform);
				m_needLime = UITool.FindComponent<UICard.UIItemInfo>(m_objLime.transform);
				m_barLime = UITool.FindComponent<UIProgressBar>(tResource.FindChild("Lime/Bar"));
				m_barGold = UITool.FindComponent<UIProgressBar>(tResource.FindChild("Gold/Bar"));

				m_lblNeed = UITool.FindComponent<UILabel>(tUI.FindChild("lblNeed"));
				m_lblMaxLevel = UITool.FindComponent<UILabel>(tUI.FindChild("lblPushMaxLebel"));
				m_btnUpgrade = UITool.FindComponent<UIButton>(tUI.FindChild("BtnUpgrade"));
				EventDelegate.Set(m_btnUpgrade.onClick, OnClickUpgrade);
            }
        }
		protected override void PrevOpen()
		{
			base.PrevOpen();
			// Subscribes on every open and unsubscribes on close, so the bars update only while
			// the panel is visible.
			if (delUpdateResource == null) delUpdateResource = new EventDelegate(UpdateResource);
			EventDelegate.Add(UIUserResouce_Manager.instance.onUpdateResource, delUpdateResource);
		}
		protected override void PostClose()
		{
			base.PostClose();
			if (delUpdateResource != null)
				EventDelegate.Remove(UIUserResouce_Manager.instance.onUpdateResource, delUpdateResource);
		}
		public override void Refresh()
		{
			base.Refresh();
			Set();
		}
        public override void Set()
        {
            Init();

			UserData.Users_Bldg usersBldg = GlobalBase<UserData>.Instance.users_bldgs[lobbyDetail.GetUsersBLDGIndex()];
			TableBuilding.Data dataBuilding = SingletonBase<GameTable>.Instance.Get<TableBuilding>().GetData(usersBldg.Bldg_IDX);

			isUpgrade = (usersBldg.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE);
			TableBuildingLevel tableBldgLv = SingletonBase<GameTable>.Instance.Get<TableBuildingLevel>();
			TableBuildingLevel.Data[] dataBuildingLevels = tableBldgLv.GetData(dataBuilding.idx);

			bool isViewResource = false;
			// All three state objects are hidden first, and each branch shows only its own.
			m_lblNeed.gameObject.SetActive(false);
			m_lblMaxLevel.gameObject.SetActive(false);
			m_btnUpgrade.gameObject.SetActive(false);

			// 처리중
			if (isUpgrade)
			{
				// E.g. a need_time of 5 gives 300 seconds. Hiding gold and lime leaves only the
				// time entry in the grid.
				needTime = dataBuildingLevels[usersBldg.Bldg_Level].need_time * 60;
				m_objLime.SetActive(false);
				m_objGold.SetActive(false);
				isViewResource = true;
			}
			// 필드건물은 업그레이드 없음
			else if (dataBuilding.category != (byte)Global.EBLDG_CATEGORY.DEPOSIT)
			{
				// The button is shown here, but SetUpgradeData may hide it again when the
				// prerequisite is not met.
				if (dataBuildingLevels[usersBldg.Bldg_Level].bldg_level_next > 0)
				{
					isViewResource = SetUpgradeData(usersBldg.Bldg_Level, dataBuildingLevels);
					m_btnUpgrade.gameObject.SetActive(true);
				}
				else
				{
					m_lblMaxLevel.gameObject.SetActive(true);
				}
			}

			// The grid shows only when there is something to list. Reposition lays out again after
			// children have been toggled.
			m_gridResource.gameObject.SetActive(isViewResource);
			if (isViewResource)
			{
				m_gridResource.enabled = true;
				m_gridResource.Reposition();
			}
        }
		/// <summary>
		/// 유효하면 리소스 소모량 셋팅, 건물레벨부족하면 요구 x 유효하지 않음 false 리턴
		/// </summary>
		private bool SetUpgradeData(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels)
		{
			TableBuilding tableBldg = SingletonBase<GameTable>.Instance.Get<TableBuilding>();

			needTime = dataBuildingLevels[bldg_level].need_time * 60;

			m_lblTime.text = UITool.ConvertTimeText(needTime, false, 0, UITool.ETIME_BASE_PART.NONE_TWIN);
			need_gold = dataBuildingLevels[bldg_level].need_gold;
			need_lime = dataBuildingLevels[bldg_level].need_lime;
			// Redraws the bars and prices with the costs just read.
			UpdateResource();

			// 유효성 체크
			int needBLvLimit = 0;
			string building_name = string.Empty;
			// Keeps the highest level, and its table name, among the user's buildings whose
			// Bldg_IDX matches the required one. E.g. two copies at levels 3 and 5 → 5.
			foreach (var needBldgLevel in GlobalBase<UserData>.Instance.users_bldgs)
			{
				if (needBldgLevel.Value.Bldg_IDX == dataBuildingLevels[bldg_level].need_bldg_idx)
				{
					if (needBldgLevel.Value.Bldg_Level > needBLvLimit)
					{
						TableBuilding.Data d = tableBldg.GetData(needBldgLevel.Value.Bldg_IDX);
						needBLvLimit = needBldgLevel.Value.Bldg_Level;
						building_name = d.name;
					}
				}
			}

			// With no matching building, needBLvLimit stays 0, so only a required level of 0
			// passes.
			bool isEnable = needBLvLimit >= dataBuildingLevels[bldg_level].need_bldg_level;
			
			// The requirement text is always formatted but shown only when the check fails, and
			// the button shows only when it passes.
			m_lblNeed.text = string.Format(GlobalFunction.GetString(10070016), building_name, UITool.GetLevelString(dataBuildingLevels[bldg_level].need_bldg_level, 1));
			m_lblNeed.gameObject.SetActive(!isEnable);
			m_btnUpgrade.gameObject.SetActive(isEnable);
			return isEnable;
		}
		private void UpdateResource()
		{
			// Each cost entry appears only when positive. Its bar is filled from the user's
			// current stock against the cost.
			if (need_gold > 0)
			{
				m_needGold.SetData_Price(EDEF_CASH_TYPE.GOLD, need_gold, true);
				UITool.SetValue(m_barGold, GlobalBase<UserData>.Instance.users.Gold, need_gold);
				m_objGold.SetActive(true);
			}
			else m_objGold.SetActive(false);
			if (need_lime > 0)
			{
				m_needLime.SetData_Price(EDEF_CASH_TYPE.LIME, need_lime, true);
				UITool.SetValue(m_barLime, GlobalBase<UserData>.Instance.users.Lime, need_lime);
				m_objLime.SetActive(true);
			}
			else m_objLime.SetActive(false);
		}
		private void OnClickUpgrade()
		{
			// Does nothing when the tutorial manager rejects the click.
			if (UITutorialManager.ClickUIButton() == false) return;
			lobbyDetail.OnClickUpgrade();
		}
    }
}
