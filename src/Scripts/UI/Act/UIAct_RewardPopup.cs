/*
 * Fills a reward popup in one of three layouts: a sweep result (gold, lime, the HotTimeEvent
 * object and one reward), a single item, or a single minion. Each public setter first calls Init,
 * which looks up the child widgets only on its first run because IsInit guards it. The setter then
 * switches widgets on or off so that at most one of the item slot and the minion slot is visible.
 * The back button closes the popup.
 */
using UnityEngine;

using UICard;
using Global;
using JalroRio;

/// <summary>
/// Reward Popup.
/// </summary>
public class UIAct_RewardPopup : UIObjectBase
{
    GameObject m_objHotTime = null;
    UIItemInfo m_infoGold = null;
    UIItemInfo m_infoLime = null;
    
    UIItemInfo rewardItemInfo = null;
    UIMinionInfo rewardMinionInfo = null;


    /// <summary>
    /// Later calls do nothing because of the IsInit guard, so each setter can call this before it
    /// touches the cached fields.
    /// </summary>
    protected override void Init()
    {
        if(IsInit.Equals(false))
        {
            base.Init();
            rewardItemInfo = transform.FindChild( "Item Type/ItemInfo_Slot" ).GetComponent<UIItemInfo>();
            rewardMinionInfo = transform.FindChild( "Item Type/MinionInfo_Slot" ).GetComponent<UIMinionInfo>();
            m_objHotTime = UITool.FindGameObject( this, "HotTimeEvent" );
            m_infoGold = UITool.FindComponent<UIItemInfo>( this, "Gold" );
            m_infoLime = UITool.FindComponent<UIItemInfo>( this, "Lime" );
        }
    }

    public void SetSweepResources ( int goldvalue, int limevalue, ItemData item_data )
    {
        this.Init ();
        this.m_objHotTime.SetActive ( true );
        m_infoGold.SetActive ( true );
        m_infoLime.SetActive ( true );
        m_infoGold.SetData ( Global.EDEF_ITEM_TYPE.GOLD, 0, goldvalue );
        m_infoLime.SetData ( Global.EDEF_ITEM_TYPE.LIME, 0, limevalue );

        // Both reward slots are hidden first, so only the branch the switch below picks shows one
        // again; an UNKNOWN item leaves both hidden.
        if ( rewardItemInfo != null )
        {
            rewardItemInfo.gameObject.SetActive ( false );
        }
        if ( rewardMinionInfo != null )
        {
            rewardMinionInfo.gameObject.SetActive ( false );
        }
        switch ( item_data.ItemType )
        {
        // Any item type other than UNKNOWN or MINION goes to the item slot, which reads the whole
        // ItemData.
        default:
            if ( rewardItemInfo != null )
            {
                this.rewardItemInfo.SetData ( item_data );
                this.rewardItemInfo.gameObject.SetActive ( true );
            }
            break;
        case Global.EDEF_ITEM_TYPE.UNKNOWN:
            break;
        case Global.EDEF_ITEM_TYPE.MINION:
            if ( rewardMinionInfo != null )
            {
                // The minion slot takes ItemIdx cast to int as its index, and ItemCount is applied
                // by a separate call.
                this.rewardMinionInfo.SetData ( (int)item_data.ItemIdx, true, 1 );
                this.rewardMinionInfo.SetData_Count ( item_data.ItemCount );
                this.rewardMinionInfo.gameObject.SetActive ( true );
            }
            break;
        }
    }

    public void SetItem(Global.EDEF_ITEM_TYPE itemtype, int idx, int cnt)
    {
        this.Init();
        // The gold, lime and HotTimeEvent widgets belong only to the sweep layout, so the
        // single-reward layouts hide them.
        this.m_objHotTime.SetActive(false);
        this.m_infoGold.SetActive(false);
        this.m_infoLime.SetActive(false);

        if ( rewardItemInfo != null )
        {
            this.rewardItemInfo.SetData ( itemtype, idx, cnt );
            this.rewardItemInfo.gameObject.SetActive ( true );
        }
        if ( rewardMinionInfo != null )
        {
            this.rewardMinionInfo.gameObject.SetActive ( false );
        }
    }

    public void SetMinion(int idx)
    {
        this.Init();
        this.m_objHotTime.SetActive(false);
        this.m_infoGold.SetActive(false);
        this.m_infoLime.SetActive(false);

        if ( rewardMinionInfo != null )
        {
            rewardMinionInfo.SetData ( idx, false, 1 );
            rewardMinionInfo.gameObject.SetActive ( true );
        }
        if ( rewardItemInfo != null )
        {
            rewardItemInfo.gameObject.SetActive ( false );
        }
    }

    public override void OnClickBack()
    {
        Close ( true );
    }
}
