/*
 * Act-clear result check. SetData stores the user's stage index from before the battle. CheckOK is
 * true only when that index has grown and the battle's stage carries the highest stage number in
 * its act. Open shows the act's name, which it reaches through the battle's stage row.
 */
using UnityEngine;
using JalroRio;
using Global;

namespace UI_Result.Check
{
	public class Check_PVE : Check_Base
	{
		UILabel m_lblActName;
		int before_value;

		override public bool CheckOK()
		{
			bool result = false;

			int stage_idx = UserDataManager.Instance.users.Stage_IDX;

			if( stage_idx > before_value ) {
				int battleMap_IDX = JalroRio.GlobalBase<BattleManager>.Instance.stageIdx;
				TableStage.Data stage_data = SingletonBase<TableManager>.Instance.Get<TableStage>().GetData( battleMap_IDX );
				TableStageAct.Data act_data = SingletonBase<TableManager>.Instance.Get<TableStageAct>().GetData( stage_data.act_idx );
				var stageList = SingletonBase<TableManager>.Instance.Get<TableStage>().GetDataList( stage_data.act_idx );
				// Starting at -1 lets any stage number win, so with stages 1 to 10 the maximum is
				// 10 and only clearing stage 10 passes.
				int maxStageNum = -1;
				
				for(int i = 0; i < stageList.Count; ++i ) {
					if( stageList[ i ].stage_num > maxStageNum ) {
						maxStageNum = stageList[ i ].stage_num;
					}
				}
				if( maxStageNum == stage_data.stage_num ) {
					result = true;
				}
			}
			return result;
		}

		public override void SetData(params object[] args)
		{
			base.SetData( args );
			before_value = (int)args[ 0 ];
		}

		public override void Open()
		{
			base.Open();
			int battleMap_IDX = JalroRio.GlobalBase<BattleManager>.Instance.stageIdx;
			TableStage.Data stage_data = SingletonBase<TableManager>.Instance.Get<TableStage>().GetData( battleMap_IDX );
			TableStageAct.Data act_data = SingletonBase<TableManager>.Instance.Get<TableStageAct>().GetData( stage_data.act_idx );

			m_lblActName.text = act_data.name;
		}

        protected override void Init()
		{
			base.Init();
            // base.Open runs Init before Open writes the label, so lblActName is always found
            // before it is used.
            Transform tra_anim = transform.FindChild("Anim");
			m_lblActName = tra_anim.FindChild( "lblActName" ).GetComponent<UILabel>();
		}

		protected override void OnReset()
		{
			base.OnReset();
			if( AnimTrans != null ) {
				LeanTween.reset();
				LeanTween.init();
				Vector3 localPos = AnimTrans.localPosition;
				localPos.Set( AnimTrans.localPosition.x, 1000f, AnimTrans.localPosition.z );
			}
		}

		protected override void OnRelease()
		{
			m_lblActName = null;
			base.OnRelease();
		}
	}
} // namespace UI_Result.Check
