/*
 * Shows a short stack of floating text labels that pop in, rise and fade out, each cloned from
 * baseLabel. Add either folds a number into a recent entry of the same sign or gets a fresh entry
 * from Create, which reuses pooled entries before cloning a new label. After each add, the list is
 * sorted by movementStart and the earliest entry is trimmed once there are more than maxLine.
 * Update evaluates the three curves against each entry's age every frame and returns expired
 * entries to the pool through Delete.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIHUDText : MonoBehaviour {
	/// <summary>
	/// time is the real time the entry was created or reused, stay delays its rise and fade, and
	/// val holds the accumulated number (0 for plain text entries).
	/// </summary>
	protected class Entry {
		public float time = 0f;
		public float stay = 0f;
		public float offset = 0f;
		public float val = 0f;
		public UILabel label;
		/// <summary>
		/// For example, time 10 and stay 1.5 give 11.5, when the offset and alpha curves begin; the
		/// scale curve ignores stay.
		/// </summary>
		public float movementStart { get { return time + stay; } }
	}

	public int maxLine = 5;
	/// <summary>
	/// With the default keys, the label rises 40 units over 3 seconds after movementStart.
	/// </summary>
	public AnimationCurve offsetCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 40f));
	/// <summary>
	/// With the default keys, the label stays opaque until 1 second after movementStart and is
	/// fully transparent at 3 seconds.
	/// </summary>
	public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe(1f, 1f), new Keyframe(3f, 0f));
	/// <summary>
	/// Measured from creation time, so by default the label grows to full size in 0.25 seconds,
	/// even during its stay.
	/// </summary>
	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f));
	public float adjustY = 0.0f;

	List<Entry> mList = new List<Entry>();
	/// <summary>
	/// Entries whose labels are deactivated but kept for reuse by Create, so labels are not
	/// destroyed and re-cloned.
	/// </summary>
	List<Entry> mUnused = new List<Entry>();
	public UILabel baseLabel = null;
	int counter = 0;


	/// <summary>
	/// Sorting with this keeps the entry whose movement starts earliest at index 0, which is the
	/// one Add trims.
	/// </summary>
	protected static int Comparison (Entry a, Entry b)
	{
		if (a.movementStart < b.movementStart)
		{
			return -1;
		}
		else if (a.movementStart > b.movementStart)
		{
			return 1;
		}
		return 0;
	}

	public bool isVisible
	{
		get
		{
			return (mList.Count != 0);
		}
	}

	Entry Create()
	{
		Entry ent;

		if (mUnused.Count > 0)
		{
			ent = mUnused[mUnused.Count - 1];
			mUnused.RemoveAt(mUnused.Count - 1);
			ent.time = Time.realtimeSinceStartup;
			// Puts the reused label above the widgets under this object so the newest text draws
			// on top.
			ent.label.depth = NGUITools.CalculateNextDepth(gameObject) + 1;
			NGUITools.SetActive(ent.label.gameObject, true);
			ent.offset = adjustY;
			mList.Add(ent);
			return ent;
		}

		ent = new Entry();
		ent.time = Time.realtimeSinceStartup;
		ent.label = NGUITools.AddChild(baseLabel.transform.parent.gameObject, baseLabel.gameObject).GetComponent<UILabel>();
		ent.label.overflowMethod = UILabel.Overflow.ResizeFreely;
		ent.label.gameObject.SetActive(true);
		// Starts at a tiny nonzero scale so the clone does not flash at full size before Update
		// applies scaleCurve.
		ent.label.cachedTransform.localScale = VVector3.GetVec3(0.001f, 0.001f, 0.001f);
		mList.Add(ent);
		counter ++;

		return ent;
	}

	void Delete (Entry ent)
	{
		mList.Remove(ent);
		mUnused.Add(ent);
		NGUITools.SetActive(ent.label.gameObject, false);
	}

	public void DeleteAll()
	{
		int i = mList.Count;

		// Walks backwards because Delete removes each entry from mList.
		while (i > 0)
		{
			Entry ent = mList[--i];
			Delete(ent);
		}
	}

	public void AddLocalized(string text, Color c, float stayDuration)
	{
		Add (Localization.Get(text), c, stayDuration);
	}
	/// <summary>
	/// Add a new floating text entry.
	/// </summary>

	public void Add (object obj, Color c, float stayDuration, float scaleModifier = 1.0f)
	{
		if (!enabled) return;

		float time = Time.realtimeSinceStartup;
		bool inRange = false;
		float floatVal = 0f;
		// Only boxed float and int values count as numbers; any other object, such as a double or
		// a string, is shown through ToString.
		if( obj is float){
			inRange = true;
			floatVal = (float)obj;			
		}
		else if( obj is int){
			inRange = true;
			floatVal = (int)obj;
		}

		if (inRange)
		{
			if (floatVal == 0) return;
			int i = mList.Count;
			
			while (i > 0)
			{
				Entry ent = mList[--i];
				
				// Only entries created within the last second can absorb a number: an entry from
				// 5.0 s takes a value added at 5.6 s, but not one added at 6.2 s.
				if (ent.time + 1f < time) continue;
				
				// Text entries have val 0 and are never merged into.
				if (ent.val != 0f)
				{
					// Add to the previous entry if the numbers are the same
					if (ent.val < 0f && floatVal < 0f)
					{
						ent.val += floatVal;
						ent.label.text = Mathf.RoundToInt(ent.val).ToString();
						return;
					}
					else if (ent.val > 0f && floatVal > 0f)
					{
						// For example, +7 followed by +4.6 gives 11.6, shown as "+12"; the entry's
						// time is not refreshed, so the merge window stays anchored at its
						// creation.
						ent.val += floatVal;
						ent.label.text = "+" + Mathf.RoundToInt(ent.val);
						return;
					}
				}
			}
		}

		Entry ent2 = Create();
		ent2.stay = stayDuration;
		ent2.label.color = c;
		// Hidden until the next Update applies alphaCurve.
		ent2.label.alpha = 0f;
		ent2.val = floatVal;

		if(inRange){
			ent2.label.text = floatVal < 0f ? Mathf.RoundToInt(ent2.val).ToString() : "+" + Mathf.RoundToInt(ent2.val);
		}
		else{
			ent2.label.text = obj.ToString();
		}

		// Only one entry is trimmed per call, so mList exceeds maxLine by at most one before the
		// trim.
		mList.Sort(Comparison);

		if (mList.Count > maxLine)
			Delete(mList[0]);
	}

	void OnEnable ()
	{
		baseLabel.gameObject.SetActive(false);
	}
	/// <summary>
	/// Hides the labels without pooling them, and drops entries whose label object has been
	/// destroyed; Update turns the remaining labels back on.
	/// </summary>
	void OnDisable ()
	{
		int i = mList.Count;

		while (i > 0)
		{
			Entry ent = mList[--i];
			
			if (ent.label != null)
			{
				ent.label.enabled = false;
			}
			else 
			{
				mList.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// The key arrays are read once, on the first Update, so the curve durations are fixed from
	/// then on, while Evaluate still uses the live curves.
	/// </summary>
	Keyframe[] mOffsets;
	Keyframe[] mAlphas;
	Keyframe[] mScales;
	void Update ()
	{
		float time = (RealTime.time);

		if (mOffsets == null)
		{
			mOffsets = offsetCurve.keys;
			mAlphas = alphaCurve.keys;
			mScales = scaleCurve.keys;
		}

		float offsetDuration = mOffsets[mOffsets.Length - 1].time;
		float alphaDuration = mAlphas[mAlphas.Length - 1].time;
		float scaleDuration = mScales[mScales.Length - 1].time;
		// With the defaults this is max(0.25, 3, 3) = 3, so an entry is removed 3 seconds after
		// its movementStart.
		float maxDuration = Mathf.Max(scaleDuration, Mathf.Max(offsetDuration, alphaDuration));
		float maxOffset = 0;

		int i = mList.Count;

		while (i > 0)
		{
			maxOffset = 0;

			Entry ent = mList[--i];
			float alpha;
			float scale;
			float movement = (time - ent.movementStart);

			// Stacks the entries by index: with 3 entries and adjustY 20, indexes 2, 1 and 0 get
			// 0, 20 and 40, plus the curve's rise.
			ent.offset = adjustY * (mList.Count -i -1) + offsetCurve.Evaluate(movement);
			alpha = alphaCurve.Evaluate(movement);
			ent.label.alpha = alpha;

			scale = scaleCurve.Evaluate(time -ent.time);			
			if(scale<0.001f){
				scale = 0.001f;
			}			
			ent.label.cachedTransform.localScale = VVector3.GetVec3(scale, scale, scale);

			if (movement > maxDuration)
			{
				Delete(ent);
			}
			else
			{
				ent.label.enabled = true;
			}

			// maxOffset is reset for each entry, so each label's y equals its own offset, floored
			// at 0.
			maxOffset = Mathf.Max(maxOffset, ent.offset);

			ent.label.cachedTransform.localPosition = VVector3.GetVec3( 0, maxOffset , 0f );

			maxOffset += Mathf.Round(ent.label.cachedTransform.localScale.y * ent.label.fontSize );
		}
	}
}
