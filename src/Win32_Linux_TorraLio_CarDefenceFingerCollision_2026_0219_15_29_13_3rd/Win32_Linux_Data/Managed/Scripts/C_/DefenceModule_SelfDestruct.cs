/*
 * When the defence is destroyed, damages the Sample_Unit found in the parents of each collider on
 * the controller's target layer within radius of the controller's position.
 */
using UnityEngine;

public class DefenceModule_SelfDestruct : DefenceModuleBase, IDefenceDestroyModule
{
	[Header( "폭발 반경" )]
	public float radius;
	[Header( "폭발 데미지" )]
	public int Damage;

	public void Init( ref ObjectAttribute objectAttribute ) { }

	public void OnDefenceDestroy()
	{
		Vector3 exponsionPosition = this.model.defenceController.tr.position;
		// TargetLayer is a layer index shifted into a bit mask, so layer 9 gives 512.
		Collider[] colliders = Physics.OverlapSphere( exponsionPosition, this.radius, 1 << this.model.defenceController.TargetLayer );
		for( int i = 0; i < colliders.Length; ++i )
		{
			Sample_Unit sample_unit = colliders[i].GetComponentInParent<Sample_Unit>();
			if( sample_unit != null )
			{
				sample_unit.OnHit( this.Damage, this.transform, true, false );
			}
		}
	}

	public void Release() { }
	public void UpdateModule() { }
}
