/*
 * Plays a short recoil tween on a weapon mesh when it fires. Start records the resting world
 * position and picks the weapon kind from substrings of the object's name. Play then snaps back to
 * that position, cancels running tweens and starts that kind's two-step move out and back. A kind
 * left at NONE plays nothing.
 */
using System;
using UnityEngine;
using JalroRio;

public class DefenceModule_SelectAnimation :  MonoBehaviour
{
	public enum WEAPONNAME
	{
		NONE,
		CANNON,
		BIG_CANNON,
		FURY,
		EHS,
		COR,
		ICE,
		GATLING,
	}

	public WEAPONNAME WeaponName = WEAPONNAME.NONE;
	
	private Vector3 oriVector3;
	public float recoilValue = 0.3f;
	
	void Start()
	{
		oriVector3 = transform.position;
		// Checks run in order and the first match wins. GATLING is never chosen from the name, and
		// a kind set beforehand stays only when no substring matches.
		if(name.Contains("bigcannon")) WeaponName = WEAPONNAME.BIG_CANNON;
		else if(name.Contains("canon")) WeaponName = WEAPONNAME.CANNON;
		else if(name.Contains("fury")) WeaponName = WEAPONNAME.FURY;
		else if(name.Contains("cor")) WeaponName = WEAPONNAME.COR;
		else if(name.Contains("ehs")) WeaponName = WEAPONNAME.EHS;
		else if(name.Contains("cbtower")) WeaponName = WEAPONNAME.CANNON;
		else if(name.Contains("ice")) WeaponName = WEAPONNAME.ICE;
	}
	
	public void Play()
	{
		// Restoring the rest pose and cancelling first lets a new shot restart the recoil cleanly,
		// even in the middle of a tween.
		transform.position = oriVector3;
		LeanTween.cancel(gameObject);
		
		switch(WeaponName)
		{
		case WEAPONNAME.CANNON:
			Cannon(WeaponName);
			break;
		case WEAPONNAME.BIG_CANNON:
			Big_Cannon();
			break;
		case WEAPONNAME.FURY:
			Fury();
			break;
		case WEAPONNAME.EHS:
			EHS();
			break;
		case WEAPONNAME.COR:
			COR();
			break;
		case WEAPONNAME.ICE:
			ICE();
			break;
		case WEAPONNAME.GATLING:
			// This overwrites the public recoil value for all later shots.
			recoilValue = 0.05f;
			GATLING();
			break;
		}
	}
	
	private void Big_Cannon()
	{
		// moveY sets an absolute world height, so the barrel drops to y = -0.2 in 0.15 s whatever
		// its resting height, then returns in 0.3 s.
		LeanTween.moveY(gameObject, -0.2f, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.3f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void Cannon(WEAPONNAME _name)
	{
		// Pushes back along the facing by recoilValue: a facing of (0,0,1), a rest point of
		// (0,0,0) and a value of 0.3 give (0,0,-0.3). It gets there in 0.15 s, then takes 0.4 s to
		// return.
		Vector3 newPosition = (transform.forward*recoilValue*-1f)+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.4f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void Fury()
	{
		Vector3 newPosition = (transform.forward*recoilValue*-1f)+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.4f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void EHS()
	{
		Vector3 newPosition = (transform.forward*recoilValue*-1f)+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.4f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void COR()
	{
		Vector3 newPosition = (transform.forward*recoilValue*-1f)+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.4f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void ICE()
	{
		Vector3 newPosition = (transform.forward*recoilValue*-1f)+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.15f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.4f).setEase(LeanTweenType.easeInQuad);
		});
	}
	
	private void GATLING()
	{
		// Shakes diagonally along up plus right instead of backward, taking 0.1 s each way.
		Vector3 newPosition = transform.up*recoilValue+transform.right*recoilValue+oriVector3;
		LeanTween.move(gameObject, newPosition, 0.1f).setEase(LeanTweenType.easeOutQuint).setOnComplete(()=>
		{
			LeanTween.move(gameObject, oriVector3, 0.1f).setEase(LeanTweenType.easeInQuad);
		});
	}

}
