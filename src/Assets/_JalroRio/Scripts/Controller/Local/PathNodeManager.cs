/*
 * Builds an A* grid graph over the cell map and keeps its walkable nodes in step with the cell
 * data and the placed objects. Generate sizes the graph from CellManager, scans it, and calls
 * UpdateWalkableArea. UpdateWalkableArea rebuilds walkability, recomputes connections, erodes, and
 * traces the walkable outline into a pulsing border line. Cell coordinates map to node indexes
 * through the GetNodeIndex overloads, with the entry-zone rows at the low-index side.
 * UpdateObjectArea moves one object's footprint without a full rebuild, and GetNodeAroundRegion
 * collects rings of walkable nodes around a footprint. Awake must run before Generate, and
 * Generate before any other method, because they all read astarData and gridGraph.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using LitJson;
using Vectrosity;

//**************************************************
// Class: PathNodeManager
//
// summary: This class manages cell path
//**************************************************
public class PathNodeManager : JalroRio.GlobalBase<PathNodeManager>
{
    /// <summary>
    /// World length of one cell side, read from CellManager in Generate; the node spacing is
    /// derived from it.
    /// </summary>
    private float length;
    /// <summary>
    /// Copied into gridGraph.neighbours in Generate; it is never assigned in this class.
    /// </summary>
    private NumNeighbours connections;
    private AstarData astarData;
    private GridGraph gridGraph;
    private bool cutCorners = true;
    /// <summary>
    /// Cell counts (not node counts) along x and z; gridGraph.width and gridGraph.depth hold the
    /// node counts.
    /// </summary>
    private int width;
    private int depth;
    private Vector3 offset;
    /// <summary>
    /// Number of extra cell rows added in front of the cell map on the low-z side; nodes in these
    /// rows keep their scanned walkability.
    /// </summary>
    private int entryZoneDepth;
    /// <summary>
    /// Outline drawn from borderPoints; it is rebuilt on each trace and hidden until ShowBorderLine
    /// enables it.
    /// </summary>
    private VectorLine borderLine;
    /// <summary>
    /// World positions of the traced outline, closed by repeating the first point at the end.
    /// </summary>
    private List<Vector3> borderPoints = new List<Vector3>();

    public int EntryZoneDepth { get { return entryZoneDepth; } }
    /// <summary>
    /// Returns a new array on each call, so callers cannot change the stored list.
    /// </summary>
    public Vector3[] BorderPoints { get { return borderPoints.ToArray(); } }

    /// <summary>
    /// The value is the node count along one side of a cell, so Nine means a 3x3 block of nodes per
    /// cell; value minus one is the node steps per cell.
    /// </summary>
    public enum NodePerCell
    {
        One = 1,
        Nine = 3
    }
    private NodePerCell nodePerCell = NodePerCell.Nine;

    #region Private Method
    //**************************************************
    // function: Awake
    //
    // summary: Init Awake
    //**************************************************
    private void Awake()
    {
        // Needs an active AstarPath in the scene by the time Awake runs.
        astarData = AstarPath.active.astarData;
    }
    
    //**************************************************
    // function: Generate
    //
    // summary: Setup and create a graph grid
    //
    // arg0: jsonPlace
    //**************************************************
    public void Generate(JsonData jsonPlace)
    {
        // The JSON field must hold an int, or the cast throws.
        int entryZonDepth = (int)jsonPlace["entry_zone_depth"];
        Generate(entryZonDepth);
    }

    //**************************************************
    // function: Generate
    //
    // summary: Setup and create a graph grid
    //
    // arg0: entryZonDepth
    //**************************************************
    public void Generate(int entryZonDepth)
    {
        width = (int)CellManager.Instance.CellSizeX;
        depth = (int)CellManager.Instance.CellSizeZ;
        offset = CellManager.Instance.Offset;
        entryZoneDepth = entryZonDepth;

        length = CellManager.Instance.CellLength;
        // With Nine this is 2, so nodes are spaced half a cell apart and neighbouring cells share
        // their edge nodes.
        int separate = (int)nodePerCell - 1;
        gridGraph = astarData.gridGraph;
        if (gridGraph == null)
            gridGraph = astarData.AddGraph(typeof (GridGraph)) as GridGraph;
        NavGraph[] graphs = astarData.graphs;
        for (int i = 1; i < graphs.Length; i++)
            astarData.RemoveGraph(graphs[i]);
        
        // Example: 10 cells across with Nine gives 21 nodes at length/2 spacing. Centred at
        // offset, they sit at -5, -4.5 … +5 cell lengths, which lands them on every cell edge and
        // every cell centre.
        gridGraph.width = (separate <= 0) ? width : (width * separate) + 1;
        gridGraph.depth = (separate <= 0) ? (depth + entryZoneDepth) : ((depth + entryZoneDepth) * separate) + 1;
        gridGraph.nodeSize = (separate <= 0) ? length : length / separate;
        gridGraph.center = Vector3.zero + offset;
        // Shifts the centre by half the entry-zone extent so the cell area stays centred on offset
        // and the entry rows extend on the -z side. Example: entry depth 2 at length 1 moves the
        // centre 1 unit toward -z.
        gridGraph.center.z += entryZoneDepth * length * -0.5f;
        gridGraph.cutCorners = cutCorners;
        gridGraph.neighbours = connections;
        gridGraph.erodeIterations = 0;
        gridGraph.erosionUseTags = false;
        // Collision checking is off because walkability comes from cell data and objects; the
        // height raycast only hits the Terrain and SpawnArea layers.
        gridGraph.collision.collisionCheck = false;
        gridGraph.collision.heightCheck = true;
        gridGraph.collision.heightMask = 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("SpawnArea");
        gridGraph.UpdateSizeFromWidthDepth();

        // The scan has to come first so that nodes exist before UpdateWalkableArea overwrites
        // their walkability.
        AstarPath.active.Scan();

        UpdateWalkableArea();
        GetBorderPoints();
    }

    //**************************************************
    // function: GetBorderPoints
    //
    // summary: get border points
    //**************************************************
    private void GetBorderPoints()
    {
        borderPoints.Clear();
        GridNode firstNode = null;
        // Scans upward from index 0, so the start is the lowest-row, lowest-x walkable node
        // outside the entry zone. If none is found, firstNode stays null and the loop below never
        // runs.
        for (int i = 0; i < gridGraph.CountNodes(); i++)
        {
            if (IsEntryZone(i))
                continue;
            if (!gridGraph.nodes[i].Walkable)
                continue;
            firstNode = gridGraph.nodes[i];
            break;
        }

        GridNode startNode = firstNode;
        GridNode currentNode = null;
        // Walks along the outline one node at a time. dir is the current heading as a
        // neighbour-direction index 0–3, and it is updated by each call.
        int dir = 2;
        int count = 0;
        // Stops when the walk returns to the first node. That node is then added as the last
        // point.
        while (firstNode != currentNode)
        {
            currentNode = GetNextBorderNode(startNode, ref dir, false);
            if (currentNode != null)
            {
                borderPoints.Add(currentNode.position);
                startNode = currentNode;
                count = 0;
            }
            else
            {
                // Four misses in a row means every direction has been tried from this node with no
                // connection, as for a lone node, so the walk gives up.
                if (++count > 3)
                    break;
            }
        }

        if (borderPoints.Count > 0)
        {
            // Repeats the first point so the continuous line closes.
            borderPoints.Add(borderPoints[0]);
            if (borderLine != null)
                VectorLine.Destroy(ref borderLine);
            borderLine = new VectorLine("BorderLine", borderPoints, 2.0f, LineType.Continuous, Joins.Fill);
            borderLine.SetColor(new Color32(140,160,255, 255));
            // Cancels the previous pulse so tweens do not pile up on each rebuild. The new tween
            // swings alpha between 1 and 0.5 every second, back and forth.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 1.0f, 0.5f, 1.0f).setLoopPingPong().setOnUpdate((float alphaMultiplier) => {
                borderLine.SetColor(new Color32(140, 160, 255, (byte)(255.0f * alphaMultiplier)));
            });
            borderLine.layer = LayerMask.NameToLayer("Default");
            RenderSort.Set(borderLine.rectTransform.gameObject, "Background", 1);
            borderLine.Draw3D();
            // Drawn once so the geometry exists, then hidden; ShowBorderLine toggles it.
            borderLine.active = false;
        }
    }

    //**************************************************
    // function: GetNextBorderNode
    //
    // summary: get next border node
    //
    // arg0: currentNode
    // arg1: dir
    // arg2: includeEntryZone
    //**************************************************
    private GridNode GetNextBorderNode(GridNode currentNode, ref int dir, bool includeEntryZone)
    {
        int preDir = -1;
        int iDir = -1;
        int newDir = -1;
        // preDir is the next direction after dir (cyclically), iDir keeps the heading, and newDir
        // is the one before. Trying the turn first, then straight, and otherwise rotating back
        // makes the walk hug the outline.
        switch (dir)
        {
            case 0:
                preDir = 1;
                iDir = 0;
                newDir = 3;
                break;
            case 1:
                preDir = 2;
                iDir = 1;
                newDir = 0;
                break;
            case 2:
                preDir = 3;
                iDir = 2;
                newDir = 1;
                break;
            case 3:
                preDir = 0;
                iDir = 3;
                newDir = 2;
                break;
            default:
                break;
        }
        // GetConnectionInternal only reports neighbours that are connected, so an unwalkable or
        // unconnected neighbour counts as boundary. Unless includeEntryZone is set, entry-zone
        // nodes also count as boundary.
        if(currentNode.GetConnectionInternal(preDir))
        {
            if(includeEntryZone)
            {
                dir = preDir;
                return gridGraph.nodes[currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[preDir]];
            }
            if (!IsEntryZone(currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[preDir]))
            {
                dir = preDir;
                return gridGraph.nodes[currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[preDir]];
            }
        }
        if(currentNode.GetConnectionInternal(iDir))
        {
            if(includeEntryZone)
            {
                dir = iDir;
                return gridGraph.nodes[currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[iDir]];
            }
            if (!IsEntryZone(currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[iDir]))
            {
                dir = iDir;
                return gridGraph.nodes[currentNode.NodeInGridIndex + gridGraph.neighbourOffsets[iDir]];
            }
        }
        // No move this call; the heading is rotated so the next call tries the other directions
        // from the same node.
        dir = newDir;
        return null;
    }

    //**************************************************
    // function: UpdateWalkableArea
    //
    // summary: update walkable area
    //**************************************************
    public void UpdateWalkableArea()
    {
        // must be reset to false before update walkalbe.
        for (int i = 0; i < gridGraph.CountNodes(); i++)
        {
            // Entry-zone nodes are skipped so they keep the walkability found by the scan.
            if (IsEntryZone(i))
                continue;
            gridGraph.nodes[i].Walkable = false;
        }

        // enable node on cell with data.
        int[] cellData = CellManager.Instance.GetCellData();
        int[] nodeIndex;
        for (int i = 0; i < cellData.Length; i++)
        {
            // A zero entry means an empty cell, and its nodes stay unwalkable. Because the
            // GetNodeIndex overload used here includes the edge nodes, two used cells that touch
            // share walkable edge nodes.
            if (cellData[i] == 0)
                continue;
            nodeIndex = GetNodeIndex(i);
            foreach (var index in nodeIndex)
                gridGraph.nodes[index].Walkable = true;
        }

        // disable node on object
        ObjectBase[] objects = null;
        // Inside a battle the objects come from the battle controller; otherwise they come from
        // ObjectManager.
        IBattleController battleController = GameMain.Instance.GetBattleController();
        if (battleController != null)
        {
            objects = battleController.GetAllObjectBase();
        }
        else
        {
            objects = ObjectManager.Instance.ObjectBaseArray;
        }
        if (objects != null)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                ObjectBase obj = objects[i];
                if (obj.Walkable)
                    continue;
                // Only the interior nodes of an object's footprint are blocked, so its outer edge
                // nodes stay walkable where the cells allow.
                nodeIndex = GetNodeIndex(obj.CellPosX, obj.CellPosZ, obj.CellSizeX, obj.CellSizeZ, true);
                foreach (var index in nodeIndex)
                    gridGraph.nodes[index].Walkable = false;
            }
        }

        for (int i = 0; i < gridGraph.nodes.Length; i++)
        {
            // Tags are cleared before erosion because tag-based erosion marks nodes near
            // unwalkable ones through their tags. Connections are recalculated for every node
            // because walkability changed above.
            gridGraph.nodes[i].Tag = (uint)0;
            gridGraph.CalculateConnections(i % gridGraph.width, i / gridGraph.width, gridGraph.nodes[i]);
        }

        // update walkable on erode area
        gridGraph.erodeIterations = 3;
        gridGraph.erosionUseTags = true;
        gridGraph.ErodeWalkableArea();

        GetBorderPoints();
    }

    //**************************************************
    // function: UpdateWalkableAreaAroundObject
    //
    // summary: update walkable area around object
    //
    // arg0: objectBase
    // arg1: position x
    // arg2: position z
    // arg3: size x
    // arg4: size z
    // arg5: walkable
    //**************************************************
    public void UpdateWalkableAreaAroundObject(ObjectBase objectBase, int posX, int posZ, int sizeX, int sizeZ, bool walkable)
    {
        // Objects that are walkable never block nodes, so they are ignored here and in
        // UpdateObjectArea.
        if (objectBase.Walkable)
            return;
        // Blocks or frees only the footprint interior, matching how UpdateWalkableArea blocks
        // objects.
        int[] nodeIndex = GetNodeIndex(posX, posZ, sizeX, sizeZ, true);
        for (int i = 0; i < nodeIndex.Length; i++)
            gridGraph.nodes[nodeIndex[i]].Walkable = walkable;
        
        int width = gridGraph.width;
        // Connections are recomputed over the whole footprint including its edge, because edge
        // nodes link to the interior nodes that just changed. This is a local update: tags
        // elsewhere are not cleared.
        foreach (var index in GetNodeIndex(posX, posZ, sizeX, sizeZ, false))
        {
            gridGraph.nodes[index].Tag = (uint)0;
            gridGraph.CalculateConnections(index % width, index / width, gridGraph.nodes[index]);
        }
    }
    
    //**************************************************
    // function: UpdateObjectArea
    //
    // summary: update object area
    //
    // arg0: objectBase
    // arg1: last position x
    // arg2: last position z
    // arg3: new position x
    // arg4: new position z
    // arg5: size x
    // arg6: size z
    //**************************************************
    public void UpdateObjectArea(ObjectBase objectBase, int lastPosX, int lastPosZ, int newPosX, int newPosZ, int sizeX, int sizeZ)
    {
        if (objectBase.Walkable)
            return;
        // Freeing the old footprint before blocking the new one keeps overlapping nodes blocked
        // when the object moves only a little.
        UpdateWalkableAreaAroundObject(objectBase, lastPosX, lastPosZ, sizeX, sizeZ, true);
        UpdateWalkableAreaAroundObject(objectBase, newPosX, newPosZ, sizeX, sizeZ, false);
        // Runs erosion with the settings last left by UpdateWalkableArea.
        gridGraph.ErodeWalkableArea();
    }

    //**************************************************
    // function: GetNodeIndex
    //
    // summary: return node index
    //
    // arg0: cell index
    // arg1: exclude edge
    //**************************************************
    private int[] GetNodeIndex(int cellIndex, bool excludeEdge = false)
    {
        List<int> nodeIndex = new List<int>();
        if (nodePerCell == NodePerCell.One)
        {
            int index = Mathf.Clamp(cellIndex + (gridGraph.width * entryZoneDepth), 0, gridGraph.CountNodes() - 1);
            nodeIndex.Add(index);
        }
        else
        {
            // Splits the cell index using the cell-row width, then moves the row past the entry
            // zone into node rows.
            int indexX = cellIndex % width;
            int indexZ = (cellIndex / width) + entryZoneDepth;
            // Example: cell index 13 on a 10-wide map with entry depth 2 gives cell (3, 3). That
            // is nodes x 6..8 and z 6..8, and with a 21-node row, indexes 132 up to 176.
            int startNodeX = indexX * ((int)nodePerCell - 1);
            int startNodeZ = indexZ * ((int)nodePerCell - 1);
            int endNodeX = startNodeX + ((int)nodePerCell - 1);
            int endNodeZ = startNodeZ + ((int)nodePerCell - 1);
            // Shrinking by one on each side leaves only the centre node of the 3x3 block.
            if (excludeEdge)
            {
                startNodeX += 1;
                startNodeZ += 1;
                endNodeX -= 1;
                endNodeZ -= 1;
            }
            for (int z = startNodeZ; z <= endNodeZ; z++)
                for (int x = startNodeX; x <= endNodeX; x++)
                {
                    // Clamping keeps every index inside the node array; a coordinate out of range
                    // maps to the first or last node instead of throwing.
                    int index = Mathf.Clamp(x + (z * gridGraph.width), 0, gridGraph.CountNodes() - 1);
                    nodeIndex.Add(index);
                }
        }
        return nodeIndex.ToArray();
    }

    //**************************************************
	// function: GetNodeIndex
	//
	// summary: return node index
	//
	// arg0: cell x
	// arg1: cell z
	// arg2: width
	// arg3: depth
    // arg4: exclude edge
	//**************************************************
    private int[] GetNodeIndex(int cellX, int cellZ, int width, int depth, bool excludeEdge = false)
    {
        List<int> nodeIndex = new List<int>();
        if (nodePerCell == NodePerCell.One)
        {
            for (int bz = 0; bz < depth; bz++)
                for (int bx = 0; bx < width; bx++)
                {
                    int index = Mathf.Clamp(cellX + ((cellZ + entryZoneDepth) * gridGraph.width), 0, gridGraph.CountNodes() - 1);
                    nodeIndex.Add(index);
                }
        }
        else
        {
            // Here width and depth are the footprint size in cells, not the fields.
            int startNodeX = cellX * ((int)nodePerCell - 1);
            int startNodeZ = (cellZ + entryZoneDepth) * ((int)nodePerCell - 1);
            // The range is inclusive, so a footprint of w by d cells covers (2w+1) by (2d+1) nodes
            // with Nine. Example: a 2x2 object covers 5x5 nodes, or 3x3 with excludeEdge.
            int endNodeX = startNodeX + (((int)nodePerCell - 1) * width);
            int endNodeZ = startNodeZ + (((int)nodePerCell - 1) * depth);
            if (excludeEdge)
            {
                startNodeX += 1;
                startNodeZ += 1;
                endNodeX -= 1;
                endNodeZ -= 1;
            }
            for (int z = startNodeZ; z <= endNodeZ; z++)
                for (int x = startNodeX; x <= endNodeX; x++)
                {
                    int index = Mathf.Clamp(x + (z * gridGraph.width), 0, gridGraph.CountNodes() - 1);
                    nodeIndex.Add(index);
                }
        }
        return nodeIndex.ToArray();
    }

    //**************************************************
    // function: GetNodeAroundRegion
    //
    // summary: get node around region
    //
    // arg0: cell x
    // arg1: cell z
    // arg2: width
    // arg3: depth
    // arg4: [out] surround positions
    //**************************************************
    public void GetNodeAroundRegion(int cellX, int cellZ, int width, int depth, List<GridNode>[] surroundPositions)
    {
        int startNodeX;
        int startNodeZ;
        int endNodeX;
        int endNodeZ;

        if (nodePerCell == NodePerCell.One)
        {
            startNodeX = cellX * ((int)nodePerCell - 1);
            startNodeZ = (cellZ + entryZoneDepth) * ((int)nodePerCell - 1);
            endNodeX = cellX * ((int)nodePerCell - 1);
            endNodeZ = (cellZ + entryZoneDepth) * ((int)nodePerCell - 1);
        }
        else
        {
            // Starts from the footprint interior, the same range that GetNodeIndex returns with
            // excludeEdge. Example: one cell gives start equal to end, the cell's centre node.
            startNodeX = cellX * ((int)nodePerCell - 1) + 1;
            startNodeZ = (cellZ + entryZoneDepth) * ((int)nodePerCell - 1) + 1;
            endNodeX = startNodeX + (((int)nodePerCell - 1) * width) - 2;
            endNodeZ = startNodeZ + (((int)nodePerCell - 1) * depth) - 2;
        }
        // The caller supplies one list per ring; the array length sets how many rings are filled,
        // and each ring is appended to its own list.
        RecursiveGetNodeAroundRegion(startNodeX, startNodeZ, endNodeX, endNodeZ, surroundPositions);
    }

    //**************************************************
    // function: RecursiveGetNodeAroundRegion
    //
    // summary: recursive get node around region
    //
    // arg0: start node x
    // arg1: start node z
    // arg2: end node x
    // arg3: end node z
    // arg4: [out] surround positions
    // arg5: depth
    //**************************************************
    private void RecursiveGetNodeAroundRegion(int startNodeX, int startNodeZ, int endNodeX, int endNodeZ, List<GridNode>[] surroundPositions, int depth = 1)
    {
        // Ring order, counterclockwise with +x right and +z up: the left column downward, then the
        // lower-left corner, the bottom row, the lower-right corner, the right column upward, the
        // upper-right corner, the top row, and the upper-left corner.
        for (int z = endNodeZ; z >= startNodeZ; z--)
        {
            int x = startNodeX - depth;
            // The index is computed before the bounds check, but it is only used once
            // IsExistNodeIndex passes.
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        // Corners are filled diagonally, with depth-1 nodes per corner and the square corner node
        // left out. Example: around one centre node, ring 1 has 4 nodes and ring 2 has 4 side
        // nodes plus 4 diagonal nodes.
        for (int i = depth - 1; i > 0; i--)
        {
            int z = startNodeZ - (depth - i);
            int x = startNodeX - i;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int x = startNodeX; x <= endNodeX; x++)
        {
            int z = startNodeZ - depth;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int i = 1; i <= depth - 1; i++)
        {
            int z = startNodeZ - (depth - i);
            int x = endNodeX + i;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int z = startNodeZ; z <= endNodeZ; z++)
        {
            int x = endNodeX + depth;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int i = depth - 1; i > 0; i--)
        {
            int z = endNodeZ + (depth - i);
            int x = endNodeX + i;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int x = endNodeX; x >= startNodeX; x--)
        {
            int z = endNodeZ + depth;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        for (int i = 1; i <= depth - 1; i++)
        {
            int z = endNodeZ + (depth - i);
            int x = startNodeX - i;
            int index = x + (z * gridGraph.width);
            if (IsExistNodeIndex(x, z) && gridGraph.nodes[index].Walkable)
                surroundPositions[depth - 1].Add(gridGraph.nodes[index]);
            else
                surroundPositions[depth - 1].Add(null);
        }
        // Compares the old depth and then passes the incremented one, so recursion stops after
        // surroundPositions.Length rings.
        if (depth++ < surroundPositions.Length)
            RecursiveGetNodeAroundRegion(startNodeX, startNodeZ, endNodeX, endNodeZ, surroundPositions, depth);
    }
    #endregion Private Method

    #region Helper Method
    //**************************************************
    // function: IsExistNodeIndex
    //
    // summary: return whether it exists node index
    //
    // arg0: x
    // arg1: z
    //**************************************************
    private bool IsExistNodeIndex(int x, int z)
    {
        // Bounds are in node coordinates and use the graph's node counts.
        return x >= 0 && x < gridGraph.width && z >= 0 && z < gridGraph.depth;
    }
    
    //**************************************************
	// function: IsEntryZone
	//
	// summary: return whether node is entry zone
	//
	// arg0: node index
	//**************************************************
    private bool IsEntryZone(int nodeIndex)
    {
        if (nodePerCell == NodePerCell.One)
            return nodeIndex < gridGraph.width * entryZoneDepth;
        else
            return nodeIndex < gridGraph.width * entryZoneDepth * ((int)nodePerCell - 1);
    }
    
    //**************************************************
	// function: ShowBorderLine
	//
	// summary: Show border line
	//
	// arg0: enable
	//**************************************************
    public void ShowBorderLine(bool enable)
    {
        // Does nothing until a border has been traced at least once.
        if (borderLine != null)
            borderLine.active = enable;
    }
    #endregion Helper Method
}
