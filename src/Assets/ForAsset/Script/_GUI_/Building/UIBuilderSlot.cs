/*
 * Shows one builder slot in a builder list, in one of three states: building something, idle, or
 * locked. It also counts down a period builder's remaining time and the time left on the building
 * under construction. The child widgets are found and the buttons wired on the first UpdateUI;
 * until then Update does nothing. When a construction timer disappears, the slot clears itself and
 * repaints. Clicking the slot selects the building being built, or opens the builder shop for a
 * locked slot.
 */
using UnityEngine;
using JalroRio;
using System;

public class UIBuilderSlot : MonoBehaviour
{
    #region Private

    UILabel m_lblName;
    UILabel m_lblStatus;
    UISprite m_imgIcon;
    UISprite m_imgBG;
    GameObject m_builderDetail;
    UILabel m_lblBuildingName;
    UILabel m_lblBuildingRemainTime;
    GameObject m_builderRemain;
    UILabel m_lblBuilderRemainTime;
    GameObject m_lock;

    /// <summary>
    /// Set by Init on its first run. It lets Update skip frames before the widgets exist.
    /// </summary>
    bool IsInit;

    /// <summary>
    /// Offset added to the slot-name string id.
    /// </summary>
    int slotIdx;
    bool periodBuilder;
    bool opened;
    /// <summary>
    /// Index of the user building this builder is working on; 0 means free.
    /// </summary>
    int userBldgIdx;

    #endregion

    #region Functions

    void Init()
    {
        if (IsInit == false)
        {
            IsInit = true;

            Transform tfComponent = transform;

            m_lblName = UITool.FindComponent<UILabel>(tfComponent, "lblName");
            m_lblStatus = UITool.FindComponent<UILabel>(tfComponent, "lblStatus");
            m_imgIcon = UITool.FindComponent<UISprite>(tfComponent, "imgIcon");
            m_imgBG = UITool.FindComponent<UISprite>(tfComponent, "imgBG");
            m_builderDetail = tfComponent.FindChild("BuilderDetail").gameObject;
            m_lblBuildingName = UITool.FindComponent<UILabel>(m_builderDetail.transform, "lblBuildingName");
            m_lblBuildingRemainTime = UITool.FindComponent<UILabel>(m_builderDetail.transform, "lblBuildingRemainTime");
            m_builderRemain = tfComponent.FindChild("BuilderRemain").gameObject;
            m_lblBuilderRemainTime = UITool.FindComponent<UILabel>(m_builderRemain.transform, "lblBuilderRemainTime");
            m_lock = tfComponent.FindChild("Lock").gameObject;

            UIButton uiButton = GetComponent<UIButton>();
            EventDelegate.Add(uiButton.onClick, new EventDelegate(OnClickSlot));

            uiButton = UITool.FindComponent<UIButton>(m_builderRemain.transform, "BtnAdd");
            EventDelegate.Add(uiButton.onClick, new EventDelegate(OnClickBuilderRemainTime));
        }
    }

    /// <summary>
    /// Only resets the state; nothing is repainted until the next UpdateUI.
    /// </summary>
    public void SetDefault()
    {
        slotIdx = 0;
        periodBuilder = false;
        opened = false;
        userBldgIdx = 0;
    }

    public void SetData(int slotIdx, bool periodBuilder, bool opened, int userBldgIdx = 0)
    {
        this.slotIdx = slotIdx;
        this.periodBuilder = periodBuilder;
        this.opened = opened;
        this.userBldgIdx = userBldgIdx;

        UpdateUI();
    }

