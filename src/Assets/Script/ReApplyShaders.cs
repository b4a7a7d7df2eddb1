/*
 * Exposes inspector arrays of renderers, materials and shader names.
 */
using UnityEngine;

public class ReApplyShaders : MonoBehaviour {
	
	public Renderer[] renderers;
	public Material[] materials;
	public string[]shaders;
	
	void Awake()
	{
	}
	
	void Start () 
	{
	}
	
	public void ReApply()
	{
	}
}
