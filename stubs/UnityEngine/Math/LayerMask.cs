// Stand-in for Unity's LayerMask and Space: a fixed table of layer names (Unity's built-in ones, then the game's own).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers 0..7, then the game's own layers at fixed indexes; names asked for later take the next free slot.
		static readonly string[] s_names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Offensive", "Defensive", "Terrain", "3DUI", "DragMesh", "Direction", "OverUI", "Range",
			"HUD", "Object", "SpawnArea", "Unit", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }

		public static implicit operator LayerMask(int mask)
		{
			LayerMask m;
			m.m_mask = mask;
			return m;
		}

		// The layer index of a name; -1 for an empty name or when all 32 layers are taken.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (s_names)
			{
				int i = Array.IndexOf(s_names, layerName);
				if (i >= 0)
				{
					return i;
				}
				for (i = 8; i < 32; i++)
				{
					if (s_names[i] == "")
					{
						s_names[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32)
			{
				return "";
			}
			return s_names[layer];
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
