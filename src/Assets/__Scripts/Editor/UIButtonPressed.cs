/*
 * Each frame, shows the child sprite "pressed" only while this object's NGUI button is in its
 * Pressed state; Start replaces both fields.
 */
using UnityEngine;

public class UIButtonPressed : MonoBehaviour
{
	public UIButton thisButton;
	public UISprite pressedTexture;
	
	void Start()
	{
		thisButton = transform.GetComponent<UIButton>();
		pressedTexture = transform.FindChild("pressed").GetComponent<UISprite>();
	}

	void Update()
	{
		if(thisButton == null) return;
		
		if(thisButton.state == UIButtonColor.State.Pressed)
		{
			pressedTexture.enabled = true;
		}
		else
		{
			pressedTexture.enabled = false;
		}
	}
}
