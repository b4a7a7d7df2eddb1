// Small working version of the NGUI HUD Text add-on, written for this project: numbers and texts that show for a while and then go; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float scale;
		public float time;
		public float stay;
	}

	// Seconds an entry rises and fades after its stay.
	public float fadeDuration = 1f;
	readonly List<Entry> mList = new List<Entry>();

	public bool isVisible
	{
		get { return mList.Count != 0; }
	}

	// Numbers show with their sign (zero shows nothing); anything else as its text.
	public void Add(object obj, Color c, float stayDuration, float scale = 1f)
	{
		if (!enabled || obj == null)
		{
			return;
		}
		string text;
		if (obj is int || obj is float || obj is double || obj is long)
		{
			float val = System.Convert.ToSingle(obj);
			if (val == 0f)
			{
				return;
			}
			int rounded = Mathf.RoundToInt(val);
			text = val < 0f ? rounded.ToString() : "+" + rounded;
		}
		else
		{
			text = obj.ToString();
		}
		mList.Add(new Entry { text = text, color = c, scale = scale, time = RealTime.time, stay = stayDuration });
	}

	void Update()
	{
		float now = RealTime.time;
		mList.RemoveAll(e => now > e.time + e.stay + fadeDuration);
	}

	void OnDisable()
	{
		mList.Clear();
	}
}
