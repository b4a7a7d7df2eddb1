/*
 * Shows short floating system messages through a HUD text component, formatting the text with its
 * arguments before printing.
 */
using UnityEngine;
using JalroRio;

public class UISystemMessage : UIBase
{
	public static UISystemMessage Instance = null;
	public UIHUDText hudText;
	public Color textColor;

	public static void ShowText(string text, params object[] args)
	{
		// Nothing is printed when the UI manager has no instance of this screen.
		UISystemMessage systemMessage = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
		if(systemMessage != null)
			systemMessage.PrintText(string.Format(text, args));
	}

	public static void ShowText(int text_key, params object[] args)
	{
		// Looks the key up in the string table, then formats the result as above.
		ShowText(GlobalFunction.GetString(text_key), args);
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);
	}

	public void PrintText(string text)
	{
		hudText.Add(text, textColor, 0f, 1f);
	}

	public void Clear()
	{
		hudText.DeleteAll();
	}
}
