// Small working version of Vectrosity written for this project: a line holds its points, colour and state on an object of its own; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous
	}

	public enum Joins
	{
		Fill
	}

	public class VectorLine
	{
		private List<Vector3> m_points;
		private float m_width;
		private LineType m_lineType;
		private Joins m_joins;
		private Color32 m_color;

		private GameObject m_object;

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
		{
			m_points = points;
			m_width = width;
			m_lineType = lineType;
			m_joins = joins;
			m_color = new Color32(255, 255, 255, 255);
			m_object = new GameObject(name);
		}

		// Vectrosity hands out the RectTransform of the line's canvas object; the game only reaches its gameObject through it.
		public Transform rectTransform
		{
			get { return m_object.transform; }
		}

		public int layer
		{
			get { return m_object.layer; }
			set { m_object.layer = value; }
		}

		public bool active
		{
			get { return m_object.activeSelf; }
			set { m_object.SetActive(value); }
		}

		public void SetColor(Color32 color)
		{
			m_color = color;
		}

		public void Draw3D()
		{
		}

		// Destroys the line's object and clears the caller's reference.
		public static void Destroy(ref VectorLine line)
		{
			if (line != null && line.m_object != null)
			{
				Object.Destroy(line.m_object);
			}
			line = null;
		}
	}
}
