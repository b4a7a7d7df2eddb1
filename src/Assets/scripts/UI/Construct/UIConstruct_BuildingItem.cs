/*
 * Fills one construction card from a ConstructItemData and turns its clicks into events on the
 * shared UIConstruct_Manager queue. Awake caches the child widgets. OnUpdate sets the icon, size,
 * build time and count, then works out whether the card is locked and builds the lock message from
 * several limits. The stored isLock flag later gates OnClickButton. UIConstruct_Info calls
 * OnUpdate with isInfo true, which stops before the price and lock handling.
 */
using UnityEngine;
using System;
using JalroRio;

public class UIConstruct_BuildingItem : MonoBehaviour
{
	// UI
	private UICard.UIItemInfo    m_itemInfo       = null;
	private UICard.UIItemInfo    m_itemPrice      = null;
	private UILabel              sizeLabel        = null;
	private UILabel              timeLabel        = null;
	private UILabel              lblCount         = null;
	private UIButton             button           = null;
	private UIButton             infoButton       = null;
	private GameObject           CntGroup         = null;

	private GameObject  lockObject    = null;
	private UILabel     lockMsgLabel  = null;

	// Data
	private ConstructItemData constructItemData = null;
	/// <summary>
	/// Written only by OnUpdate calls that get past the isInfo return; while it is true,
	/// OnClickButton ignores clicks.
	/// </summary>
	private bool isLock = false;
	
	public UIConstruct_Model  Model{ get{ return UIConstruct_Manager.instance.Model; }}
	public UIConstruct_Manager  Manager{ get{ return UIConstruct_Manager.instance; }}

#region UNITY_CALLBACK

	void Awake()
	{
		Transform currentTransform = transform;

		m_itemInfo = currentTransform.GetComponent<UICard.UIItemInfo>();
		sizeLabel  = currentTransform.FindChild("Explain/SizeLabel").GetComponent<UILabel>();
		timeLabel  = currentTransform.FindChild("Explain/TimeLabel").GetComponent<UILabel>();
		CntGroup   = currentTransform.FindChild("Explain/CntGroup").gameObject;
		lblCount   = currentTransform.FindChild("Explain/CntGroup/lblCount").GetComponent<UILabel>();
		button     = currentTransform.GetComponent<UIButton>();

		// Cards without a UIButton skip these lookups, so infoButton, m_itemPrice, lockObject and
		// lockMsgLabel stay null; the non-info path of OnUpdate uses lockObject and lockMsgLabel,
		// so only isInfo updates fit such cards.
		if(button != null)
		{
			// Clearing first drops any handlers already attached, so a click fires only
			// OnClickButton.
			button.onClick.Clear();
			button.onClick.Add(new EventDelegate(OnClickButton));

			infoButton = currentTransform.FindChild("InfoButton").GetComponent<UIButton>();

			infoButton.onClick.Clear();
			infoButton.onClick.Add(new EventDelegate(OnClickInfoButton));

			m_itemPrice     = currentTransform.FindChild("Price").GetComponent<UICard.UIItemInfo>();

			lockObject    = currentTransform.FindChild("LockObject").gameObject;
			lockMsgLabel  = currentTransform.FindChild("LockObject/LockMsgLabel").GetComponent<UILabel>();
		}
	}

#endregion
#region ETC_FUNCTION

