using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
	const string LevelCsv =
		"level,avatar_need_exp,avatar_need_lime,cnt1,gold1,cnt2,gold2,cnt3,gold3,cnt4,gold4,vip_need_exp\n" +
		"1,100,50,1,10,2,20,3,30,4,40,7\n" +
		"2,\"250\",80,5,50,6,60,7,70,8,80,9\n";

	[Fact]
	public void LevelTableIsLookedUpByLevel()
	{
		TableLevel table = new GameObject("TableLevel").AddComponent<TableLevel>();

		Assert.True(table.Load(LevelCsv));
		Assert.True(table.IsLoaded);
		TableLevel.Data two = table.GetData(2);
		Assert.Equal(250, two.avatar_need_exp);
		Assert.Equal(new[] { 5, 6, 7, 8 }, two.minion_need_cnt);
		Assert.Equal(new[] { 50, 60, 70, 80 }, two.minion_need_gold);
		Assert.Equal(9, two.vip_need_exp);
		Assert.Null(table.GetData(3));
	}

	[Fact]
	public void TableThatCannotBeReadIsNotLoaded()
	{
		TableLevel table = new GameObject("TableLevel").AddComponent<TableLevel>();

		Assert.False(table.Load(""));
		Assert.False(table.Load("level\n1\n1\n"));
		Assert.False(table.IsLoaded);
	}
}
