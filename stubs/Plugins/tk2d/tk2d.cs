// Small working version of 2D Toolkit written for this project: sprites and text meshes hold what the game sets; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	private Color m_color = Color.white;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public int SortingOrder { get; set; }

	public bool FlipX { get; set; }

	// The sprite the game last chose, by name (the atlas itself is art this build has not got).
	public tk2dSpriteDefinition CurrentSprite { get; private set; } = new tk2dSpriteDefinition();

	public void SetSprite(string spriteName)
	{
		// Any name is taken as it is, with no lookup in a sprite collection.
		CurrentSprite = new tk2dSpriteDefinition();
		CurrentSprite.name = spriteName;
	}
}

public class tk2dSpriteDefinition
{
	public string name = "";
}

public class tk2dTextMesh : MonoBehaviour
{
	private string m_text = "";

	public string text
	{
		get { return m_text; }
		set { m_text = value; }
	}
}

public class tk2dSpriteAnimationFrame
{
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];

	public tk2dSpriteAnimationFrame GetFrame(int frame)
	{
		return frames[frame];
	}
}

// Plays clips from the sprite's animation library. The prefabs' libraries are art that this build has not got, so no clip is
// ever found: GetClipByName gives null, Play of a name logs it and nothing plays, and the completion callbacks stay silent.
public class tk2dSpriteAnimator : MonoBehaviour
{
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	public tk2dSprite Sprite
	{
		get { return GetComponent<tk2dSprite>(); }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return null;
	}

	public void Play(string name)
	{
		Debug.LogWarning("tk2dSpriteAnimator: no clip named " + name);
	}

	public void PlayFromFrame(int frame)
	{
	}

	public void Stop()
	{
	}

	public bool IsPlaying(string name)
	{
		return false;
	}
}
