/*
 * Extends the NGUI button so extra textures, sprites and labels follow its state with their own
 * colors. Each serialized target entry holds a widget, per-state colors and a normal/abnormal
 * flag. OnInit resets each valid entry to its normal color, and SetState retints the entries
 * through TweenColor whenever the button state changes. The SetTweenTarget*Normal methods switch
 * one widget between its normal and abnormal base color at once, and later state changes keep that
 * choice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TweenTargetTexture
{
	public UITexture texture;
	/// <summary>
	/// useAbnormal lets the entry switch to abnormalColor; isNormal picks normalColor or
	/// abnormalColor as the base color for state tints.
	/// </summary>
	public bool useAbnormal=false;
	public bool isNormal=true;
	
	public Color normalColor=Color.white;
	public Color abnormalColor=Color.white;
	public Color pressColor=Color.white;
	public Color disableColor=Color.gray;
}

[Serializable]
public class TweenTargetSprite
{
	public UISprite sprite;
	public bool useAbnormal=false;
	public bool isNormal=true;
	
	public Color normalColor=Color.white;
	public Color abnormalColor=Color.white;
	public Color pressColor=Color.white;
	public Color disableColor=Color.gray;
}

[Serializable]
public class TweenTargetLabel
{
	public UILabel label;
	public bool useAbnormal=false;
	public bool isNormal=true;
	
	public Color normalColor=Color.white;
	public Color abnormalColor=Color.white;
	public Color pressColor=Color.white;
	public Color disableColor=Color.gray;
}

public class UICustomButton : UIButton
{
	public List<TweenTargetTexture> listTweenTargetTexture=new List<TweenTargetTexture>();
	public List<TweenTargetSprite> listTweenTargetSprite=new List<TweenTargetSprite>();
	public List<TweenTargetLabel> listTweenTargetLabel=new List<TweenTargetLabel>();
	
	protected override void OnInit ()
	{
		base.OnInit();
		
		// An entry with a missing widget is only logged; a valid one is forced back to normal and
		// recolored at once.
		int cntTTT = listTweenTargetTexture.Count;
		for(int i=0;i<cntTTT;++i)
		{
			if(listTweenTargetTexture[i]==null)
			{
				IsNullError("listTweenTargetTexture");
			}
			else if(listTweenTargetTexture[i].texture==null)
			{
				IsNullError("listTweenTargetTexture");
			}
			else
			{
				listTweenTargetTexture[i].isNormal = true;
				listTweenTargetTexture[i].texture.color = listTweenTargetTexture[i].normalColor;
			}
		}
		int cntTTS = listTweenTargetSprite.Count;
		for(int i=0;i<cntTTS;++i)
		{
			if(listTweenTargetSprite[i]==null)
			{
				IsNullError("listTweenTargetSprite");
			}
			else if(listTweenTargetSprite[i].sprite==null)
			{
				IsNullError("listTweenTargetSprite");
			}
			else
			{
				listTweenTargetSprite[i].isNormal = true;
				listTweenTargetSprite[i].sprite.color = listTweenTargetSprite[i].normalColor;
			}
		}
		int cntTTL = listTweenTargetLabel.Count;
		for(int i=0;i<cntTTL;++i)
		{
			if(listTweenTargetLabel[i]==null)
			{
				IsNullError("listTweenTargetLabel");
			}
			else if(listTweenTargetLabel[i].label==null)
			{
				IsNullError("listTweenTargetLabel");
			}
			else
			{
				listTweenTargetLabel[i].isNormal = true;
				listTweenTargetLabel[i].label.color = listTweenTargetLabel[i].normalColor;
			}
		}
		
		// In play mode, Awake is called on a UICommonButton on the same object after the base
		// init.
		if(Application.isPlaying)
		{
			JalroRio.UICommonButton uiCommonBtn = GetComponent<JalroRio.UICommonButton>();
			if(uiCommonBtn != null)
			{
				uiCommonBtn.Awake();
			}
		}
	}
	
	private void IsNullError(string msg)
	{
		// Names the nearest UIBase parent in the log, else the nearest UIObjectBase, else just the
		// object name.
		JalroRio.UIBase uiBase = this.gameObject.GetComponentInParent<JalroRio.UIBase>();
		if(uiBase != null)
		{
			Debug.LogFormat ("{0} Null ! {1} {2}", msg, uiBase, gameObject.name);
		}
		else
		{
			JalroRio.UIObjectBase uiObjBase = this.gameObject.GetComponentInParent<JalroRio.UIObjectBase>();
			if(uiObjBase != null)
			{
				Debug.LogFormat ("{0} Null ! {1} {2}", msg, uiObjBase, gameObject.name);
			}
			else
			{
				Debug.LogFormat ("{0} Null ! {1} ", msg, gameObject.name);
			}
		}
	}
	
	public override void SetState (State state, bool immediate)
	{
		// The state is read before base.SetState changes mState, so colors are retweened only on a
		// real change.
		State prevState = mState;
		
		base.SetState(state, immediate);
		
		if(prevState != state)
		{
			UpdateTweenTargetColor(immediate);
		}
	}
	
	private void UpdateTweenTargetColor(bool instant)
	{
		for(int i=0;i<listTweenTargetTexture.Count;++i)
		{	
			// Starts from the base color; Pressed and Disabled replace it, while Hover and any
			// other state keep it.
			Color c = listTweenTargetTexture[i].isNormal ? listTweenTargetTexture[i].normalColor : listTweenTargetTexture[i].abnormalColor;
			switch(mState)
			{
			case State.Hover:
				break;
			case State.Pressed:
				c = listTweenTargetTexture[i].pressColor;
				break;
			case State.Disabled:
				c = listTweenTargetTexture[i].disableColor;
				break;
			default:
				break;
			}
			TweenColor tc = TweenColor.Begin(listTweenTargetTexture[i].texture.gameObject, duration, c);
			
			// An instant change snaps the tween to its target color and disables it, so no fade is
			// seen.
			if (instant && tc != null)
			{
				tc.value = tc.to;
				tc.enabled = false;
			}
		}
		
		for(int i=0, cnt = listTweenTargetSprite.Count;i<cnt;++i)
		{	
			Color c = listTweenTargetSprite[i].isNormal ? listTweenTargetSprite[i].normalColor : listTweenTargetSprite[i].abnormalColor;
			switch(mState)
			{
			case State.Hover:
				break;
			case State.Pressed:
				c = listTweenTargetSprite[i].pressColor;
				break;
			case State.Disabled:
				c = listTweenTargetSprite[i].disableColor;
				break;
			default:
				break;
			}
			TweenColor tc = TweenColor.Begin(listTweenTargetSprite[i].sprite.gameObject, duration, c);
			
			if (instant && tc != null)
			{
				tc.value = tc.to;
				tc.enabled = false;
			}
		}
		
		for(int i=0, cnt = listTweenTargetLabel.Count;i<cnt;++i)
		{	
			// Unlike textures and sprites, labels multiply the base color by the press or disable
			// color: white times (0.5, 0.5, 0.5, 1) gives (0.5, 0.5, 0.5, 1), and an abnormal base
			// of (1, 0, 0, 1) pressed the same way gives (0.5, 0, 0, 1).
			Color c = listTweenTargetLabel[i].isNormal ? listTweenTargetLabel[i].normalColor : listTweenTargetLabel[i].abnormalColor;
			switch(mState)
			{
			case State.Hover:
				break;
			case State.Pressed:
				c *= listTweenTargetLabel[i].pressColor;
				break;
			case State.Disabled:
				c *= listTweenTargetLabel[i].disableColor;
				break;
			default:
				break;
			}
			TweenColor tc = TweenColor.Begin(listTweenTargetLabel[i].label.gameObject, duration, c);
			
			if (instant && tc != null)
			{
				tc.value = tc.to;
				tc.enabled = false;
			}
		}
	}
	
	public void SetTweenTargetTextureNormal(UITexture texture, bool isNormal)
	{
		for(int i=0;i<listTweenTargetTexture.Count;++i)
		{
			if((listTweenTargetTexture[i].texture != null) && (listTweenTargetTexture[i].texture == texture))
			{
				// Only entries with useAbnormal honor isNormal; others are held at normal. The
				// color is set directly without a tween, and every entry matching the widget is
				// updated.
				if(listTweenTargetTexture[i].useAbnormal)
				{
					listTweenTargetTexture[i].isNormal = isNormal;
					listTweenTargetTexture[i].texture.color = isNormal ? listTweenTargetTexture[i].normalColor : listTweenTargetTexture[i].abnormalColor;
				}
				else
				{	
					listTweenTargetTexture[i].isNormal = true;
					listTweenTargetTexture[i].texture.color = listTweenTargetTexture[i].normalColor;
				}
			}
		}
	}
	
	public void SetTweenTargetSpriteNormal(UISprite sprite, bool isNormal)
	{
		for(int i=0, cnt = listTweenTargetSprite.Count;i<cnt;++i)
		{
			if((listTweenTargetSprite[i].sprite != null) && (listTweenTargetSprite[i].sprite == sprite))
			{
				// Same rule as for textures, applied to sprite entries.
				if(listTweenTargetSprite[i].useAbnormal)
				{
					listTweenTargetSprite[i].isNormal = isNormal;
					listTweenTargetSprite[i].sprite.color = isNormal ? listTweenTargetSprite[i].normalColor : listTweenTargetSprite[i].abnormalColor;
				}
				else
				{	
					listTweenTargetSprite[i].isNormal = true;
					listTweenTargetSprite[i].sprite.color = listTweenTargetSprite[i].normalColor;
				}
			}
		}
	}
	
	public void SetTweenTargetLabelNormal(UILabel label, bool isNormal)
	{
		for(int i=0, cnt = listTweenTargetLabel.Count;i<cnt;++i)
		{
			if((listTweenTargetLabel[i].label != null) && (listTweenTargetLabel[i].label == label))
			{
				// Same rule again for label entries; the direct color set here is replaced by the
				// next state tween, which starts from the chosen base.
				if(listTweenTargetLabel[i].useAbnormal)
				{
					listTweenTargetLabel[i].isNormal = isNormal;
					listTweenTargetLabel[i].label.color = isNormal ? listTweenTargetLabel[i].normalColor : listTweenTargetLabel[i].abnormalColor;
				}
				else
				{	
					listTweenTargetLabel[i].isNormal = true;
					listTweenTargetLabel[i].label.color = listTweenTargetLabel[i].normalColor;
				}
			}
		}
	}
}
