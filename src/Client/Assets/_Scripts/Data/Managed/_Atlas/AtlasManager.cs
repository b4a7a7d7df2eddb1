/*
 * Resolves atlas names to UIAtlas objects and keeps each one in its own field. GetAtlas tries to
 * load a name's prefab through ResourceLoader the first time that name is asked for, then
 * lowercases the name and picks the matching field: it stores a fresh atlas there or returns
 * whatever the field already holds. Unload forgets which names were tried, so the next request for
 * each name loads it again, while the fields keep their current atlases until then.
 */
using JalroRio;
using UnityEngine;
using System.Collections.Generic;



public class AtlasManager : SingletonBase<AtlasManager>
{
    /// <summary>
    /// Each public field can be set in the inspector or filled by GetAtlas, and matches one
    /// lowercase case label in the switch.
    /// </summary>
    public UIAtlas icon;
    public UIAtlas skill;
    public UIAtlas minion;
    public UIAtlas shop_icon;
    public UIAtlas shop_building;
    public UIAtlas ui_eff;
    public UIAtlas minigame;
    public UIAtlas avatar;
    /// <summary>
    /// Private, and reached only through the name "event".
    /// </summary>
    private UIAtlas atlEvent;


    /// <summary>
    /// No case in GetAtlas returns this field, so only outside code can set or read it.
    /// </summary>
    public UIAtlas battle;
    public UIAtlas button;
    public UIAtlas cardback;
    public UIAtlas common;

    public UIAtlas cloud;
    public UIAtlas frame;
    public UIAtlas icon_clan;
    public UIAtlas icon_league;
    
    public UIAtlas login_cloud;
    public UIAtlas login_island;
    public UIAtlas miniongetinfo;
    public UIAtlas newreward;
    public UIAtlas pvplobby;
    public UIAtlas tutorial;

    public UIAtlas popupguide;

    /// <summary>
    /// Holds names exactly as passed, not lowercased, so "Frame" and "frame" each cause their own
    /// load attempt.
    /// </summary>
    private List<string> checkedList = new List<string>();

    /// <summary>
    /// Returns null for a null or empty name and for any name without a case.
    /// </summary>
    public UIAtlas GetAtlas(string atlas)
    {
        if( string.IsNullOrEmpty( atlas ) == true )
        {
            return null;
        }
        
        UIAtlas result = null;
        // A name is recorded even when its prefab or component is missing, so a failed load is not
        // retried until Unload; result then stays null.
        if( checkedList.Contains( atlas ) == false )
        {
            GameObject go = ResourceLoader.GetPrefab( ResourceLoader.DATA.ATLAS, atlas ) as GameObject;
            if( go != null )
            {
                result = go.GetComponent<UIAtlas>();
            }
            
            checkedList.Add( atlas ); 
        }
        
        // When result is null, each case returns the field unchanged. For example, a second call
        // with "icon" skips the load and returns the atlas stored by the first call.
        switch( atlas.ToLower() )
        {
        case "button":
            if( result != null )
            {
                button = result;
            }
            return button;
            
        // Matching uses the lowercased name, so the caller must pass "card back atlas" with its
        // spaces, in any letter case.
        case "card back atlas":
            if( result != null )
            {
                cardback = result;
            }
            return cardback;
            
        case "common atlas":
            if( result != null )
            {
                common = result;
            }
            return common;
            
        case "cloud":
            if( result != null )
            {
                cloud = result;
            }
            return cloud;
            
        case "frame":
            if( result != null )
            {
                frame = result;
            }
            return frame;
        case "icon_clan":
            if( result != null )
            {
                icon_clan = result;
            }
            return icon_clan;
            
        case "icon_league":
            if( result != null )
            {
                icon_league = result;
            }
            return icon_league;
            
        case "login_cloud":
            if( result != null )
            {
                login_cloud = result;
            }
            return login_cloud;
            
        case "login_island":
            if( result != null )
            {
                login_island = result;
            }
            return login_island;
            
        case "miniongetinfo":
            if( result != null )
            {
                miniongetinfo = result;
            }
            return miniongetinfo;
            
        case "newreward":
            if( result != null )
            {
                newreward = result;
            }
            return newreward;
            
        case "pvplobby":
            if( result != null )
            {
                pvplobby = result;
            }
            return pvplobby;
            
        case "tutorial":
            if( result != null )
            {
                tutorial = result;
            }
            return tutorial;

        case "icon":
            if( result != null )
            {
                icon = result;
            }
            return icon;
            
        case "skill":
            if( result != null )
            {
                skill = result;
            }
            return skill;
            
        case "minion":
            if( result != null )
            {
                minion = result;
            }
            return minion;
            
        case "shop_icon":
            if( result != null )
            {
                shop_icon = result;
            }
            return shop_icon;

        case "shop_building":
            if( result != null )
            {
                shop_building = result;
            }
            return shop_building;
            
        case "avatar":
            if( result != null )
            {
                avatar = result;
            }
            return avatar;

        case "ui_eff":
            if( result != null )
            {
                ui_eff = result;
            }
            return ui_eff;
            
        case "minigame":
            if( result != null )
            {
                minigame = result;
            }
            return minigame;

        case "event":
            if( result != null )
            {
                atlEvent = result;
            }
            return atlEvent;

        case "popupguide":
            if( result != null )
            {
                popupguide = result;
            }
            return popupguide;
        }
        
        // For an unknown name seen for the first time, the prefab is still loaded and the name
        // recorded, but nothing is kept.
        return null;
    }

    /// <summary>
    /// Clears only the record of tried names. The cached fields stay set, and each later GetAtlas
    /// call loads again and replaces them.
    /// </summary>
    public void Unload()
    {
        if( checkedList != null )
        {
            checkedList.Clear();
        }
    }
}