	public void OnUpdate(ConstructItemData data, bool isInfo = false)
	{
		// Each refresh restarts a 0.25 second fade with from forced to 0, so a card that is
		// already visible fades in again.
		var tweener = TweenAlpha.Begin(gameObject, 0.25f, 1f, 0.0f);
		tweener.from = 0.0f;
		tweener.to = 1.0f;
		tweener.duration = 0.25f;
                          
		tweener.PlayForward();

		constructItemData = data;

		m_itemInfo.SetData(data.shopData.sprite_name, data.shopData.atlas, data.shopData.name);

		// Integer division drops the remainder: a size of 250 shows 2 and a size of 300 shows 3.
		sizeLabel.text = string.Format(GlobalFunction.GetString(181014), data.buildingData.size / 100);

		// A need_time of 0 gets a fixed string instead of a duration. Any other value is
		// multiplied by 60 before formatting, so a need_time of 5 passes 300.
		if (data.buildingLevelData.need_time == 0)
		{
			timeLabel.text = GlobalFunction.GetString(170128);
		}
		else
		{
			timeLabel.text = UITool.ConvertTimeText(data.buildingLevelData.need_time * 60);
		}

		if (data.maxCnt <= 0)
		{
			CntGroup.gameObject.SetActive(false);
		}
		else
		{
			CntGroup.gameObject.SetActive(true);
			// The "#,0" format groups thousands, so a nowCnt of 1200 prints as 1,200 (the
			// separator depends on culture).
			lblCount.text = string.Format(GlobalFunction.GetString(10080024), data.nowCnt.ToString("#,0"), data.maxCnt.ToString("#,0"));
		}

		// In info mode, isLock, the price and the lock widgets keep whatever an earlier update
		// left.
		if (isInfo) return;

		if(m_itemPrice != null)
			m_itemPrice.SetData_Price(data.cash_type, data.price);

		bool countOver  = false;
		bool countOver2 = false;
		bool limitLevel = false;
		bool limitBldgCnt = false;

		int    limitBldgCntValue = 0;

		// A maxCnt of 0 or less counts as full too, so an entry with no allowance is never
		// buildable. For example, nowCnt 3 with maxCnt 3 sets countOver.
		if(data.maxCnt <= 0 || data.nowCnt >= data.maxCnt)
		{
			countOver = true;
		}

		// For these two group ids, a second limit comes from ShopBldgGroupCountList, keyed by
		// group_idx. A group maxCnt of 0 or less means the group imposes no cap.
		if(data.buildingData.group_idx == 1014 || data.buildingData.group_idx == 1015)
		{
			UserDataManager.GroupBldgCount gBldgCount = GlobalBase<UserDataManager>.Instance.ShopBldgGroupCountList[data.buildingData.group_idx];

			if(gBldgCount.maxCnt > 0)
			{
				if(gBldgCount.nowCnt >= gBldgCount.maxCnt)
				{
					countOver2 = true;
				}
			}
		}

		if(data.buildingData.need_bldg_cnt > 0)
		{
			// When the stored count already meets the requirement, live buildings of need_bldg_idx
			// are recounted, and only IDLE or UPGRADE status counts. With need_bldg_cnt 2 and one
			// idle building, the shortfall limitBldgCntValue is 1.
			if(data.needBldgNowCnt >= data.buildingData.need_bldg_cnt)
			{
				var need_bldg = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(data.buildingData.need_bldg_idx);

				int needBldgCnt = 0;

				for(int i = 0; i < need_bldg.Count; ++i)
				{
					if(need_bldg[i].Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE || need_bldg[i].Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE)
					{
						needBldgCnt += 1;
					}
				}

				if(needBldgCnt < data.buildingData.need_bldg_cnt)
				{
					limitBldgCntValue = data.buildingData.need_bldg_cnt - needBldgCnt;
					limitBldgCnt      = true;
				}
			}
			else
			{
				// Shortfall from the stored count: a need of 3 with needBldgNowCnt 1 gives 2.
				limitBldgCntValue = data.buildingData.need_bldg_cnt - data.needBldgNowCnt;
				limitBldgCnt      = true;
			}
		}

		// The townhall hint applies only when a count limit is hit and a later townhall level
		// raises the cap.
		if (countOver || countOver2)
		{
			if(data.nextMaxCntTownhallLevel > 0)
				limitLevel = true;
		}

		// Not on sale takes precedence over every other limit and shows the lock with an empty
		// message.
		if(constructItemData.isSale == false)
		{
			isLock = true;

			m_itemInfo.SetTweenWidgetValue(false);

			lockObject.gameObject.SetActive(true);
			
			lockMsgLabel.text = string.Empty;
			// The label is reset to empty and one line before any AddLockMessage call, which
			// relies on this starting state.
			lockMsgLabel.maxLineCount = 1;
		}
		else if (countOver || countOver2 || limitLevel || limitBldgCnt)
		{
			isLock = true;

			m_itemInfo.SetTweenWidgetValue(false);

			lockObject.gameObject.SetActive(true);

			lockMsgLabel.text = string.Empty;
			lockMsgLabel.maxLineCount = 1;

			// countOver alone adds no text. The group-limit message appears only when the per-item
			// count is still below its cap.
			if(countOver == false)
			{
				if(countOver2)
				{
					int buildingCountText = 0;

					// A category outside 0 to 5 leaves buildingCountText at 0.
					switch(constructItemData.shopData.category)
					{
						case 0:
							buildingCountText = 180009;
							break;
						case 1:
							buildingCountText = 180010;
							break;
						case 2:
							buildingCountText = 181012;
							break;
						case 3:
							buildingCountText = 181013;
							break;
						case 4:
							buildingCountText = 180011;
							break;
						case 5:
							buildingCountText = 180012;
							break;
					}
						
					AddLockMessage(string.Format(GlobalFunction.GetString(181015), GlobalFunction.GetString(buildingCountText)));
				}
			}

			if(limitLevel)
			{
				AddLockMessage(string.Format(GlobalFunction.GetString(181016), data.nextMaxCntTownhallLevel));
			}

			if(limitBldgCnt)
			{
				TableBuilding tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
				// The prerequisite building's row supplies the name shown in the message.
				TableBuilding.Data bldgData = tableBuilding.GetData(data.buildingData.need_bldg_idx);

				AddLockMessage(string.Format(GlobalFunction.GetString(181017), bldgData.name, limitBldgCntValue));
			}
		}
		else
		{
			isLock = false;

			m_itemInfo.SetTweenWidgetValue(true);

			lockObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Separates messages with a newline and raises maxLineCount by one for each, so three messages
	/// end with maxLineCount 3.
	/// </summary>
	void AddLockMessage(string msg)
	{
		if( 0 < lockMsgLabel.text.Length )
		{
			lockMsgLabel.text += "\n";
			lockMsgLabel.maxLineCount += 1;
		}

		lockMsgLabel.text += msg;
	}
	/// <summary>
	/// Locked cards do nothing. In tutorial, checkIdx is parsed from the current tutorial
	/// condition; a failed TryParse sets it to 0, while outside the tutorial, or with no tutorial
	/// manager, it stays -1.
	/// </summary>
	private void OnClickButton()
	{
		if (isLock) return;

		// 튜토리얼에 설정된 건물인지 확인하기 위해서 추가
		int checkIdx = -1;
		if (GlobalFunction.IsTutorial)
		{
			UITutorialManager uiTutorialManager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();
			if (uiTutorialManager != null)
			{
				var model = (UITutorial.UITutorialModel)uiTutorialManager.Model();
				// t_sub_type_condition 이건 건물 인덱스!
				Int32.TryParse(model.NowTutorial.t_data.t_sub_type_condition, out checkIdx);
			}
		}
		if (!UITutorialManager.ClickUIButton()) return;

		// The Manager's CheckConstruct case casts args[0] to ConstructItemData and args[1] to int,
		// so the order here must match.
		Manager.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.CheckConstruct, constructItemData, checkIdx));
	}

	/// <summary>
	/// Info requests are ignored during the tutorial and carry only the item.
	/// </summary>
	private void OnClickInfoButton()
	{
		if(GlobalFunction.IsTutorial) return;

		Manager.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.ShowInfo, constructItemData));
	}

#endregion
}
