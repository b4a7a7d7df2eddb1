/*
 * Init reads a per-ten-thousand threshold from resourceKeep and finds the town hall; each update
 * compares the hall's HP ratio with it and, the first time the ratio is at or below it, switches
 * the model to ANIM.
 */
using UnityEngine;
using JalroRio;

public class DefenceModule_TownhallHP : DefenceModuleBase, IDefenceModule
{
	ObjectAttribute objectAttribute = null;
	ObjectBuilding obTownhall = null;
	float hpPer = 0f;
	bool isSearched = false;

	public void Init( ref ObjectAttribute objectAttribute )
	{
		this.objectAttribute = objectAttribute;

		// Example: resourceKeep 3000 gives 0.3, so the module fires at 30% HP or less.
		this.hpPer = objectAttribute.resourceKeep * 0.0001f;

		if( this.obTownhall == null )
		{
			this.obTownhall = SingletonBase<ObjectManager>.Instance.Get_TownHall();
		}

		this.isSearched = false;
	}
	public void Reset() { }

	public void UpdateModule()
	{
		if( this.isSearched == false )
		{
			if( ( float )this.obTownhall.Attr.HP.NowValue / ( float )this.obTownhall.Attr.HP_MAX.NowValue <= this.hpPer )
			{
				this.isSearched = true;
				this.model.SetState( DEFENCE_MODEL_STATE.ANIM );
			}
		}
	}

	public void Release() 
	{
		this.isSearched = false;

		this.obTownhall = null;

		Destroy( this );
	}
}
