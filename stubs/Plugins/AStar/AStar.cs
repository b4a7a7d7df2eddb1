// Plain stand-in for the A* Pathfinding Project: graphs hold the nodes the code sets; a path is the straight segment to the goal.
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
	public enum NumNeighbours
	{
		Four,
		Eight,
		Six
	}

	public class GraphNode
	{
		public Vector3 position;
		public bool Walkable = true;
		public uint Tag;
	}

	public class GridNode : GraphNode
	{
		public int NodeInGridIndex;
		internal int connections;

		// dir: 0 = -z, 1 = +x, 2 = +z, 3 = -x (the order of GridGraph.neighbourOffsets)
		public bool GetConnectionInternal(int dir)
		{
			return dir >= 0 && ((connections >> dir) & 1) != 0;
		}
	}

	public class NNConstraint
	{
		// The default constraint: the nearest walkable node.
		public static NNConstraint Default
		{
			get { return new NNConstraint(); }
		}
	}

	public struct NNInfo
	{
		public Vector3 clampedPosition;
	}

	public abstract class NavGraph
	{
		public virtual NNInfo GetNearestForce(Vector3 position, NNConstraint constraint)
		{
			return new NNInfo { clampedPosition = position };
		}

		internal virtual void Scan()
		{
		}
	}

	public class GraphCollision
	{
		public bool collisionCheck;
		public bool heightCheck;
		public int heightMask;
	}

	public class GridGraph : NavGraph
	{
		public int width;
		public int depth;
		public float nodeSize = 1f;
		public Vector3 center;
		public bool cutCorners = true;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public int erodeIterations;
		public bool erosionUseTags;
		public GraphCollision collision = new GraphCollision();
		public GridNode[] nodes = new GridNode[0];
		public int[] neighbourOffsets = new int[4];

		public void UpdateSizeFromWidthDepth()
		{
			neighbourOffsets = new int[] { -width, 1, width, -1 };
		}

		public int CountNodes()
		{
			return nodes.Length;
		}

		// Makes width x depth walkable nodes of nodeSize around center, connected to their neighbours.
		internal override void Scan()
		{
			UpdateSizeFromWidthDepth();
			nodes = new GridNode[width * depth];
			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < width; x++)
				{
					GridNode node = new GridNode();
					node.NodeInGridIndex = x + z * width;
					node.position = center + new Vector3((x + 0.5f - width * 0.5f) * nodeSize, 0f, (z + 0.5f - depth * 0.5f) * nodeSize);
					nodes[node.NodeInGridIndex] = node;
				}
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				CalculateConnections(i % width, i / width, nodes[i]);
			}
		}

		// A node connects to each of its four neighbours when both are walkable.
		public void CalculateConnections(int x, int z, GridNode node)
		{
			node.connections = 0;
			if (!node.Walkable)
			{
				return;
			}
			int[] dx = { 0, 1, 0, -1 };
			int[] dz = { -1, 0, 1, 0 };
			for (int dir = 0; dir < 4; dir++)
			{
				int nx = x + dx[dir];
				int nz = z + dz[dir];
				if (nx < 0 || nx >= width || nz < 0 || nz >= depth)
				{
					continue;
				}
				if (nodes[nx + nz * width].Walkable)
				{
					node.connections |= 1 << dir;
				}
			}
		}

		// No erosion in the stand-in: the walkable area stays as the code set it.
		public void ErodeWalkableArea()
		{
		}

		// The point clamped into the nearest walkable node's square; the point itself when no node is walkable.
		public override NNInfo GetNearestForce(Vector3 position, NNConstraint constraint)
		{
			GridNode best = null;
			float bestDistance = float.MaxValue;
			for (int i = 0; i < nodes.Length; i++)
			{
				if (!nodes[i].Walkable)
				{
					continue;
				}
				float distance = (nodes[i].position - position).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = nodes[i];
				}
			}
			if (best == null)
			{
				return base.GetNearestForce(position, constraint);
			}
			float half = nodeSize * 0.5f;
			Vector3 p = best.position;
			return new NNInfo { clampedPosition = new Vector3(Mathf.Clamp(position.x, p.x - half, p.x + half), p.y, Mathf.Clamp(position.z, p.z - half, p.z + half)) };
		}
	}

	public class AstarData
	{
		public NavGraph[] graphs = new NavGraph[0];

		public GridGraph gridGraph
		{
			get { return Array.Find(graphs, g => g is GridGraph) as GridGraph; }
		}

		public NavGraph AddGraph(Type type)
		{
			NavGraph graph = (NavGraph)Activator.CreateInstance(type);
			Array.Resize(ref graphs, graphs.Length + 1);
			graphs[graphs.Length - 1] = graph;
			return graph;
		}

		public bool RemoveGraph(NavGraph graph)
		{
			int index = Array.IndexOf(graphs, graph);
			if (index < 0)
			{
				return false;
			}
			List<NavGraph> rest = new List<NavGraph>(graphs);
			rest.RemoveAt(index);
			graphs = rest.ToArray();
			return true;
		}
	}

	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		public List<GraphNode> path = new List<GraphNode>();
		public bool error;
	}
}

// The scene's pathfinding object: one, always there.
public class AstarPath
{
	public static readonly AstarPath active = new AstarPath();

	public AstarData astarData = new AstarData();

	public NavGraph[] graphs
	{
		get { return astarData.graphs; }
	}

	public void Scan()
	{
		foreach (NavGraph graph in astarData.graphs)
		{
			graph.Scan();
		}
	}
}

// Answers at once: the path is the straight segment start -> end.
public class Seeker : MonoBehaviour
{
	public int traversableTags = -1;
	public OnPathDelegate pathCallback;

	public Path StartPath(Vector3 start, Vector3 end)
	{
		return StartPath(start, end, null);
	}

	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		Path p = new Path();
		p.vectorPath.Add(start);
		p.vectorPath.Add(end);
		OnPathDelegate done = callback ?? pathCallback;
		if (done != null)
		{
			done(p);
		}
		return p;
	}
}
