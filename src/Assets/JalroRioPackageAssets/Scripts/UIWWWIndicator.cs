/*
 * Shows a loading indicator panel whose icon appears only after 0.75 seconds of being active, so
 * requests that end sooner close it before the icon shows. Deactivate stops the pending delay and
 * hides the icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using JalroRio;


public class UIWWWIndicator : UIBase {
	public GameObject			icon;

	private IEnumerator			indicatorCoroutine;

	void Awake()
	{
		icon 		= transform.FindChild("Icon").gameObject;
	}

	// Use this for initialization
	void Start () {
		icon.gameObject.SetActive( false );
	}
	
	// Update is called once per frame
	void Update () {	
	}

	internal override void Activate( params object[] args )
	{
		icon.SetActive(false);
		base.Activate(args);

		// The handle is kept so Deactivate can stop the delay before it reveals the icon.
		indicatorCoroutine = StartIndicator();
		StartCoroutine(indicatorCoroutine);
	}

	public IEnumerator StartIndicator()
	{
		yield return YieldInsturctionCache.WaitForSeconds( 0.75f );
		icon.SetActive(true);
		yield return null;
	}

	internal override void Deactivate( )
	{
		if (indicatorCoroutine != null)
		{
			StopCoroutine(indicatorCoroutine);
			indicatorCoroutine = null;
		}
		icon.SetActive(false);
		base.Deactivate( );
	}
}
