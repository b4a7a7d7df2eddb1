/*
 * Makes every Animator on this object and its children run on unscaled time from Start, so they
 * ignore Time.timeScale, and restores normal updating in OnDestroy.
 */
using UnityEngine;

public class UnscaleTimeAnimators : MonoBehaviour
{
	#region fields
	Animator [] animators;
	#endregion
	

	#region constructor
	/// <summary>
	/// Constructor
	/// </summary>
	public UnscaleTimeAnimators()
	{
	}
	#endregion
	
	#region MonoBehavior functions
	void Awake() 
	{
		animators = gameObject.GetComponentsInChildren<Animator>();
	}

	void Start()
	{
		for (int i = 0; i < animators.Length ; i++) {
			animators[i].updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < animators.Length ; i++) {
			animators[i].updateMode = AnimatorUpdateMode.Normal;
		}
	}

	/// <summary>
	/// Destroying only this component runs OnDestroy, which returns the animators to normal
	/// updating.
	/// </summary>
	void OnDespawned()
	{
		Destroy(this);
	}

	#endregion 
}