    /// <summary>
    /// Takes a building only when the slot is free and either open or a period builder. Returns
    /// whether the building was assigned and the slot repainted.
    /// </summary>
    public bool SetBldg(int userBldgIdx)
    {
        if (this.userBldgIdx > 0)
            return false;

        if (opened || periodBuilder)
        {
            this.userBldgIdx = userBldgIdx;
            UpdateUI();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Calls Init itself, so it is the call that first brings the slot to life.
    /// </summary>
    public void UpdateUI()
    {
        Init();

        // 이름.
        m_lblName.text = GlobalFunction.GetString(40002003 + slotIdx);
        // 기간건축사 일경우 남은시간.
        m_builderRemain.SetActive(periodBuilder);
        // Only writes the label when this slot is a period builder.
        UpdateBuilderTimer();

        // 건축사 건설중.
        if(UserDataManager.Instance.users_bldgs.ContainsKey(userBldgIdx) == false)
        {
            // A building that has left the user data clears the index, so the slot falls through
            // to the idle or locked state.
            userBldgIdx = 0;
        }

        // Checks run in the order busy, then open, then locked, so a busy builder never shows as
        // locked.
        if (userBldgIdx > 0)
        {
            m_lblStatus.text = GlobalFunction.GetString(40002006);
            m_imgIcon.spriteName = "Shop_Builder_Inprogress";
            m_imgBG.spriteName = "Frame_Shop_ItemBack";
            m_imgIcon.GrayScale(false);
            m_lblBuildingName.text = TableManager.Instance.Get<TableBuilding>().GetData(UserDataManager.Instance.users_bldgs[userBldgIdx].Bldg_IDX).name;
            m_builderDetail.SetActive(true);
            m_lblStatus.gameObject.SetActive(true);
            m_lock.SetActive(false);
        }
        // 건축사 열림.
        else if (opened)
        {
            m_lblStatus.text = GlobalFunction.GetString(40002007);
            m_imgIcon.spriteName = "Shop_Builder_Rest";
            m_imgIcon.GrayScale(false);
            m_imgBG.spriteName = "Frame_Shop_GrayBack";
            m_builderDetail.SetActive(false);
            m_lblStatus.gameObject.SetActive(true);
            m_lock.SetActive(false);
        }
        // 유료 건축사 미보유.
        else
        {
            m_imgIcon.spriteName = "Shop_Builder_Rest";
            m_imgIcon.GrayScale(true);
            m_imgBG.spriteName = "Frame_Shop_GrayBack";
            m_lblStatus.gameObject.SetActive(false);
            m_builderDetail.SetActive(false);
            m_lock.SetActive(true);
        }
    }

    /// <summary>
    /// The period builder's timer is refreshed only while it is open; GetBuilderRemainTime clears
    /// opened when time runs out, which stops it.
    /// </summary>
    void Update()
    {
        if (IsInit == false)
            return;

        // 건축 타이머 갱신.
        UpdateBuildingTimer();

        // 유료 건축사 타이머 갱신.
        if (opened && periodBuilder)
        {
            UpdateBuilderTimer();
        }
    }

    void UpdateBuilderTimer()
    {
        if (periodBuilder == false)
            return;

        m_lblBuilderRemainTime.text = GetBuilderRemainTime();
    }

    /// <summary>
    /// Only the largest unit is shown. For example, 90000 seconds shows 1 day, 3700 shows 1 hour,
    /// and 45 seconds shows 1 minute, reusing the minute string. At zero or past the end, all parts
    /// are zero or negative, so the slot shows 0 days and clears opened without repainting.
    /// </summary>
    string GetBuilderRemainTime()
    {
        string strResult = string.Empty;
        double endTime = UserDataManager.Instance.users.BuilderEndTime - TimeManager.Instance.ServerTime;
        // Casting to int drops any fractional seconds.
        TimeSpan dateDiff = new TimeSpan(0, 0, (int)endTime);
        int days = (int)System.Math.Floor(dateDiff.TotalDays);
        int hours = dateDiff.Hours;
        int minutes = dateDiff.Minutes;
        int seconds = dateDiff.Seconds;

        // 일.
        if (days > 0)
        {
            strResult = string.Format(GlobalFunction.GetString(40002009), days);
        }
        // 시.
        else if (hours > 0)
        {
            strResult = string.Format(GlobalFunction.GetString(40002010), hours);
        }
        // 분.
        else if (minutes > 0)
        {
            strResult = string.Format(GlobalFunction.GetString(40002011), minutes);
        }
        // 초.
        else if (seconds > 0)
        {
            strResult = string.Format(GlobalFunction.GetString(40002011), 1);
        }
        // 타이머 종료.
        else
        {
            opened = false;
            strResult = string.Format(GlobalFunction.GetString(40002009), 0);
        }
        return strResult;
    }

    /// <summary>
    /// A missing timer is taken to mean the construction is over. The index is cleared and UpdateUI
    /// repaints the slot as free.
    /// </summary>
    void UpdateBuildingTimer()
    {
        if (userBldgIdx <= 0)
        {
            m_builderDetail.SetActive(false);
            return;
        }

        var bldgTimer = ObjectManager.Instance.GetBuildingTimer(userBldgIdx);
        if(bldgTimer == null)
        {
            userBldgIdx = 0;
            UpdateUI();
        }
        else
        {
            // The remaining seconds are truncated to a whole number before formatting.
            m_lblBuildingRemainTime.text = JalroRio.UITool.ConvertTimeText((int)(bldgTimer.status_end_time - TimeManager.Instance.ServerTime), false, 0, JalroRio.UITool.ETIME_BASE_PART.NONE_TWIN);
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// A busy slot focuses the camera selection on its building and backs out of the builder
    /// window. An open but idle slot ignores the click.
    /// </summary>
    void OnClickSlot()
    {
        // 건축되어 있다면.
        if (userBldgIdx > 0)
        {
            ObjectBuilding building = ObjectManager.Instance.GetObjectBuilding(userBldgIdx);
            if (building != null)
            {
                TouchProcessor.Instance.Selected(building.transform, Vector3.zero);
                //뒤로가기 시도.
                UIManager.Instance.Get<UIBuilderManager>().OnClickBack();
            }
        }
        // 건축사를 아직 구매하지 않은 경우, 상점으로 이동.
        else if (!opened)
        {
            UIManager.Instance.Activate<UIShop_Manager>(Global.DEF_SHOP_CATEGORY.BUILDER);
        }
    }

    void OnClickBuilderRemainTime()
    {
        // The remaining-time "add" button always opens the builder shop, whatever state the slot
        // is in.
        UIManager.Instance.Activate<UIShop_Manager>(Global.DEF_SHOP_CATEGORY.BUILDER);
    }

    #endregion
}
