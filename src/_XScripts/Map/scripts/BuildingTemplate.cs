/*
 * A map-editor list entry for one building table row. SetData shows the row's thumbnail, index and
 * name, resets both counts, then calls UpdateCount, which compares how many of that building exist
 * with the cap for the current town hall level and colors the labels. A click spawns the building
 * through the editor unless town hall mode is on and the cap is reached. The click check uses the
 * counts from the most recent UpdateCount call.
 */
using UnityEngine;

public class BuildingTemplate : MonoBehaviour
{
#region Window Components
    public UILabel indexLabel;
    public UISprite thumbSprite;
    public UILabel nameLabel;
    public UILabel countLabel;
#endregion

    private MapEditorMain mapEditorMain;
    private TableBuilding.Data buildingData;
    private BoxCollider collider;

    private int nowCount;
    private int maxCount;

    void Awake()
    {
        this.collider = GetComponent<BoxCollider>();
    }

    public void SetData(MapEditorMain mapEditorMain, TableBuilding.Data buildingData)
    {
        this.mapEditorMain = mapEditorMain;
        this.buildingData = buildingData;

        this.thumbSprite.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(buildingData.atlas);
        this.thumbSprite.spriteName = buildingData.sprite_name;

        this.indexLabel.text = buildingData.idx.ToString();
        this.nameLabel.text = buildingData.name;

        this.nowCount = 0;
        this.maxCount = 0;

        UpdateCount();
    }

    void OnClick()
    {
        // Tiles and non-town-hall mode skip the cap. Otherwise 2 of 3 spawns and 3 of 3 does not.
        if ((eBuildingType)this.buildingData.bldg_type == eBuildingType.TILE || !mapEditorMain.townHallMode || this.nowCount < this.maxCount) // 본진인 경우에는 제한이 필요하다.
            mapEditorMain.SpawnBuilding(this.buildingData.idx);
    }

    public void UpdateCount()
    {
		this.nowCount = JalroRio.SingletonBase<ObjectManager>.Instance.GetObjectCount(buildingData.idx);

        ObjectBuilding objectTownHall = JalroRio.SingletonBase<ObjectManager>.Instance.Get_TownHall();
        // With no town hall, maxCount is not recomputed and stays at its previous value, which is
        // 0 right after SetData.
        if (objectTownHall != null)
        {
            this.maxCount = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuildingCnt>().GetCnt(objectTownHall.Level, buildingData.group_idx);
        }

        // No text is shown for tiles or when no cap applies.
        if ((eBuildingType)this.buildingData.bldg_type == eBuildingType.TILE || this.maxCount <= 0)
        {
            this.countLabel.text = string.Empty;    
        }
        else
        {
            this.countLabel.text = string.Format("{0}/{1}", this.nowCount, this.maxCount);
        }

        if (this.maxCount > 0)
            this.indexLabel.color = Color.white;
        else
            this.indexLabel.color = Color.red;

        // A count of 4 against a cap of 3 shows red, and 3 of 3 shows green.
        if (this.nowCount > this.maxCount)
            this.countLabel.color = Color.red;
        else if (this.nowCount == this.maxCount)
            this.countLabel.color = Color.green;
        else
            this.countLabel.color = Color.white;
    }
}
