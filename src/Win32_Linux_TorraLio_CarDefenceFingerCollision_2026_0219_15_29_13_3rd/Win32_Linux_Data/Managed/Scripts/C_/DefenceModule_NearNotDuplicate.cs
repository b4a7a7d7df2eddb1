/*
 * Each update keeps the model's current target while it still passes CheckTargeting; otherwise it
 * picks the nearest valid target that CheckDuplicateTarget does not report as taken for this
 * model, and switches the model to ANIM when one is found.
 */
using UnityEngine;

public class DefenceModule_NearNotDuplicate : DefenceModuleBase, IDefenceModule
{
	public void Init( ref ObjectAttribute objectAttribute ) { }
	public void Reset() { }

	public void UpdateModule()
	{
		if( this.model.defenceController.listTarget.Count <= 0 ) return;
		if( this.model.defenceController.CheckTargeting( this.model.target ) ) return;

		float cacheRange = float.MaxValue;
		this.model.target = null;

		int count = this.model.defenceController.listTarget.Count;
		IUnitTargetInfomation targetInfo = null;
		for( int i = 0; i < count; ++i )
		{
			bool isTargeting = this.model.defenceController.CheckTargeting( this.model.defenceController.listTarget[i] );
			if( isTargeting )
			{
				if( this.model.defenceController.CheckDuplicateTarget( this.model, this.model.defenceController.listTarget[i] ) == false )
				{
					float tempRange = ( this.model.defenceController.listTarget[i].trs.position - this.transform.position ).magnitude;
					// Strict comparison keeps the earlier entry on ties: distances 5, 3, 3 select
					// index 1.
					if( cacheRange > tempRange )
					{
						cacheRange = tempRange;
						targetInfo = this.model.defenceController.listTarget[i];
					}
				}
			}
		}

		// Stays null when no entry qualifies, so the model's state is left unchanged.
		this.model.target = targetInfo;

		if( this.model.defenceController.CheckTargeting( this.model.target ) )
		{
			this.model.SetState( DEFENCE_MODEL_STATE.ANIM );
		}
	}

	public void Release()
	{
		Destroy( this );
	}
}
