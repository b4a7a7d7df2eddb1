/*
 * Clan war result check. SetData takes the earlier value and the earlier max stage as two ints.
 * CheckOK reports a change only when the war is on its last stage and the clan war user's max
 * stage differs from the stored one.
 */
using UnityEngine;
using Global;

namespace UI_Result.Check
{
	public class Check_CVC : Check_Base
	{
		UILabel lblTitleMsg;
		UILabel lblMessage;

		int before_value;
		int before_max_value;


		override public bool CheckOK()
		{
			bool result = false;

			if( Clan.ClanFunction.GetWar_IsLastStage() ) {
				int now_max_stage = JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.MaxStage;
				result = ( before_max_value != now_max_stage );
			}

			return result;
		}

		public override void SetData(params object[] args)
		{
			base.SetData( args );
			before_value = (int)args[ 0 ];
			before_max_value = (int)args[ 1 ];
		}

		public override void Open()
		{
			base.Open();
		}

		protected override void OnReset()
		{
			base.OnReset();
			if( AnimTrans != null ) {
				// LeanTween is restarted globally, then Anim is collapsed to zero scale, ready to
				// be tweened in.
				LeanTween.reset();
				LeanTween.init();
				AnimTrans.localScale = Vector3.zero;
			}
		}

		protected override void OnRelease()
		{
			before_value = before_max_value = -1;
			base.OnRelease();
		}
	}
} // namespace UI_Result.Check
