/// <summary>
/// Names of the building table's values, as the map editor sorts buildings into its tabs.
/// </summary>
public class TableData
{
	/// <summary>
	/// TableBuilding.Data.category, numbered as Global.DEF_BLDG_CATEGORY_* (0 town hall, 1 resource, 2 battle,
	/// 3 support, 4 deco, 5 obstacle, 6 random, 7 trap): the editor's Building tab holds 0, 1 and 3,
	/// Battle holds 2 and 7, Deco holds 4 and Obstacle holds 5.
	/// </summary>
	public enum Category
	{
		Main = 0,
		Obstacle_Start = 1,
		Crafting = 2,
		Obstacle_Complete = 3,
		Obstacle_Decoration = 4,
		Obstacle = 5,
		Obstacle_Crafting = 7,
	}
}
