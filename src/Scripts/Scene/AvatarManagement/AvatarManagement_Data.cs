/*
 * The constructor keeps the unit index and fills the fields through UpdateData, which is public,
 * so rerunning it rereads the user's avatar level and the tables into the same object. Stats grow
 * linearly with the level, and the strings come from UITool formatting of the unit row and its
 * first skill.
 */
using JalroRio;

// One avatar of the avatar management list: the values Mode_AvatarSelect shows, worked out from the tables and the user's avatar.
public class AvatarManagement_Data
{
	public int idx;
	public int level;
	public string atkType;
	public string ap;
	public string range;
	public string atkspeed;
	public string movespeed;
	public int max_hp;
	public int[] skills = new int[4];

	public AvatarManagement_Data(int unitIdx)
	{
		idx = unitIdx;
		UpdateData();
	}

	public void UpdateData()
	{
		UserDataManager user = GlobalBase<UserDataManager>.Instance;
		// An avatar the user does not own, or a missing avatar dictionary, counts as level 1,
		// which yields the base table stats.
		level = 1;
		if (user.users_avatars != null && user.users_avatars.ContainsKey(idx))
		{
			level = user.users_avatars[idx].Unit_Level;
		}

		TableUnit.Data unit = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(idx);
		if (unit == null)
		{
			// An unknown unit leaves every field as it was: defaults on the first call, the
			// previous values on a rerun.
			return;
		}
		TableUnitSkill.Data attack = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(unit.skill_idx[0]);

		// Growth applies per level above 1: hp 100 with hp_increase 10 at level 3 gives 100 + 2 ×
		// 10 = 120, and ap scales the same way before formatting.
		max_hp = unit.hp + (level - 1) * unit.hp_increase;
		ap = UITool.GetDamageString(unit.ap + (level - 1) * unit.ap_increase);
		atkType = UITool.GetAttackTypeString(attack);
		range = UITool.GetAttackRangeString(attack, 0f);
		atkspeed = UITool.GetAttackSpeedString(attack, 0f);
		movespeed = UITool.GetMoveSpeedString(unit, 0f);

		// skill_idx[0] is the attack read above, and skills takes entries 1 to 4, so the unit row
		// needs at least five skill indexes.
		for (int i = 0; i < skills.Length; ++i)
		{
			skills[i] = unit.skill_idx[i + 1];
		}
	}
}
