/*
 * Upgrade-complete popup for one building. Activate takes the user building index, picks the
 * town-hall or common layout from the building's table category, fills the message and shows the
 * building's current-level prefab in the 3D camera. Closing reports the same index to
 * UILobbyPopupManager.EndView so the popup queue can continue, and CloseAction closes the 3D
 * camera.
 */
using UnityEngine;
using JalroRio;
using UI_Lobby.LobbyPopup;

public class UIBuildingComplete : UIBase
{

    Transform m_transTownhall;
    Transform m_transCommon;

    LobbyDetail.UILobbyDetail_OpenList m_townhallList;

    int user_bldg;

    public UIBuildingComplete()
        : base()
    {

    }

    protected override void Init()
    {
        if (false == IsInit)
        {
            base.Init();

            Transform trans = transform.FindChild("Anim");
            m_transTownhall = trans.FindChild("Townhall");
            m_transCommon = trans.FindChild("Common");

        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        // args[0] must be an int user building index, which is how OpenPopup passes it.
        user_bldg = (int)args[0];
        SetUI();

        PlayAnim(true, true);
    }

    internal override void Deactivate()
    {
        base.Deactivate();
        
        SingletonBase<UILobbyPopupManager>.Instance.EndView(UILobbyPopupManager.EPopup_Type.BLDG_UPGRADE_COMPLETE, user_bldg);
    }

    public override void OnClickBack()
    {
        base.OnClickBack();
        
        this.Close<UIBuildingComplete>(null);
    }

    protected override void CloseAction()
    {
        base.CloseAction();

        SingletonBase<UI3DCamera>.Instance.Close();
    }

    #region ========== private ==========
    void SetUI()
    {
        ObjectBuilding building = ObjectManager.Instance.GetObjectBuilding(user_bldg);
        TableBuilding.Data bldg_data = TableManager.Instance.Get<TableBuilding>().GetData(building.Bldgidx);

        TableBuildingLevel.Data[] levelTable = TableManager.Instance.Get<TableBuildingLevel>().GetData(bldg_data.idx);

        Transform transShow = null;
        // Category 0 uses the town-hall layout, which also fills the list under Over/Drag; any
        // other category uses the common layout.
        if (bldg_data.category == 0)
        {
            transShow = m_transTownhall;
            m_transTownhall.gameObject.SetActive(true);
            m_transCommon.gameObject.SetActive(false);
        }
        else
        {
            transShow = m_transCommon;
            m_transTownhall.gameObject.SetActive(false);
            m_transCommon.gameObject.SetActive(true);
        }

        UILabel msgLab = UITool.FindComponent<UILabel>(transShow,"Over/lblMessage");
        UIWidget cameraWidget = UITool.FindComponent<UIWidget>(transShow, "CameraView");
        
        msgLab.text = string.Format(GlobalFunction.GetString(170305), building.Level, bldg_data.name);


        SingletonBase<UI3DCamera>.Instance.TargetUI(cameraWidget, new Rect(), false);
        // The level table is indexed directly by the building's level, and the idle animation name
        // is built from look_level; for example, 3 gives idle_lv3.
        SingletonBase<UI3DCamera>.Instance.ViewPrefab(UI3DCamera.TYPE.BUILDING, levelTable[building.Level].prefab, false, string.Format("idle_lv{0}", levelTable[building.Level].look_level));

        if (bldg_data.category == 0) 
        {
            SetTownhall(building.Level);
        }
    }

    void SetTownhall(int bldg_level) 
    {
        UILabel levelLab = UITool.FindComponent<UILabel>(m_transTownhall, "Over/lblAddContent");

        string data = string.Empty;

        levelLab.text = data;

        if (m_townhallList == null) 
        {
            m_townhallList = UITool.FindComponent<LobbyDetail.UILobbyDetail_OpenList>(m_transTownhall, "Over/Drag");
        }

        // Passes the level minus one, so a town hall now at level 5 gets 4.
        m_townhallList.DataUpdate(user_bldg, bldg_level - 1);
        m_townhallList.Open(true);
    }

    #endregion ========== private ==========
}
