// Small working version of NGUI's widgets, written for this project: they hold what the game sets (text, sprite, colour, size, depth); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the state the game sets on widgets, sprites, labels, textures and panels, and derives only
/// world corners and a panel's clip region. World corners come from the pivot and size, or, for a
/// panel, from the clip range plus the clip offset. All size changes go through SetDimensions,
/// which calls onChange only when the size really differs. A panel's ConstrainTargetToBounds moves
/// a target by the offset that brings its bounds back into the clip region.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	// One side's anchor: a share (relative) of the target's side plus pixels (absolute).
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public void Set(Transform target, float relative, int absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = absolute;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = transform;
			}
			return mTrans;
		}
	}

	public abstract float alpha { get; set; }

	public abstract Vector3[] worldCorners { get; }

	// Anchors are kept but not resolved: there is no screen to lay the widgets out on.
	public void SetAnchor(float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		SetAnchor(cachedTransform.parent != null ? cachedTransform.parent.gameObject : null, left, leftOffset, bottom, bottomOffset, right, rightOffset, top, topOffset);
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, left, leftOffset);
		rightAnchor.Set(t, right, rightOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		topAnchor.Set(t, top, topOffset);
	}

	public void ResetAnchors()
	{
	}

	public void UpdateAnchors()
	{
	}
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	public delegate void OnDimensionsChanged();

	public OnDimensionsChanged onChange;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = UIPanel.Find(cachedTransform);
			}
			return mPanel;
		}
	}

	// Corners in world space: bottom-left, top-left, top-right, bottom-right, as NGUI orders them.
	public override Vector3[] worldCorners
	{
		get
		{
			Vector2 po = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			Transform t = cachedTransform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	/// <summary>
	/// In this stub the size is stored exactly as given, with no minimum and with keepAspectRatio
	/// and aspectRatio ignored, whereas NGUI clamps the size to the widget's minimum and keeps the
	/// aspect ratio.
	/// </summary>
	public void SetDimensions(int w, int h)
	{
		if (w == mWidth && h == mHeight)
		{
			return;
		}
		mWidth = w;
		mHeight = h;
		if (onChange != null)
		{
			onChange();
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}

	/// <summary>
	/// In this stub the body is empty, so a widget's BoxCollider keeps its size, whereas NGUI fits
	/// the collider to the widget.
	/// </summary>
	public void ResizeCollider()
	{
	}

	// Nothing is drawn, so no widget has a draw call.
	public UIDrawCall drawCall
	{
		get { return null; }
	}
}

public class UIDrawCall : MonoBehaviour
{
	public Material dynamicMaterial;
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { mFillDirection = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public Flip flip
	{
		get { return mFlip; }
		set { mFlip = value; }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";
	bool mGray;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public void GrayScale(bool gray = true)
	{
		mGray = gray;
	}

	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp != null && sp.width > 0 && sp.height > 0 && (mType == Type.Simple || mType == Type.Filled))
		{
			SetDimensions(sp.width, sp.height);
		}
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;
	[SerializeField] Vector4 mBorder = Vector4.zero;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	// Sliced border sizes: left, bottom, right, top.
	public Vector4 border
	{
		get { return mBorder; }
		set { mBorder = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null && mType == Type.Simple)
		{
			SetDimensions(mTexture.width, mTexture.height);
		}
	}
}

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	public int overflowWidth;
	public int maxLineCount;
	public bool useFloatSpacing;
	public float floatSpacingX;
	public float floatSpacingY;
	public int spacingX;
	public int spacingY;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	// No wrapping or shrinking is done, so what would be printed is the text itself.
	public string processedText
	{
		get { return mText; }
	}

	// Without a font the text is taken to fill the label's own area.
	public Vector2 printedSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public int defaultFontSize
	{
		get { return mFontSize; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}
}

[Serializable]
public class UISpriteData
{
	public string name = "";
	public int width;
	public int height;
	public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return string.IsNullOrEmpty(name) ? null : mSprites.Find(s => s.name == name);
	}
}

public class UIPanel : UIRect
{
	public enum RenderQueue
	{
		Automatic,
		StartAt,
		Explicit,
	}

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector2 mClipOffset;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
			Transform t = cachedTransform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	// Nearest panel at or above t.
	public static UIPanel Find(Transform t)
	{
		return NGUITools.FindInParents<UIPanel>(t);
	}

	// Moves the target back inside the clipping rectangle; returns whether it had to move.
	public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
	{
		Vector4 r = finalClipRegion;
		Vector2 min = new Vector2(r.x - r.z * 0.5f, r.y - r.w * 0.5f);
		Vector2 max = new Vector2(r.x + r.z * 0.5f, r.y + r.w * 0.5f);
		Vector3 offset = Vector3.zero;
		offset.x = ConstrainAxis(targetBounds.min.x, targetBounds.max.x, min.x, max.x);
		offset.y = ConstrainAxis(targetBounds.min.y, targetBounds.max.y, min.y, max.y);
		if (offset.sqrMagnitude <= 0f)
		{
			return false;
		}
		target.localPosition += offset;
		targetBounds.center += offset;
		return true;
	}

	static float ConstrainAxis(float contentMin, float contentMax, float areaMin, float areaMax)
	{
		if (contentMax - contentMin > areaMax - areaMin)
		{
			return contentMin > areaMin ? areaMin - contentMin : (contentMax < areaMax ? areaMax - contentMax : 0f);
		}
		return contentMin < areaMin ? areaMin - contentMin : (contentMax > areaMax ? areaMax - contentMax : 0f);
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
}

// Add-on widget that puts a plain Unity renderer (a particle system) among the NGUI widgets by depth.
public class UIUnityRenderer : UIWidget
{
}

// Add-on that counts the draw calls of a panel; nothing is drawn, so it stays at what was set.
public class UIDrawCallCount : MonoBehaviour
{
	public int drawCallCount;
}
