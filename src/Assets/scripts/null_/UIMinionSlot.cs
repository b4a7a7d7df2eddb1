/*
 * Wraps a minion card for a slot. The SlotInfo property lazily finds a UIMinionInfo among the
 * slot's children or loads one from the "Card/MinionInfo_Slot" prefab, then copies the slot's
 * inspector display options onto it. The setters call Init first, so the card exists before data
 * is forwarded. The read-only accessors, SetActive and GetActive return defaults instead of
 * creating it. OnRelease destroys the card and clears the reference, so a later access rebuilds
 * it.
 */
using JalroRio;
using System;
using UICard;
using UnityEngine;

public class UIMinionSlot : MonoBehaviour
{
	/// <summary>
	/// These display options are copied onto the card by ResetSetting, so changing them later has
	/// no effect until ResetSetting runs again.
	/// </summary>
	public int m_frameSize;

	public bool m_viewLevel = true;

	public UIUnitInfo.EVIEW_TYPE m_viewEXP = UIUnitInfo.EVIEW_TYPE.DOUBLE;

	public UIMinionInfo.EVIEW_COUNT_TYPE m_viewCount;

	public bool m_viewStemina;

	public bool m_viewSteminaEmpty = true;

	private UIMinionInfo m_slotInfo;

	private readonly string prefabName_Slot = "Card/MinionInfo_Slot";

	public UIMinionInfo SlotInfo
	{
		get
		{
			// Only the first access, or one after OnRelease, searches or loads. ResetSetting then
			// finds m_slotInfo already set, so its Init call does not recurse back into this
			// getter.
			if (this.m_slotInfo == null)
			{
				this.m_slotInfo = UITool.GetComponentInChildren<UIMinionInfo>(base.transform, false);
				if (this.m_slotInfo == null)
				{
					this.m_slotInfo = UIMinionSlot.LoadCardInfo(base.transform);
				}
				this.ResetSetting();
				this.m_slotInfo.SetDefault();
			}
			return this.m_slotInfo;
		}
	}

	public static UIMinionInfo LoadCardInfo(Transform parent)
	{
		UIMinionInfo minionInfo = null;
		string uiPrefabName = "Card/MinionInfo_Slot";
		GameObject instance = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, uiPrefabName);
		if (instance != null)
		{
			// Zeroing the local transform puts the loaded card at the slot's origin at unit scale.
			// If the prefab fails to load, the method returns null.
			instance.transform.parent = parent;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
			minionInfo = instance.GetComponent<UIMinionInfo>();
			minionInfo.SetDefault();
		}
		return minionInfo;
	}

	public int UnitIndex
	{
		get
		{
			// Returns 0 without creating a card, unlike the setters below.
			if (this.m_slotInfo == null)
			{
				return 0;
			}
			return this.m_slotInfo.UnitIndex;
		}
	}

	public TableUnit.Data UnitData
	{
		get
		{
			if (this.m_slotInfo == null)
			{
				return null;
			}
			return this.m_slotInfo.UnitData;
		}
	}

	public int UnitLevel
	{
		get
		{
			if (this.m_slotInfo == null)
			{
				return 0;
			}
			return this.m_slotInfo.UnitLevel;
		}
	}

	public void Init()
	{
		if (this.m_slotInfo == null)
		{
			this.SlotInfo.SetDefault();
		}
	}

	public void SetActive(bool flag)
	{
		if (this.m_slotInfo != null)
		{
			this.m_slotInfo.SetActive(flag);
		}
	}

	public bool GetActive()
	{
		return this.m_slotInfo != null && this.m_slotInfo.GetActive();
	}

	public void ResetSetting()
	{
		this.Init();
		this.m_slotInfo.m_frameSize = this.m_frameSize;
		this.m_slotInfo.m_viewLevel = this.m_viewLevel;
		this.m_slotInfo.m_viewEXP = this.m_viewEXP;
		this.m_slotInfo.m_viewCount = this.m_viewCount;
		this.m_slotInfo.m_viewStemina = this.m_viewStemina;
		this.m_slotInfo.m_viewSteminaEmpty = this.m_viewSteminaEmpty;
	}

	public void SetDefault()
	{
		this.Init();
		this.m_slotInfo.SetDefault();
	}

	public void SetData(int unitIndex, bool isUserUnit = false, int unitLevel = 1, int composeCount = 0)
	{
		this.Init();
		this.m_slotInfo.SetData(unitIndex, isUserUnit, unitLevel);
		// A zero or negative compose count leaves the card's compose state untouched.
		if (composeCount > 0)
		{
			this.m_slotInfo.SetData_ComposeCount(composeCount);
		}
	}

	public void SetData(TableUnit.Data dataUnit, bool isUserUnit = false, int unitLevel = 1)
	{
		this.Init();
		this.m_slotInfo.SetData(dataUnit, isUserUnit, unitLevel);
	}

	public void SetDataAndCount(int unitIndex, int count)
	{
		// Loads the unit as a non-user level 1 unit with no compose count, then overwrites the
		// count label value.
		this.SetData(unitIndex, false, 1, 0);
		this.m_slotInfo.SetData_Count(count);
	}

	public void SetTweenWidgetValue(bool tweenValue)
	{
		this.Init();
		this.m_slotInfo.SetTweenWidgetValue(tweenValue);
	}

	public void OnRelease()
	{
		if (this.m_slotInfo != null)
		{
			this.m_slotInfo.OnRelease();
			UnityEngine.Object.Destroy(this.m_slotInfo.gameObject);
		}
		this.m_slotInfo = null;
	}
}
