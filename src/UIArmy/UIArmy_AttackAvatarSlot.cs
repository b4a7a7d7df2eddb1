/*
 * Adds the attack view's extras to an avatar slot. After the base reset, it shows the attribute
 * icon for units whose attr_battle_type is A and collects skills that carry a SKILL condition
 * targeting UNIT. Their icons are then built through UpdateUIFinish.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UIArmy
{
	public class UIArmy_AttackAvatarSlot : UIArmy_AvatarSlot
	{
		protected override void UpdateUI()
		{
			base.UpdateUI();

			TableUnit.Data table_data = JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnit >().GetData( Data );

			if( table_data.attr_battle_type == "A" )
			{
				SetAttrData( true );
			}
			
			TableUnitSkill			table_skill		= JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
			List<TableUnitSkill.Data>	table_skill_data = table_skill.GetDataByUnitIdx( Data );
			
			TableConditionList tableCondition = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();

			for( int i = 0; i < table_skill_data.Count; ++i )
			{
				if( table_skill_data[i].unit_skill_buff_idx != null )
				{
					for( int j = 0; j < table_skill_data[i].unit_skill_buff_idx.Length; ++j )
					{
						TableConditionList.Data tableConditionData = tableCondition.GetData( table_skill_data[i].unit_skill_buff_idx[j] );

						if( tableConditionData != null )
						{
							if( tableConditionData.conditionSubType.Equals( "SKILL" ) == true
							   && tableConditionData.conditionTargetType.Equals( "UNIT" ) == true )
							{
								AddSkillIdx( table_skill_data[i].idx );
								// One match is enough; the break keeps a skill from being added
								// once per matching buff.
								break;
							}
						}
					}
				}
			}
			
			UpdateUIFinish();
		}
	}
}
