// Small working version of NGUI's layout and scrolling parts, written for this project: grids and tables really place their children; scroll views keep their state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;

	// Lays out once when it starts, then again on the next frame each time it is enabled.
	void Start()
	{
		Reposition();
		enabled = false;
	}

	void Update()
	{
		Reposition();
		enabled = false;
	}

	List<Transform> GetChildList()
	{
		List<Transform> children = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		// Custom leaves the child order as it is here; NGUI's grid sorts with its onCustomSort
		// comparison in that mode.
		if (sorting == Sorting.Alphabetic)
		{
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		else if (sorting == Sorting.Horizontal)
		{
			children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		}
		else if (sorting == Sorting.Vertical)
		{
			children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		}
		return children;
	}

	// Rows (Horizontal) or columns (Vertical) of maxPerLine cells (0: one line), cell by cell from the top left, then moved by the pivot.
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		if (arrangement == Arrangement.CellSnap)
		{
			foreach (Transform t in children)
			{
				Vector3 p = t.localPosition;
				if (cellWidth > 0f)
				{
					p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
				}
				if (cellHeight > 0f)
				{
					p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
				}
				t.localPosition = p;
			}
			return;
		}
		int perLine = maxPerLine > 0 ? maxPerLine : int.MaxValue;
		int maxX = 0, maxY = 0;
		for (int i = 0; i < children.Count; i++)
		{
			int along = i % perLine, across = i / perLine;
			int x = arrangement == Arrangement.Horizontal ? along : across;
			int y = arrangement == Arrangement.Horizontal ? across : along;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			Transform t = children[i];
			t.localPosition = new Vector3(cellWidth * x, y == 0 ? 0f : -cellHeight * y, t.localPosition.z);
		}
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
			float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			foreach (Transform t in children)
			{
				Vector3 p = t.localPosition;
				t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				enabled = true;
			}
		}
	}

	void Start()
	{
		Reposition();
		enabled = false;
	}

	void Update()
	{
		Reposition();
		enabled = false;
	}

	// Cells as large as the widest child of each column and the tallest of each row (from the children's widget bounds), downwards.
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		int cols = columns > 0 ? columns : Mathf.Max(1, children.Count);
		int rows = (children.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < children.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < children.Count; c++)
			{
				int i = r * cols + c;
				Transform t = children[i];
				t.localPosition = new Vector3(x + padding.x - bounds[i].min.x, y - padding.y - bounds[i].max.y, t.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;
	public bool constrainOnDrag;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	[NonSerialized] bool mHasStart;
	[NonSerialized] Vector3 mStartPos;
	[NonSerialized] Vector2 mStartOffset;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	// Bounds of the content, in the scroll view's own space.
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	/// <summary>
	/// Custom movement never allows either axis here; NGUI's scroll view also allows an axis under
	/// Custom when customMovement is non-zero on that axis.
	/// </summary>
	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (!mHasStart)
		{
			mHasStart = true;
			mStartPos = transform.localPosition;
			UIPanel p = panel;
			mStartOffset = p != null ? p.clipOffset : Vector2.zero;
		}
	}

	// Back to where the view started (its first position and clip offset).
	public void ResetPosition()
	{
		// NGUI's ResetPosition sets the drag amount from the content pivot so the content lines up
		// with the panel edge; this one only restores the remembered start.
		Remember();
		transform.localPosition = mStartPos;
		UIPanel p = panel;
		if (p != null)
		{
			p.clipOffset = mStartOffset;
		}
		UpdateScrollbars(true);
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		// Only zeroes the bars of axes that cannot move and ignores recalculateBounds; NGUI's sets
		// each bar's value and size from the content bounds and the clip region.
		if (horizontalScrollBar != null && !canMoveHorizontally)
		{
			horizontalScrollBar.value = 0f;
		}
		if (verticalScrollBar != null && !canMoveVertically)
		{
			verticalScrollBar.value = 0f;
		}
	}
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// Has no press or drag handlers, so dragging over it scrolls nothing, unlike NGUI's, which
	/// passes those events on to the scroll view.
	/// </summary>
	public UIScrollView scrollView;
}

// Moves the panel above it so that a child sits in the middle of its clipping area.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	[NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	// Centres on the active child nearest to the middle of the panel.
	public void Recenter()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(transform);
		if (panel == null)
		{
			return;
		}
		Vector4 clip = panel.finalClipRegion;
		Vector3 middle = panel.cachedTransform.TransformPoint(new Vector3(clip.x, clip.y, 0f));
		Transform best = null;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			float d = (child.position - middle).sqrMagnitude;
			if (d < bestDistance)
			{
				bestDistance = d;
				best = child;
			}
		}
		if (best != null)
		{
			CenterOn(best);
		}
	}

	public void CenterOn(Transform target)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(transform);
		if (panel == null || target == null)
		{
			return;
		}
		Transform pt = panel.cachedTransform;
		Vector4 clip = panel.finalClipRegion;
		Vector3 local = pt.InverseTransformPoint(target.position);
		Vector3 offset = new Vector3(clip.x - local.x, clip.y - local.y, 0f);
		// Jumps at once; NGUI springs the panel to this offset over several frames with
		// SpringPanel.
		pt.localPosition += offset;
		panel.clipOffset = new Vector2(panel.clipOffset.x - offset.x, panel.clipOffset.y - offset.y);
		mCenteredObject = target.gameObject;
		if (onCenter != null)
		{
			onCenter(mCenteredObject);
		}
	}
}

// Moves its object towards target a little each frame and stops there.
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 pos = NGUIMath.SpringLerp(transform.localPosition, target, strength, Time.deltaTime);
		bool done = (pos - target).sqrMagnitude < 0.01f;
		transform.localPosition = done ? target : pos;
		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}

// Keeps paragraphs and shows them, one a line, on its label.
public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	[NonSerialized] readonly List<string> mParagraphs = new List<string>();
	[NonSerialized] float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = Mathf.Clamp01(value); }
	}

	public void Add(string text)
	{
		mParagraphs.Add(text ?? "");
		Rebuild();
	}

	public void Clear()
	{
		mParagraphs.Clear();
		Rebuild();
	}

	public void Rebuild()
	{
		if (textLabel != null)
		{
			textLabel.text = string.Join("\n", mParagraphs);
		}
	}
}

// Keeps its object over a 3D target, seen through the game camera, on the UI camera.
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	[NonSerialized] bool mIsVisible = true;

	public bool isVisible
	{
		get { return mIsVisible; }
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		if (gameCamera == null || uiCamera == null)
		{
			transform.position = target.position;
			return;
		}
		Vector3 sp = gameCamera.WorldToScreenPoint(target.position);
		mIsVisible = (gameCamera.orthographic || sp.z > 0f) && sp.x >= 0f && sp.x <= Screen.width && sp.y >= 0f && sp.y <= Screen.height;
		if (mIsVisible)
		{
			transform.position = uiCamera.ScreenToWorldPoint(new Vector3(sp.x, sp.y, 0f));
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), 0f);
		}
	}
}
