/*
 * Holds one construction-shop entry: its price, sale flag and counts, plus the shop, building and
 * level-0 table rows. UpdateData resolves these rows in sequence from idx, and each lookup feeds
 * the next.
 */
using UnityEngine;

public class ConstructItemData
{
	public int idx;

	// 상점 데이터
	public int price;
	public Global.EDEF_CASH_TYPE cash_type;
	public bool isSale;

	public TableShop.Data shopData;

	public TableBuilding.Data buildingData;
	public TableBuildingLevel.Data buildingLevelData;

	public int nowCnt;
	public int maxCnt;
	
	public int nextMaxCntTownhallLevel;

	public int needBldgNowCnt;

	public void UpdateData(ref TableShop tableShop, ref TableBuilding tableBuilding, ref TableBuildingLevel tableBuildingLevel)
	{
		shopData = tableShop.GetData(idx);
		buildingData = tableBuilding.GetData(shopData.table_idx);
		buildingLevelData = tableBuildingLevel.GetData(buildingData.idx, 0);		// 건설은 0레벨
	}
}
