/*
 * Attack record row that adds a revenge mark, shown only when battle_mode is exactly "R", and
 * marks itself as a non-defence row for the shared base.
 */
namespace UIBattleRecord.List
{
	using UnityEngine;

	public class UIBattleRecord_SlotAttack : UIBattleRecord_SlotBase
	{
		private GameObject 	revengeMark;

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				revengeMark	= JalroRio.UITool.FindGameObject(transform, "data/Revenge");

				isDefence	= false;
			}
		}

		protected override void UpdateUI()
		{
			base.UpdateUI();

			revengeMark.SetActive(this.Data.battle_mode.Equals("R"));
		}

		public override void Release ()
		{
            base.Release();

            revengeMark = null;
        }
    }
}
