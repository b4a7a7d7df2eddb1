using Global;
using JalroRio;
using UICard;
using UnityEngine;

/// <summary>
/// 아이템 정보 슬롯 클래스
/// </summary>
public class UIItemCardSlot : MonoBehaviour
{
    // 카드 정보
    public int m_frameSize = 0;
    /// <summary>
    /// These inspector fields only seed the card in Init. After that, the properties below read
    /// from the card instead.
    /// </summary>
    public EDEF_ITEM_TYPE defaultItemType;
    public int defaultItemIndex;
    public EDEF_ITEM_TYPE m_currentItemType;
    public int m_currentItemIndex;

    public int DefaultItemIndex { get { if (m_slotInfo == null) return 0; else return m_slotInfo.defaultItemIndex; } }
    /// <summary>
    /// Current values come from the card's item data, not from m_currentItemType or
    /// m_currentItemIndex on this slot. Before Init these properties return 0 or UNKNOWN.
    /// </summary>
    public int CurrentItemIndex { get { if (m_slotInfo == null) return 0; else return m_slotInfo.m_CurrentItemData.ItemIdx; } }

    public EDEF_ITEM_TYPE DefaultItemType { get { if (m_slotInfo == null) return EDEF_ITEM_TYPE.UNKNOWN; else return m_slotInfo.defaultItemType; } }
    public EDEF_ITEM_TYPE CurrentItemType { get { if (m_slotInfo == null) return EDEF_ITEM_TYPE.UNKNOWN; else return m_slotInfo.m_CurrentItemData.ItemType; } }
    
    // 카드 정보를 위한 변수들
    private readonly string prefabName_Slot = "Card/ItemInfo_Slot";
    private UIItemInfo m_slotInfo = null;

    public bool m_viewFrame = true;  // 프레임 보이기 여부 결정
    /// <summary>
    /// Copied to the card once in Init. Defaults to the plus-sign count style.
    /// </summary>
    public UICardInfo.INFOTYPE CountViewType = UICardInfo.INFOTYPE.PLUS;


    #region Function

    /// <summary>
    /// Instantiates the item card prefab under parent with an identity local transform and draws
    /// its default state. Returns null if loading fails. Other code can use this without a slot.
    /// </summary>
    public static UIItemInfo LoadCardInfo(Transform parent)
    {
        UIItemInfo itemInfo = null;

        string prefabPath = "Card/ItemInfo_Slot";
        GameObject instanceObj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, prefabPath);
        if (instanceObj != null)
        {
            instanceObj.transform.parent = parent;
            instanceObj.transform.localPosition = Vector3.zero;
            instanceObj.transform.localRotation = Quaternion.identity;
            instanceObj.transform.localScale = Vector3.one;

            itemInfo = instanceObj.GetComponent<UIItemInfo>();
            itemInfo.SetDefault();
        }
        return itemInfo;
    }

    /// <summary>
    /// Settings are copied before SetDefault so the first draw already uses them. If loading fails
    /// the card stays null and the next call retries.
    /// </summary>
    public void Init()
    {
        if (m_slotInfo == null)
        {
            m_slotInfo = LoadCardInfo(transform);
            if (m_slotInfo != null)
            {
                m_slotInfo.m_viewFrame = m_viewFrame;
                m_slotInfo.m_frameSize = m_frameSize;
                m_slotInfo.defaultItemType = defaultItemType;
                m_slotInfo.defaultItemIndex = defaultItemIndex;
                m_slotInfo.m_CurrentItemData.SetData_ItemInfo(m_currentItemType, m_currentItemIndex);
                m_slotInfo.CountViewType = CountViewType;
                m_slotInfo.SetDefault();
            }
        }
    }

    /// <summary>
    /// Unlike the setters, this does not call Init. Before the card exists it does nothing, and
    /// GetActive returns false.
    /// </summary>
    public void SetActive(bool flag)
    {
        if (m_slotInfo != null)
        {
            m_slotInfo.SetActive(flag);
        }
    }

    public bool GetActive()
    {
        return (m_slotInfo != null) ? m_slotInfo.GetActive() : false;
    }

    public void SetDefault()
    {
        Init();

        m_slotInfo.SetDefault();
    }

    /// <summary>
    /// 아이템 카드 데이터 갱신
    /// </summary>
    /// <param name="item_type">아이템 타입 as EDEF_ITEM_TYPE</param>
    /// <param name="item_idx">아이템 번호 as Int</param>
    /// <param name="item_cnt">아이템 개수 as Int</param>
    public void SetData(EDEF_ITEM_TYPE item_type, int item_idx, int item_cnt)
    {
        Init();

        m_slotInfo.SetData(item_type, item_idx, item_cnt);
    }

    /// <summary>
    /// 아이템 카드 데이터 갱신
    /// </summary>
    /// <param name="spriteName">아이템 아이콘 스프라이트 명 as String</param>
    /// <param name="atlasName">아이템 아이콘 담겨 있는 아틀라스 명 as String</param>
    /// <param name="itemName">아이템 이름 as String</param>
    public void SetData(string spriteName, string atlasName, string itemName)
    {
        Init();

        m_slotInfo.SetData(spriteName, atlasName, itemName);
    }

    /// <summary>
    /// 아이템 카드 노출 정보를 갱신
    /// </summary>
    /// <param name="item_type">아이템 타입 as EDEF_ITEM_TYPE</param>
    /// <param name="item_idx">아이템 번호 as Int</param>
    public void SetData_ItemInfo(EDEF_ITEM_TYPE item_type, int item_idx)
    {
        Init();

        m_slotInfo.SetData_ItemInfo(item_type, item_idx);
    }

    /// <summary>
    /// 노출 가격을 갱신
    /// </summary>
    /// <param name="item_type">아이템 타입 as EDEF_ITEM_TYPE</param>
    /// <param name="price">가격 as Int</param>
    /// <param name="checkPrice">가격 비교 as Bool</param>
    /// <remarks>컬러 코드는 패스</remarks>
    public void SetData_Price(EDEF_ITEM_TYPE item_type, int price, bool checkPrice = false)
    {
        Init();

        m_slotInfo.SetData_Price(item_type, price, checkPrice);
    }

    /// <summary>
    /// 노출 가격을 갱신
    /// </summary>
    /// <param name="cashType">가격 타입 as EDEF_CASH_TYPE</param>
    /// <param name="price">가격 as Int</param>
    /// <param name="checkPrice">가격 비교 as Bool</param>
    /// <remarks>컬러 코드 적용</remarks>
    public void SetData_Price(EDEF_CASH_TYPE cashType, int price, bool checkPrice = false)
    {
        Init();

        m_slotInfo.SetData_Price(cashType, price, checkPrice);
    }

    /// <summary>
    /// 노출 개수 갱신
    /// </summary>
    /// <param name="item_cnt">개수 as Int</param>
    public void SetData_Count(int item_cnt)
    {
        Init();

        m_slotInfo.SetData_Count(item_cnt);
    }

    /// <summary>
    /// 트윈 노출 형식 변환
    /// </summary>
    /// <param name="tweenValue">VALUE as Bool</param>
    public void SetTweenWidgetValue(bool tweenValue)
    {
        Init();

        m_slotInfo.SetTweenWidgetValue(tweenValue);
    }

    #endregion
}
