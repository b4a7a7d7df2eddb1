/*
 * Holds state shared by tower shooters: a cached transform, the owning defence module found up the
 * parent chain on first use, the current shoot state, and a target layer read once from the
 * defence controller, where -1 means it has not been read yet.
 */
using GameSceneData;
using UnityEngine;
using Bowhead.Library.Context.Unity;


public class DefenceShootBase : MonoBehaviour
{
	[Header("[ Attack Anim과 Effect Delay ]")]
	public float animEffectShootDelay;

	private Transform _tr;
	public Transform tr { get { if (_tr == null) _tr = transform; return _tr; } }

	private IDefenceModule _mode;

	protected IDefenceModule mode
	{
		get
		{
			if (_mode == null)
				_mode = gameObject.GetComponentInParent<IDefenceModule>();
			return _mode;
		}
	}

	protected DEFENCE_SHOOT_STATE _state;

	public DEFENCE_SHOOT_STATE state
	{
		get { return _state; }
	}

	private int targetlayer = -1;

	protected int TargetLayer
	{
		get
		{
			if (targetlayer == -1)
			{
				targetlayer = mode.model.defenceController.TargetLayer;
			}
			
			return targetlayer;
		}
		set { targetlayer = value; }
	}
}
