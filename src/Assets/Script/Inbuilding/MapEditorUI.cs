/*
 * The map editor's UI layer. It fills a scroll grid with BuildingTemplate entries from
 * TableBuilding, filtered by the selected tab. It shows panels that follow a world object, one to
 * confirm construction and one to edit a building's level and scale. Button handlers pass the work
 * to MapEditorMain and write the values it returns into labels. ShowData(true, ...) stores the
 * edited building's index and Transform, and the level, scale and delete handlers read them, so a
 * building must be shown before those buttons act on it.
 */
using UnityEngine;
using JalroRio;
public class MapEditorUI : MonoBehaviour
{
    public Camera mainCamera;
    public Camera uiCamera;
    public MapEditorMain mapEditorMain;
    public GameObject builingEditPanel;
    public GameObject cellEditPanel;
    public GameObject uiRoot;
    public UILabel EditModeLabel;

    public UIScrollView builingScrollView;
    public UIGrid buildingGrid;

    /// <summary>
    /// The template stays inactive and is cloned once for each listed building.
    /// </summary>
    public GameObject objectTemplate;
    public UIFollowTarget constructGroup;
    public UIFollowTarget editLevelGroup;
    public GameObject editLevelObj;
    /// <summary>
    /// Stays -1 until ShowData selects a building.
    /// </summary>
    private int editBldgidex = -1;
    private Transform trEditBldg;
    void Start ()
    {
        objectTemplate.SetActive(false);
        cellEditPanel.SetActive(false);
        constructGroup.gameObject.SetActive(false);
        editLevelObj.SetActive(false);
        editLevelGroup.gameObject.SetActive(false);


    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    private TabType currentTabType = TabType.Building;
    /// <summary>
    /// The tab button now disabled as the current tab; null means no tab has been chosen yet.
    /// </summary>
    private GameObject beforeTab = null; 
    public void SetData()
    {
        if (beforeTab == null)
        {
            // The object found here must be named "Building" so that OnTabButton matches it to
            // TabType.Building.
            OnTabButton(GameObject.Find("TabGrid/Building"));
        }
    }


    public void ReloadData()
    {
        foreach (Transform BuildingChild in buildingGrid.transform)
        {
            // Destroy is deferred to the end of the frame, so DetachChildren below takes the old
            // entries out of the grid at once and Reposition lays out only the new ones.
            GameObject.Destroy(BuildingChild.gameObject);
        }
        buildingGrid.transform.DetachChildren();
        TableBuilding tbl = TableManager.Instance.Get<TableBuilding>();
        if(tbl != null)
        {          
            foreach(TableBuilding.Data data in tbl.dict.Values)
            {
                // Tab to category mapping: Battle shows Crafting and Obstacle_Crafting, Obstacle
                // shows Obstacle, Deco shows Obstacle_Decoration, and Building shows Main,
                // Obstacle_Complete and Obstacle_Start. Other categories appear under no tab.
                if( (currentTabType == TabType.Battle && (data.category == (int)TableData.Category.Crafting || data.category == (int)TableData.Category.Obstacle_Crafting))
                    || (currentTabType == TabType.Obstacle && data.category == (int)TableData.Category.Obstacle)
                    || (currentTabType == TabType.Deco && data.category == (int)TableData.Category.Obstacle_Decoration)
                    || (currentTabType == TabType.Building && (data.category == (int)TableData.Category.Main || data.category == (int)TableData.Category.Obstacle_Complete || data.category == (int)TableData.Category.Obstacle_Start))
                )
                {
                    GameObject obj = NGUITools.AddChild(buildingGrid.gameObject, objectTemplate);
                    // Clones start inactive because the template is inactive, so each one is
                    // switched on here.
                    obj.SetActive(true);
                    obj.GetComponent<BuildingTemplate>().SetData(mapEditorMain, data);
                }
                
            }
        }

        buildingGrid.Reposition();
        builingScrollView.ResetPosition(); 
    }


    public void UpdateCountData()
    {
        BuildingTemplate[] BldTps = (BuildingTemplate[] ) buildingGrid.GetComponentsInChildren<BuildingTemplate>();
        if (BldTps != null)
        {
            for (int i = 0; i < BldTps.Length; i++)
            {
                BldTps[i].UpdateCount();
            }
        }
    }

    public  void ShowConstructGroup(bool flag, Transform trTarget = null)
    {

        // Hides the level and scale panel and clears the selected building before the construct
        // panel is shown or hidden.
        ShowData(false);

        if (flag)
        {
            constructGroup.gameCamera = mainCamera;
            constructGroup.uiCamera = uiCamera;
            // A child named "UI" becomes the follow anchor when one exists; otherwise the target
            // itself is used. trTarget must be given when flag is true.
            Transform UI = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");

            constructGroup.target = (UI == null) ? trTarget : UI;

            constructGroup.enabled = true;
        }
        constructGroup.gameObject.SetActive(flag);
    }

    public void ShowData(bool flag, int bldg_idx = 0, Transform trTarget = null)
    {
        // While a construction is in progress, a request to show the edit panel is ignored and
        // nothing changes.
        if (flag && ObjectManager.Instance.IsConstruct)
        {
            return;
        }
        if (flag)
        {
            editBldgidex = bldg_idx;
            trEditBldg = trTarget;

            TableBuilding tblBld =  TableManager.Instance.Get<TableBuilding>();
            TableBuilding.Data data = tblBld.GetData(bldg_idx);

            // The panel moves outward as the building gets bigger; for example, a size of 200
            // gives fScale 2 and a local position of (-40,40,0)+(-30,30,0) = (-70,70,0).
            float fScale = data.size / 100;
            editLevelGroup.transform.FindChild("MoveRoot").localPosition = VVector3.GetVec3(-40, 40, 0) + (VVector3.GetVec3(-15, 15, 0) * fScale);

            TableBuildingLevel tbl = TableManager.Instance.Get<TableBuildingLevel>();
            TableBuildingLevel.Data[] lvs = tbl.GetData(bldg_idx);

            editLevelGroup.gameCamera = mainCamera;
            editLevelGroup.uiCamera = uiCamera;
            editLevelGroup.target = trTarget;




            editLevelGroup.enabled = true;
            editLevelGroup.gameObject.SetActive(flag);

            // Level controls appear only when the building has more than one level row and the
            // last row's level is above 1.
            if(lvs != null && lvs.Length > 1 && lvs[lvs.Length -1].bldg_level > 1)
            {
                editLevelObj.SetActive(true);
                ObjectBuilding obj = trEditBldg.gameObject.GetComponent<ObjectBuilding>();
                if(obj != null)
                {
                    editLevelObj.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = obj.Level.ToString();
                }
            }
            else
            {
                editLevelObj.SetActive(false);
            }


            float fScaleValue = trEditBldg.localScale.x;
            // The "#.#" format drops a trailing zero and a leading zero, so 1.0 shows as "1" and
            // 0.5 as ".5".
            editLevelGroup.transform.FindChild("MoveRoot/ScaleEdit/ScaleLabel").GetComponent<UILabel>().text = fScaleValue.ToString("#.#");

            // Shares the selection with MapEditorMain.
            mapEditorMain.selectedBuilding = trEditBldg;
        }
        else
        {
            editLevelGroup.gameObject.SetActive(flag);
            mapEditorMain.selectedBuilding = null;
        }

    }



    public void OnEditModeButton()
    {
        mapEditorMain.ChangeEditMode();

        // Both panels are hidden first, and only the one for the new mode is shown again; any
        // other mode leaves both hidden.
        builingEditPanel.SetActive(false);
        cellEditPanel.SetActive(false);

        switch (mapEditorMain.editMode)
        {
            case MapEditorMain.MapEditMode.BuildingEditMode:
                builingEditPanel.SetActive(true);
                break;
            case MapEditorMain.MapEditMode.CellEditMode:
                cellEditPanel.SetActive(true);
                break;
        }

        EditModeLabel.text = mapEditorMain.editMode.ToString()+"\n(Tab)";
    }

    public void OnToggleCellType(UIToggle toggle)
    {
        // Only the toggle that turns on acts, so the toggle that turns off in the same change does
        // not set the type as well.
        if (toggle.value == false)
            return;
        // The toggle's GameObject name must be an integer string, because it is parsed as the cell
        // edit type.
        int c = int.Parse(toggle.name);
        
            mapEditorMain.ChangeCellEditType(c);
        
    }


    public void OnNoneCellButton()
    {
        mapEditorMain.ChangeCellEditType(0);
    }
    public void OnBaseCellButton()
    {
        mapEditorMain.ChangeCellEditType(1);
    }


    public void OnConstructOK()
    {
        mapEditorMain.ConstructOK();
    }

    public void OnConstructCancel()
    {
        mapEditorMain.ConstructCancel();
    }
    
    public void OnLevelUp()
    {
        int iValue = mapEditorMain.LevelUp(editBldgidex, trEditBldg);
        // Only a positive returned level is written to the label; otherwise the label keeps its
        // old text.
        if (iValue > 0)
        {
            editLevelObj.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = iValue.ToString();
        }
    }
    public void OnLevelDown()
    {
        int iValue = mapEditorMain.LevelDown(editBldgidex, trEditBldg);
        if( iValue > 0)
        {
            editLevelObj.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = iValue.ToString();
        }
    }

    public void OnScaleUp()
    {
        float fScaleValue = mapEditorMain.ScaleUp(editBldgidex, trEditBldg);
        // The scale label is refreshed with whatever value ScaleUp returns.
        editLevelGroup.transform.FindChild("MoveRoot/ScaleEdit/ScaleLabel").GetComponent<UILabel>().text = fScaleValue.ToString("#.#");
    }

    public void OnScaleDown()
    {
        float fScaleValue =  mapEditorMain.ScaleDown(editBldgidex, trEditBldg);
        editLevelGroup.transform.FindChild("MoveRoot/ScaleEdit/ScaleLabel").GetComponent<UILabel>().text = fScaleValue.ToString("#.#");

    }
    public void OnDeleteObject()
    {
        mapEditorMain.DeleteObject(trEditBldg);
    }

    private enum TabType
    {
        Building = 0,
        Battle = 1,
        Deco = 2,
        Obstacle = 3
    }


    public void OnTabButton(GameObject buttonObj)
    {
        // Button names are compared with the enum names. A name that matches none keeps the
        // previous tab type, but that button still becomes the current tab and the list reloads.
        if (buttonObj.name == TabType.Building.ToString())
        {
            currentTabType = TabType.Building;
        }
        else if (buttonObj.name == TabType.Battle.ToString())
        {
            currentTabType = TabType.Battle;
        }
        else if (buttonObj.name == TabType.Deco.ToString())
        {
            currentTabType = TabType.Deco;
        }
        else if (buttonObj.name == TabType.Obstacle.ToString())
        {
            currentTabType = TabType.Obstacle;
        }

        if (beforeTab != null)
        {
            // The previous tab is enabled again and the chosen tab is disabled, so the current tab
            // cannot be clicked again.
            beforeTab.GetComponent<UIButton>().isEnabled = true;
        }
        buttonObj.GetComponent<UIButton>().isEnabled = false;

        beforeTab = buttonObj;

        ReloadData();
    }
}
