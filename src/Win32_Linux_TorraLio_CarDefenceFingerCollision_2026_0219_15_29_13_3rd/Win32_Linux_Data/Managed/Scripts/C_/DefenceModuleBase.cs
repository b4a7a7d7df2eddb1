/*
 * Resolves and caches the defence model for a module, searching this GameObject first and then its
 * parents; OnDestroy drops the cache.
 */
using UnityEngine;

public class DefenceModuleBase : MonoBehaviour
{
	private IDefenceModel _model;
	public IDefenceModel model
	{
		get
		{
			if( this._model == null )
			{
				this._model = this.gameObject.GetComponent<IDefenceModel>();
				if( this._model == null )
				{
					this._model = this.gameObject.GetComponentInParent<IDefenceModel>();
				}
			}

			return this._model;
		}
	}

	private void OnDestroy()
	{
		this._model = null;
	}
}
