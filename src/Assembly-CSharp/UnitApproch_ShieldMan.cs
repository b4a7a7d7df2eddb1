/*
 * Prepares a hidden guard particle effect under a "blockParticle" child and shows it when
 * ContactPierce is called.
 */
using JalroRio;
using System;
using System.Collections;
using UnityEngine;

public class UnitApproch_ShieldMan : MonoBehaviour
{
	private ParticleSystem _blockParticle;

	private void Start()
	{
		this.StartCoroutine(this.LoadEffect());
	}

	/// <summary>
	/// Loads the effect from PatchManager when it holds the effect name, otherwise from
	/// ResourceLoader. All the work happens before the only yield, so it completes in the same
	/// frame as Start. In the Windows editor a ReApplyShaders component is added once.
	/// </summary>
	private IEnumerator LoadEffect()
	{
		string effName = "FX_Shieldman_Guard";
		GameObject effObj = null;
		if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
		{
			effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
			if (effObj != null && UnityEngine.Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
			{
				effObj.AddComponent<ReApplyShaders>();
			}
		}
		else
		{
			effObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effName);
		}
		if (effObj != null)
		{
			effObj.name = effName;
			this._blockParticle = effObj.GetComponent<ParticleSystem>();
		}
		GameObject blockParticleObj = new GameObject("blockParticle");
		blockParticleObj.transform.parent = base.transform;
		blockParticleObj.transform.localPosition = Vector3.zero;
		if (this._blockParticle != null)
		{
			this._blockParticle.transform.parent = blockParticleObj.transform;
			this._blockParticle.transform.localPosition = Vector3.zero;
			// The particle starts inactive. ContactPierce activates it, and nothing in this class
			// deactivates it again.
			this._blockParticle.gameObject.SetActive(false);
		}
		yield return null;
	}

	public void ContactPierce()
	{
		if (this._blockParticle != null)
		{
			this._blockParticle.gameObject.SetActive(true);
		}
	}

	private void OnDestroy()
	{
		if (this._blockParticle != null)
		{
			UnityEngine.Object.Destroy(this._blockParticle);
		}
		this._blockParticle = null;
	}
}
