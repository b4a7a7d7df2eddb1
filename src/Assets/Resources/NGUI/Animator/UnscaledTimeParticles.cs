/*
 * Each frame advances every ParticleSystem on this object and its children by real elapsed time,
 * so effects keep playing when Time.timeScale is slowed or zero.
 */
using UnityEngine;

public class UnscaledTimeParticles : MonoBehaviour
{
	#region fields
	ParticleSystem [] particleSystems;
	#endregion
	

	#region constructor
	/// <summary>
	/// Constructor
	/// </summary>
	public UnscaledTimeParticles()
	{
	}
	#endregion
	
	#region MonoBehavior functions
	void Awake() 
	{
		// Collected once in Awake; particle systems added later are not advanced.
		particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
	}

	void OnDespawned()
	{
		Destroy(this);
	}

	void Update() 
	{
		for (int i = 0; i < particleSystems.Length ; i++) {
			particleSystems[i].Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
	#endregion 
}
