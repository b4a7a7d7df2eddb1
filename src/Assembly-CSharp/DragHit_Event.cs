/*
 * Routes incoming damage, heals and drag-skill highlight calls for one object to its ObjectBase
 * and, when a "shape" child exists, to a child MessageTransfer. Two optional delegates can
 * intercept damage first. The sacrifice handler takes the hit entirely. The shield handler returns
 * how much damage gets through. Both delegates are cleared on disable, so callers must install
 * them again after each enable.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using JalroRio;
using UnityEngine;

public class DragHit_Event : MonoBehaviour
{
	public delegate void delegateSacrificeOnHit(int damage, Transform trBoom = null, bool isMultiBoom = false, bool isForce = false);
	public delegate ObscuredInt delegateShieldPct(int damage);
	public DragHit_Event.delegateSacrificeOnHit SacrifaiceOnHit;
	public DragHit_Event.delegateShieldPct defShieldOnHit;

	private MessageTransfer messageTransfer;
	private ObjectBase building;

	/// <summary>
	/// Both receivers are looked up once here. Either may stay null, and every forwarding method
	/// checks them for null.
	/// </summary>
	private void Awake()
	{
		this.building = base.transform.GetComponent<ObjectBase>();
		if (base.transform.FindChild("shape"))
		{
			this.messageTransfer = base.transform.GetComponentInChildren<MessageTransfer>();
		}
	}

	private void OnDisable()
	{
		// Clearing here keeps interceptors installed during one enabled period from affecting hits
		// after the object is enabled again.
		this.SacrifaiceOnHit = null;
		this.defShieldOnHit = null;
	}

	/// <summary>
	/// Priority is sacrifice, then shield, then direct damage, and the sacrifice path forwards to
	/// no receiver. Shield example: with 100 damage and a handler that returns 30, ObjectBase and
	/// MessageTransfer each get 30 and the shield is dropped. If the handler returns 0 or less,
	/// nothing is applied and the shield stays for the next hit.
	/// </summary>
	public void OnHIT(int damage, Transform trBoom = null, bool isMultiBoom = false)
	{
		if (this.SacrifaiceOnHit != null)
		{
			this.SacrifaiceOnHit(damage, trBoom, false, false);
		}
		else if (this.defShieldOnHit != null)
		{
			ObscuredInt obscuredInt = this.defShieldOnHit(damage);
			if ((int)obscuredInt > 0)
			{
				if (this.building != null)
				{
					this.building.OnHit((int)obscuredInt, null, false, false);
				}
				if (this.messageTransfer != null)
				{
					this.messageTransfer.OnHit((int)obscuredInt, trBoom, isMultiBoom);
				}
				this.defShieldOnHit = null;
			}
		}
		else
		{
			if (this.building != null)
			{
				this.building.OnHit(damage, null, false, false);
			}
			if (this.messageTransfer != null)
			{
				this.messageTransfer.OnHit(damage, trBoom, isMultiBoom);
			}
		}
	}

	/// <summary>
	/// Routes damage the same way as the other overload, with one step first. A Sample_Unit shooter
	/// that owns a BLOODHP expert skill is credited with the full incoming damage, before any
	/// sacrifice or shield reduction.
	/// </summary>
	public void OnHIT(ref IUnitTargetInfomation shooter, int damage, Transform trBoom = null, bool isMultiBoom = false)
	{
		if (shooter != null && shooter is Sample_Unit)
		{
			Sample_Unit sample_Unit = shooter as Sample_Unit;
			if (!object.ReferenceEquals(sample_Unit, null) && !object.ReferenceEquals(sample_Unit.DicExpertBases, null) && sample_Unit.DicExpertBases.ContainsKey(Global.MINION_ATTR_TYPE.BLOODHP))
			{
				(sample_Unit.DicExpertBases[Global.MINION_ATTR_TYPE.BLOODHP] as ExpertSkill_BloodAbsorb).OnHitBlood(damage);
			}
		}
		if (this.SacrifaiceOnHit != null)
		{
			this.SacrifaiceOnHit(damage, trBoom, false, false);
		}
		else if (this.defShieldOnHit != null)
		{
			ObscuredInt obscuredInt = this.defShieldOnHit(damage);
			if ((int)obscuredInt > 0)
			{
				if (this.building != null)
				{
					this.building.OnHit((int)obscuredInt, null, false, false);
				}
				if (this.messageTransfer != null)
				{
					this.messageTransfer.OnHit((int)obscuredInt, trBoom, isMultiBoom);
				}
				this.defShieldOnHit = null;
			}
		}
		else
		{
			if (this.building != null)
			{
				this.building.OnHit(damage, null, false, false);
			}
			if (this.messageTransfer != null)
			{
				this.messageTransfer.OnHit(damage, trBoom, isMultiBoom);
			}
		}
	}

	public void OnHeal(int heal)
	{
		if (this.messageTransfer != null)
		{
			this.messageTransfer.OnHeal(heal);
		}
	}

	public void DragSkill_InBounds(UnityEngine.Color color)
	{
		if (this.building != null)
		{
			this.building.DragSkill_InBounds(color);
		}
		if (this.messageTransfer != null)
		{
			// Requires the MessageTransfer's parent to hold a Sample_Unit whose hit display
			// receives the tint.
			this.messageTransfer.transform.parent.GetComponent<Sample_Unit>().GetUnitHit.Set_DragSkillColor(color);
		}
	}

	public void DragSkill_OutBounds(UnityEngine.Color color)
	{
		if (this.building != null)
		{
			this.building.DragSkill_OutBounds();
		}
		if (this.messageTransfer != null)
		{
			this.messageTransfer.transform.parent.GetComponent<Sample_Unit>().GetUnitHit.Clear();
		}
	}
}
