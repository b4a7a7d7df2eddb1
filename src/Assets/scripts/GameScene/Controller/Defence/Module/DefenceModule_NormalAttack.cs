/*
 * Forwards each call of a defence attack module to every IDefenceShoot found in Awake, so one
 * tower can drive several shooters together. Release drops that array and destroys the component,
 * after which every call returns at once.
 */
using UnityEngine;
using Bowhead.Library.Context;

public class DefenceModule_NormalAttack : DefenceModuleBase, IDefenceAttackModule
{
	private IDefenceShoot[] shoots;

	void Awake()
	{
		// The lookup includes components on this object itself, not only on its children.
		shoots = transform.GetComponentsInChildren<IDefenceShoot>();
	}

#region IDefenceModule

	public void Init(ref ObjectAttribute objectAttribute)
	{
		if (shoots == null)
			return;
		
		for(int inx = 0; inx < shoots.Length; inx++)
		{
			shoots[inx].Init(ref objectAttribute);
		}
	}

	public void OnShoot(Transform messageReceiver, Transform target)
	{
		if (shoots == null)
			return;
		
		for(int inx = 0; inx < shoots.Length; inx++)
		{
			shoots[inx].OnShoot(messageReceiver, target);
		}
	}

	public void DieUnit(IUnitTargetInfomation trUnit)
	{
		if (shoots == null)
			return;
		
		for(int inx = 0; inx < shoots.Length; inx++)
		{
			shoots[inx].DieUnit(trUnit);
		}
	}

	public void ForceTarget(IUnitTargetInfomation trUnit)
	{
		if (shoots == null)
			return;
		
		for(int inx = 0; inx < shoots.Length; inx++)
		{
			shoots[inx].ForceTarget(trUnit);
		}
	}

	public void UpdateModule()
	{
		if (shoots == null)
			return;

		for (int inx = 0; inx < shoots.Length; inx++)
		{
			shoots[inx].UpdateShoot();
		}
	}

	public void Release()
	{
		shoots = null;
		Destroy(this);
	}

#endregion
}
