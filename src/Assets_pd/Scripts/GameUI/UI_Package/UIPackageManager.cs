/*
 * Runs the package popup. Activate picks a package type from its first argument and opens the
 * level-up view, which UIPackageLevelUp loads on first use. The static helpers read the user's
 * PkgLevelUp value and the TableShopPackage rows to tell whether the package is bought, whether a
 * step's reward was taken and whether it can be taken now. The level-up view and its slots call
 * these helpers to choose what to show. RequestReceive sends a claim for one row, and OnReceive
 * applies the server's answer, then refreshes the view and the lobby's main quest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

using JalroRio;

public class UIPackageManager : UIBase
{
    /// <summary>
    /// Package kinds. The static converters map LEVEL_UP to and from table index 5001, and map
    /// every other index to NONE and every other type to 0.
    /// </summary>
    public enum Package_Type
    {
        NONE = 0,
        LEVEL_UP
    }
    
    /// <summary>
    /// Stays null until UIPackageLevelUp first loads the prefab under this object's transform.
    /// </summary>
    UIPackage.LevelUp.UIPackage_LevelUp m_package_LevelUp;
    public UIPackage.LevelUp.UIPackage_LevelUp UIPackageLevelUp
    {
        get
        {
            if (null == m_package_LevelUp)
            {
                m_package_LevelUp = UIPackage.LevelUp.UIPackage_LevelUp.LoadPrefab(transform);
            }
            return m_package_LevelUp;
        }
    }
    
    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        
        // With no arguments, or a first argument of NONE, the popup closes itself at once.
        // Otherwise args[0] is unboxed as a Package_Type.
        Package_Type eType = Package_Type.NONE;
        if (null != args && 0 < args.Length)
        {
            eType = (Package_Type)args[0];
        }
        
        switch (eType)
        {
        case Package_Type.NONE :
            UIManager.Instance.Deactivate<UIPackageManager>();
            break;
          
        case Package_Type.LEVEL_UP :
            UIPackageLevelUp.Open(true);
            break;
        }
    }

    internal override void Deactivate()
    {
        base.Deactivate();
        
        // Tests the field, not the property, because the property would load the prefab just to
        // close it.
        if (null != m_package_LevelUp)
        {
            UIPackageLevelUp.Close(false);
        }
    }
    
    public override void OnClickBack()
    {
        base.OnClickBack();
        Close<UIPackageManager>(null);
    }
    
    /// <summary>
    /// Goes through the property, so it loads the level-up view if it was never opened, and
    /// refreshes the view only while it is active.
    /// </summary>
    void Refresh()
    {
        if (UIPackageLevelUp.IsActive)
        {
            UIPackageLevelUp.Refresh();
        }
    }
    
    
    /// <summary>
    /// Only LEVEL_UP rows produce a request, which posts the row's IDX to the level-up receive
    /// path. A null row or any other package type sends nothing.
    /// </summary>
    public void RequestReceive(TableShopPackage.Data data)
    {
        if (null == data)
        {
            return;
        }
        
        string urlPath = string.Empty;
        
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
    
        Package_Type eType = ConvertPackageTypeFromIdx(data.Package_IDX);
        
        switch (eType)
        {
        default :
            break;
            
        case Package_Type.LEVEL_UP :
            {
                urlPath = "/user/level_up_pkg/receive";
                packet.Add("idx", data.IDX);
            }
            break;
        }
        
        if (false == string.IsNullOrEmpty(urlPath))
        {
            RequestHandler.Instance.Request(urlPath, packet, OnReceive);
        }
    }
    
    /// <summary>
    /// User data and money are applied only when the call succeeded, and on success the reward's
    /// item count is shown if the answer has a reward key. The view and the lobby quest are
    /// refreshed in either case.
    /// </summary>
    private void OnReceive(JsonData jsonData, int errorCode)
    {
        if (true == GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            
            { // 이벤트 포인트 코인 갱신
                UIUserResouce_Manager.instance.UpdateMoney();
            }
            
            ItemData reward;
            if (true == jsonData.Keys.Contains("reward"))
            {
                reward = new ItemData(jsonData["reward"]);
                UISystemMessage.ShowText(120175, reward.ItemCount);
            }
        }
        
        {
            Refresh();
        }

        // 레벨업 보상 받기로 타운홀 레벨이 되어있는 경우 메인 퀘스트 업데이트
        {
            UILobby uiLobby = UIManager.Instance.Get<UILobby>();
            if (null != uiLobby && true == uiLobby.IsActivate)
            {
                uiLobby.UpdateMainQuest();
            }
        }
    }

    /// <summary>
    /// Bought means PkgLevelUp is zero or more, so a negative value means not bought. Every other
    /// package type reports false.
    /// </summary>
    public static bool IsBuy(Package_Type pack_type)
    {
        switch (pack_type)
        {
        case Package_Type.LEVEL_UP :
            {
                return (0 <= UserDataManager.Instance.UsersEvent.PkgLevelUp);
            }
        }
        
        return false;
    }
    
    public static bool IsBuy(TableShopPackage.Data data)
    {
        if (null == data)
        {
            return false;
        }
        
        return IsBuy(ConvertPackageTypeFromIdx(data.Package_IDX));
    }
    
    /// <summary>
    /// True if any row of the package can be received now. An empty or null row set gives false.
    /// </summary>
    public static bool IsCanReceive(Package_Type pack_type)
    {
        bool bCanReceive = false;
        
        TableShopPackage.Data [] datas = TableManager.Instance.Get<TableShopPackage>().GetPackageData(ConvertPackageTypeToIdx(pack_type));
        
        if (null != datas)
        {
            for (int i = 0; i < datas.Length; ++i)
            {
                bCanReceive |= IsCanReceive(datas[i]);
            }
        }
        
        return bCanReceive;
    }
    
    /// <summary>
    /// Receivable means the step is not yet received and, for a building requirement, at least one
    /// of the user's buildings with Need_IDX is at Need_Level or higher. Purchase is not checked
    /// here, and any other Need_Type gives false.
    /// </summary>
    public static bool IsCanReceive(TableShopPackage.Data data)
    {
        if (null == data)
        {
            return false;
        }
        
        bool bReceive = false;
        
        if (false == IsReceived(data))
        {
            switch (data.Need_Type)
            {
            case Global.EDEF_ITEM_TYPE.BLDG :
                {
                    List<UserDataManager.Users_Bldg> buildings = UserDataManager.Instance.GetUserBuildingDatas(data.Need_IDX);
                    for (int j = 0; j < buildings.Count; ++j)
                    {
                        if (buildings[j].Bldg_Level >= data.Need_Level)
                        {
                            bReceive = true;
                            break;
                        }
                    }
                }
                break;
            }
        }
        
        return bReceive;
    }
    
    /// <summary>
    /// PkgLevelUp holds one decimal digit per step, counted from the right. A non-zero digit at
    /// position Step means that step was received.
    /// </summary>
    public static bool IsReceived(TableShopPackage.Data data)
    {
        if (null == data)
        {
            return false;
        }
        
        bool bReceive = false;
        
        char [] structure = null;
        
        Package_Type eType = ConvertPackageTypeFromIdx(data.Package_IDX);
        
        switch (eType)
        {
        case Package_Type.LEVEL_UP :
            {
                int rcvPackage = UserDataManager.Instance.UsersEvent.PkgLevelUp;
                structure = rcvPackage.ToString().ToCharArray();
            }
            break;
            
        default :
            break;
        }
        
        // For a small non-negative Step, 10^Step prints with Step+1 characters, so size-1 equals
        // Step and indexes the reversed digits. Example: PkgLevelUp 1010 with Step 1 gives size 2
        // and reversed digits 0101; index 1 is '1', so the step counts as received. With Step 0
        // the digit read is '0', so it does not.
        double power = Math.Pow(10,data.Step);
        int size = power.ToString().Length;
        char c = '0';
        if (null != structure)
        {
            char [] _structure = new char[structure.Length];
            for (int i = 0; i < structure.Length; ++i)
            {
                _structure[structure.Length-1-i] = structure[i];
            }
            
            // A value with fewer digits than size leaves c at '0', so the step counts as not
            // received.
            if (_structure.Length >= size)
            {
                c = _structure[size-1];
            }
        }
        bReceive = !c.Equals('0');
        
        return bReceive;
    }
    
    /// <summary>
    /// Returns the first row in table order that is not yet received, or null when all are.
    /// </summary>
    public static TableShopPackage.Data GetLowRewardData(Package_Type pack_type)
    {
        TableShopPackage.Data [] datas = TableManager.Instance.Get<TableShopPackage>().GetPackageData(ConvertPackageTypeToIdx(pack_type));
        for (int i = 0; i < datas.Length; ++i)
        {
            if (false == IsReceived(datas[i]))
            {
                return datas[i];
            }
        }
        
        return null;
    }
    
    public static Package_Type ConvertPackageTypeFromIdx(int pack_idx)
    {
        switch (pack_idx)
        {
        case 5001 :
            return Package_Type.LEVEL_UP;
        }
        
        return Package_Type.NONE;
    }
    
    public static int ConvertPackageTypeToIdx(Package_Type pack_type)
    {
        switch (pack_type)
        {
        case Package_Type.LEVEL_UP :
            return 5001;
        }
        
        return 0;
    }
}
