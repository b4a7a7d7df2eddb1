/*
 * Toggles a set of sprites and objects together: SetActivate passes the inverse of its flag to
 * each sprite's GrayScale and each object's SetActive, and Start calls it with true.
 */
using UnityEngine;

public class UICustomActivate : MonoBehaviour
{
	public UISprite[] GrayScaleSprites = null;
	public GameObject[] ActivateObjects = null;
	
	public UICustomActivate()
	{}
	
	void Start()
	{
		SetActivate(true);
	}
	
	public void SetActivate(bool flag)
	{
		if(GrayScaleSprites != null)
		{
			for(int i=0; i<GrayScaleSprites.Length; ++i)
			{
				GrayScaleSprites[i].GrayScale(!flag);
			}
		}

		if(ActivateObjects != null)
		{
			for(int i=0; i<ActivateObjects.Length; ++i)
			{
				ActivateObjects[i].SetActive(!flag);
			}
		}
	}
}
