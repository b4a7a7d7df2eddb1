/*
 * When the defence is destroyed, passes int.MaxValue as damage to the controller's own object; the
 * other hooks are empty.
 */
using UnityEngine;
using JalroRio;

public class DefenceModule_Mine : DefenceModuleBase, IDefenceDestroyModule
{
	public void Init( ref ObjectAttribute objectAttribute ) { }

	public void OnDefenceDestroy()
	{
		this.model.defenceController.objectBase.OnHit( int.MaxValue, null, false, true );
	}

	public void Release() { }
	public void UpdateModule() { }
}
