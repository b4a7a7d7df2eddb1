// Plain stand-in for TouchScript: a touch device with no touches (the touch list stays empty, no touch event is ever sent).
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
	public class TouchPoint
	{
		public Vector2 Position { get; private set; }
		public Vector2 PreviousPosition { get; private set; }
		public Transform Target { get; private set; }
	}

	public class TouchManagerInstance
	{
		private static readonly TouchManagerInstance s_instance = new TouchManagerInstance();
		private readonly List<TouchPoint> m_activeTouches = new List<TouchPoint>();

		public static TouchManagerInstance Instance
		{
			get { return s_instance; }
		}

		public IList<TouchPoint> ActiveTouches
		{
			get { return m_activeTouches.AsReadOnly(); }
		}

		public int NumberOfTouches
		{
			get { return m_activeTouches.Count; }
		}
	}
}
