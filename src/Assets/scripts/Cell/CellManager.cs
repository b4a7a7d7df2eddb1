/*
 * Keeps a rectangular grid of cells on the XZ plane and draws it as one mesh with one submesh per
 * cell, so each cell can show its own material. Generate sets the size, cell length and centred
 * offset, builds the mesh and fills cellDatas. The placement methods then rewrite cellDatas, and
 * UpdateGrid copies each cell's material code onto the renderer. Each cellDatas entry packs a cell
 * type and a material index as type * 10 + material, at the row-major index z * cellSizeX + x,
 * which is also the cell's submesh index. Edit and construct calls run in Start, Update, End
 * order: they tint the footprint to show whether placement is possible, and show or hide the grid.
 */
using UnityEngine;
using System;
using LitJson;

using JalroRio;

/// <summary>
/// Unity adds these three components when the script is attached. Awake fetches them, and
/// GenerateMesh gives the filter and the collider the same mesh.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class CellManager : SingletonBase<CellManager>
{
    // 타일 세로 길이(X)
    public int cellSizeX;
    // 타일 가로 길이(Z)
    public int cellSizeZ;
    // 타일 총 갯수
    private int cellCount;
    // 타일 길이
    private float cellLength = 1;
    // 타일 메쉬 데이터 배열
    private int[] cellDatas;

    // 타일 오프셋
    private Vector3 offset;
    // 타일 중심 오프셋
    private Vector3 offsetCenter;

    // 타일이 표시될 때 참조하는 머터리얼
    public Material[] cellMaterials = new Material[4];

    // 카메라 참조
    private Camera mainCamera;
    // 메쉬 필터
    private MeshFilter meshFilter;
    // 메쉬 렌더러
    private MeshRenderer meshRenderer;
    // 메쉬 콜라이더
    private MeshCollider meshCollider;

    public int CellSizeX { get { return cellSizeX; } }
    public int CellSizeZ { get { return cellSizeZ; } }
    public float CellLength { get { return cellLength; } }
    /// <summary>
    /// Offset is the centre given to Generate; offsetCenter, the grid's minimum corner, lies half
    /// the grid's width and depth below it.
    /// </summary>
    public Vector3 Offset { get { return offset; } }

    /// <summary>
    /// Returns {x, z} cell coordinates, which may fall outside the grid. Example: cellSizeX 10,
    /// cellLength 1, offset 0 gives offsetCenter.x -5, so world x 0.3 gives floor(5.3) = 5.
    /// </summary>
    public int[] GetCellPosXZ( Vector3 worldPosition )
    {
        int[] result = new int[2];
        result[0] = Mathf.FloorToInt( ( worldPosition.x - offsetCenter.x ) / cellLength );
        result[1] = Mathf.FloorToInt( ( worldPosition.z - offsetCenter.z ) / cellLength );
        return result;
    }

    /// <summary>
    /// Returns the cell's minimum corner, not its centre: cell (5, z) with the numbers above maps
    /// back to x 0.
    /// </summary>
    public Vector3 GetWorldPosition( int cellPosX, int cellPosZ )
    {
        Vector3 result = VVector3.GetVec3( cellPosX * cellLength, 0, cellPosZ * cellLength );
        return result + offsetCenter;
    }

    /// <summary>
    /// Row-major index into cellDatas and the submesh list; x is not range-checked.
    /// </summary>
    public int GetConvertPos( int cellPosX, int cellPosZ )
    {
        return cellPosZ * cellSizeX + cellPosX;
    }

    void Awake()
    {
        // 컴포넌트 받아오기
        mainCamera = Camera.main;
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
        meshCollider = GetComponent<MeshCollider>();

        // Material slots 2 and 3 are filled with the material in slot 0, so the packed material
        // digits that use them draw with that material.
        Material cell0 = cellMaterials[0];
        cellMaterials[2] = cell0;
        cellMaterials[3] = cell0;
    }

    // 타일 데이터를 이용하여 맵 생성
    public void Generate( JsonData jsonPlace )
    {
        // cellCount must be set before GenerateMesh and GenerateCellDatas, since both size their
        // arrays from it.
        cellSizeX = (int)jsonPlace["size_x"];
        cellSizeZ = (int)jsonPlace["size_z"];
        // Parsing through ToString accepts the length whether JSON stores it as an integer or a
        // decimal.
        cellLength = float.Parse( ( jsonPlace["length"] ).ToString( ) );
        cellCount = cellSizeX * cellSizeZ;

        offset.x = float.Parse( ( jsonPlace["offset"]["x"] ).ToString( ) );
        offset.y = float.Parse( ( jsonPlace["offset"]["y"] ).ToString( ) );
        offset.z = float.Parse( ( jsonPlace["offset"]["z"] ).ToString( ) );

        // Shifts the grid back by half its size so that the offset sits at the grid's centre.
        offsetCenter = VVector3.GetVec3( -cellSizeX * cellLength / 2, 0, -cellSizeZ * cellLength / 2 ) + offset;

        transform.position = Vector3.zero;
        
        // 그리드 메쉬 생성
        GenerateMesh();
        // Runs after GenerateMesh; cell_none lists cell indices that start as NONE.
        GenerateCellDatas( (JsonData)jsonPlace["cell_none"] ); // 타일 데이터 생성

        // 타일 오브젝트 비활성
        meshRenderer.enabled = false;
    }

    // 타일만을 이용하여 그리드 메쉬 생성
    private void GenerateMesh()
    {
        // One vertex per grid corner, so a grid of X by Z cells has (X+1)*(Z+1) vertices, stored
        // row by row along x.
        int vertexCount = ( cellSizeX + 1 ) * ( cellSizeZ + 1 );
        // 타일의 모서리가 될 정점 데이터
        Vector3[] vertices = new Vector3[vertexCount];
        // 모서리의 좌표값
        Vector2[] uvs = new Vector2[vertexCount];

        // 정점과 UV 정보 생성
        for ( int z = 0 ; z <= cellSizeZ ; z++ )
        {
            for ( int x = 0 ; x <= cellSizeX ; x++ )
            {
                int vertexIndex = ( cellSizeX + 1 ) * z + x;

                vertices[vertexIndex] = VVector3.GetVec3( x * cellLength, 0, z * cellLength ) + offsetCenter;
                // UVs are integer corner coordinates, so one texture unit spans one cell.
                uvs[vertexIndex] = VVector2.GetVec2( x, z );
            }
        }

        // 메쉬 생성
        Mesh mesh = new Mesh( );
        mesh.name = "Grid";
        mesh.vertices = vertices;
        mesh.uv = uvs;
        // One submesh per cell lets the renderer hold one material per cell in matching order.
        mesh.subMeshCount = cellCount;

        // 타일 하나마다 정점 4개로 2개의 삼각형 생성, 반복
        int[] indices = new int[6]; // 삼각형을 만들때 3개 * 2개 = 6을 사용
        for ( int z = 0 ; z < cellSizeZ ; z++ )
        {
            for ( int x = 0 ; x < cellSizeX ; x++ )
            {
                int cellIndex = z * cellSizeX + x;
                int vertexIndex = ( cellSizeX + 1 ) * z + x;

                // Triangles v, v+X+1, v+1 and v+1, v+X+1, v+X+2 run clockwise when seen from
                // above, which Unity draws as facing up. Example, cellSizeX 2, cell (0,0): 0,3,1
                // and 1,3,4.
                indices[0] = vertexIndex;
                indices[1] = vertexIndex + cellSizeX + 1;
                indices[2] = vertexIndex + 1;
                indices[3] = vertexIndex + 1;
                indices[4] = vertexIndex + cellSizeX + 1;
                indices[5] = vertexIndex + cellSizeX + 2;
                mesh.SetTriangles( indices, cellIndex );
            }
        }

        meshFilter.sharedMesh = mesh;
        // Materials start null and take real values in the first UpdateGrid. The array length
        // equals cellCount, which UpdateGrid relies on when it reads cellDatas[i].
        Material[] materials = new Material[cellCount];
        for ( int i = 0 ; i < cellCount ; ++i )
            materials[i] = null;

        meshRenderer.sharedMaterials = materials;
        meshCollider.sharedMesh = mesh;
    }

    // 타일의 메쉬 데이터 생성(1은 노멀, 0은 블락)
    private void GenerateCellDatas( JsonData jsonCellNoneArray = null )
    {
        // Reuses the array on regeneration but resizes it to the new cell count.
        if ( cellDatas == null )
            cellDatas = new int[cellCount];
        else
            Array.Resize( ref cellDatas, cellCount );

        // Every cell first becomes NORMAL, whose default material is GREEN; listed indices are
        // then overwritten as NONE. An index outside the array throws.
        for ( int i = 0 ; i < cellCount ; ++i )
            cellDatas[i] = ConvertCellData( (int)Define.CELLTYPE.NORMAL );

        if ( jsonCellNoneArray != null )
        {
            for ( int i = 0 ; i < jsonCellNoneArray.Count ; ++i )
            {
                int idx = (int)jsonCellNoneArray[i];
                cellDatas[idx] = ConvertCellData( (int)Define.CELLTYPE.NONE );
            }
        }
    }

    // 타일의 메쉬 블록 데이터 생성
    private void GenerateCellBlockDatas( JsonData jsonCellNoneArray = null, int cellType = (int)Define.CELLTYPE.NONE )
    {
        // Overwrites only the listed indices and does not refresh the renderer; a null list does
        // nothing.
        if ( jsonCellNoneArray != null )
        {
            for ( int i = 0 ; i < jsonCellNoneArray.Count ; ++i )
            {
                int idx = (int)jsonCellNoneArray[i];
                cellDatas[idx] = ConvertCellData( cellType );
            }
        }
    }

    // host town 맵 정보에서 cell을 계산한다
    public void SetBlockHomeTown( int blockIdx, int cellType )
    {
        TableMap tableMap = TableManager.Instance.Get<TableMap>( );
        // The table entry id 1 is used as the host-town map.
        TableMap.Data mapData = tableMap.GetData( 1 ); // 호스트타운 맵이므로 index 1 고정

        TextAsset jsonFile = ResourceLoader.GetPrefab( ResourceLoader.DATA.PLACE, mapData.place ) as TextAsset;
        JsonData jsonPlace = JsonMapper.ToObject( jsonFile.ToString( ) );

        // Example: blockIdx 2 reads the "cell" list under "cell_block2". A missing key changes no
        // cells, but the grid is still refreshed.
        string blockName = string.Format( "cell_block{0}", blockIdx );
        if ( jsonPlace.Keys.Contains( blockName ) == true )
        {
			GenerateCellBlockDatas( jsonPlace[blockName]["cell"], cellType );
		}

		UpdateGrid( );
	}

    // 타일 셋
    public void SetBlock( JsonData jsonPlace, int mapLevel )
    {
        // For mapLevel n > 0, blocks n through 4 become NONE, so blocks below n stay usable.
        // Example: level 2 blocks cell_block2, 3 and 4. Zero or less leaves the cells as they are,
        // and no refresh is made here.
        if ( mapLevel > 0 )
        {
            // 확장 일 경우 nest 정보에서 현재 mapLevel별 셀 데이터
            for ( int i = mapLevel ; i <= 4 ; ++i )
            {
                string blockName = string.Format( "cell_block{0}", i );

                if ( jsonPlace.Keys.Contains( blockName ) == true )
                {
                    GenerateCellBlockDatas( jsonPlace[blockName]["cell"] );
                }
            }
        }
    }

    // 타일과 오브젝트에 겹치는 영역으로 타일 데이터 갱신
    public void SetObjectsRegion()
	{
		foreach( var item in ObjectManager.Instance.ObjectBaseArray )
		{
			foreach( var itemIdx in item.GetLocateCellIndexArray() )
            {
                // The check compares whole packed values, so only a cell holding exactly the
                // default NONE value is left unmarked.
                if( cellDatas[ itemIdx ] != ConvertCellData( (int)Define.CELLTYPE.NONE ) )
                {
                    cellDatas[itemIdx] = ConvertCellData( (int)Define.CELLTYPE.OBJECT );
                }
            }
		}
	}

    // 타일 오브젝트 배치에 겹칠 때 타일 데이터 갱신
    public void SetObjectRegion( int posX, int posZ, int sizeX, int sizeZ )
    {
        // Marks the footprint OBJECT and skips out-of-grid cells. Unlike SetRegion it also
        // overwrites NONE cells. It does not refresh the renderer.
        for ( int z = 0 ; z < sizeZ ; ++z )
        {
            for ( int x = 0 ; x < sizeX ; ++x )
            {
                if ( CheckInside( posX + x, posZ + z ) == false )
                    continue;

                int index = ( posZ + z ) * cellSizeX + ( posX + x );
                // Already-OBJECT cells are left unchanged, keeping their current material digit.
                if ( ConvertCellType( cellDatas[index] ) == (int)Define.CELLTYPE.OBJECT )
                    continue;

                cellDatas[index] = ConvertCellData( (int)Define.CELLTYPE.OBJECT );
			}
		}
    }

    public void RestoreObjectRegion( int posX, int posZ, int sizeX, int sizeZ )
    {
        // Frees the footprint to NORMAL (NONE cells are skipped), then resets every footprint cell
        // to its type's default material.
        SetRegion( posX, posZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        RestoreRegion( posX, posZ, sizeX, sizeZ );

        UpdateGrid( );
    }

    // 타일 오브젝트 Edit 시작
    public bool StartEditRegion( int posX, int posZ, int sizeX, int sizeZ )
    {
        // The object's own cells are freed first so they do not count against it when placement is
        // tested at the same spot.
        SetRegion( posX, posZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        bool result = CompareRegion( posX, posZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        // Tints the footprint while keeping its types: YELLOW when placeable, ORANGE when not.
        SetRegion( posX, posZ, sizeX, sizeZ, result );

        UpdateGrid( );
        meshRenderer.enabled = true;

        return result;
    }

    public bool UpdateEditRegion( int prevPosX, int prevPosZ, int nextPosX, int nextPosZ, int sizeX, int sizeZ )
    {
        // Clears the tint at the previous position without changing types, then tests and tints
        // the new one.
        RestoreRegion( prevPosX, prevPosZ, sizeX, sizeZ );
        bool result = CompareRegion( nextPosX, nextPosZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        SetRegion( nextPosX, nextPosZ, sizeX, sizeZ, result );

        UpdateGrid( );

        return result;
    }

    // 타일 오브젝트 Edit 완료(배치 가능 하면 배치, 불가능 하면 원래 위치로 돌아감)
    public bool EndEditRegion( int startPosX, int startPosZ, int endPosX, int endPosZ, int sizeX, int sizeZ )
    {
        // Expects StartEditRegion to have freed the start footprint. On success, the end cells
        // become OBJECT and the start cells stay NORMAL.
        bool result = CompareRegion( endPosX, endPosZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        if ( result == true ) // 배치 가능
        {
            // 목표 위치 셋
            SetRegion( endPosX, endPosZ, sizeX, sizeZ, (int)Define.CELLTYPE.OBJECT );
        }
        else // 불가능
        {
            // 원상 복귀
            RestoreRegion( endPosX, endPosZ, sizeX, sizeZ );
            // 원래 위치로 돌아감
            SetRegion( startPosX, startPosZ, sizeX, sizeZ, (int)Define.CELLTYPE.OBJECT );
        }

        UpdateGrid( );
        meshRenderer.enabled = false;

        return result;
    }

    /// <summary>
    /// A new building has no cells of its own to free, so the test runs directly on the current
    /// data.
    /// </summary>
    public bool StartConstructRegion( int posX, int posZ, int sizeX, int sizeZ )
	{
        bool result = CompareRegion( posX, posZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        SetRegion( posX, posZ, sizeX, sizeZ, result );

		UpdateGrid();
		meshRenderer.enabled = true;

        return result;
    }
	
    public bool UpdateConstructRegion( int prevPosX, int prevPosZ, int nextPosX, int nextPosZ, int sizeX, int sizeZ )
    {
        RestoreRegion( prevPosX, prevPosZ, sizeX, sizeZ );
        bool result = CompareRegion( nextPosX, nextPosZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
        SetRegion( nextPosX, nextPosZ, sizeX, sizeZ, result );

        UpdateGrid( );

        return result;
    }

    /// <summary>
    /// Only clears the tint and hides the grid; no cells become OBJECT here, and the renderer is
    /// not refreshed until the next UpdateGrid or ShowMesh.
    /// </summary>
    public void EndConstructRegion( int posX, int posZ, int sizeX, int sizeZ )
    {
        RestoreRegion( posX, posZ, sizeX, sizeZ );

        meshRenderer.enabled = false;
    }

    /// <summary>
    /// Sets type with its default material and skips out-of-grid and NONE cells, so blocked cells
    /// stay blocked.
    /// </summary>
    private void SetRegion( int posX, int posZ, int sizeX, int sizeZ, int cellType )
    {
        for ( int z = 0 ; z < sizeZ ; ++z )
        {
            for ( int x = 0 ; x < sizeX ; ++x )
            {
                if ( CheckInside( posX + x, posZ + z ) == false )
                    continue;

                int index = ( posZ + z ) * cellSizeX + ( posX + x );
                if ( ConvertCellType( cellDatas[index] ) == (int)Define.CELLTYPE.NONE )
                    continue;

                cellDatas[index] = ConvertCellData( cellType );
            }
        }
    }

    /// <summary>
    /// Changes only the material digit, including on NONE cells, so the whole footprint shows the
    /// result.
    /// </summary>
    private void SetRegion( int posX, int posZ, int sizeX, int sizeZ, bool able )
    {
        for ( int z = 0 ; z < sizeZ ; ++z )
        {
            for ( int x = 0 ; x < sizeX ; ++x )
            {
                if ( CheckInside( posX + x, posZ + z ) == false )
                    continue;

                int index = ( posZ + z ) * cellSizeX + ( posX + x );
                int cellType = ConvertCellType( cellDatas[index] );
                int cellMaterial = ( able == true ) ? (int)Define.CELLMATERIAL.YELLOW : (int)Define.CELLMATERIAL.ORANGE;

                cellDatas[index] = ConvertCellData( cellType, cellMaterial );
            }
        }
    }

    /// <summary>
    /// Undoes tinting: NORMAL cells return to GREEN, every other type to RED.
    /// </summary>
    private void RestoreRegion( int posX, int posZ, int sizeX, int sizeZ )
    {
        for ( int z = 0 ; z < sizeZ ; ++z )
        {
            for ( int x = 0 ; x < sizeX ; ++x )
            {
                if ( CheckInside( posX + x, posZ + z ) == false )
                    continue;

                int index = ( posZ + z ) * cellSizeX + ( posX + x );
                int cellType = ConvertCellType( cellDatas[index] );
                int cellData = ConvertCellData( cellType );

                cellDatas[index] = cellData;
            }
        }
    }

    /// <summary>
    /// Fails on the first cell that is out of the grid or of another type. A zero-size region
    /// returns true.
    /// </summary>
    private bool CompareRegion( int posX, int posZ, int sizeX, int sizeZ, int cellType )
    {
        for ( int z = 0 ; z < sizeZ ; ++z )
        {
            for ( int x = 0 ; x < sizeX ; ++x )
            {
                if ( CheckInside( posX + x, posZ + z ) == false )
                    return false;

                int index = ( posZ + z ) * cellSizeX + ( posX + x );
                if ( CompareCellType( cellDatas[index], cellType ) == false )
                    return false;
            }
        }

        return true;
    }

    private bool CheckInside( int posX, int posZ )
    {
        if ( posX < 0 || posX >= cellSizeX || posZ < 0 || posZ >= cellSizeZ )
            return false;

        return true;
    }

    // 타일 타입과 머터리얼값을 조합
    private int ConvertCellData( int cellType, int cellMaterial )
    {
        // Material codes must stay below 10 and index into cellMaterials. Example: type 1 with
        // material 3 packs to 13, read back as 13/10 = 1 and 13%10 = 3.
        return cellType * 10 + cellMaterial;
    }

    // 타일의 타입만 입력받아 조합
    private int ConvertCellData( int cellType )
    {
        // NORMAL defaults to GREEN; NONE, OBJECT and any other type default to RED.
        int cellMaterial = ( cellType == (int)Define.CELLTYPE.NORMAL ) ? (int)Define.CELLMATERIAL.GREEN : (int)Define.CELLMATERIAL.RED;
        return ConvertCellData( cellType, cellMaterial );
    }

    // 타일 타입 확인
    private int ConvertCellType( int cellData )
    {
        return cellData / 10;
    }

    // 타일 머터리얼 확인
    private int ConvertCellMaterial( int cellData )
    {
        return cellData % 10;
    }

    // 타일 타입 비교
    public bool CompareCellType( int cellData, int cellType )
    {
        return ( ConvertCellType( cellData ) == cellType );
    }

    // 타일 갱신
    public void UpdateGrid( )
    {
        // Reads the array, replaces each entry, then assigns it back so the renderer takes the new
        // set.
        Material[] materials = meshRenderer.sharedMaterials;
        for ( int i = 0 ; i < materials.Length ; ++i )
            materials[i] = cellMaterials[ConvertCellMaterial( cellDatas[i] )];

        meshRenderer.sharedMaterials = materials;
    }

    public int[] GetCellData( )
    {
        // Returns the live array itself, so a caller's writes change the grid state and show after
        // the next UpdateGrid.
        return cellDatas;
    }

    // 월드 포지션으로부터 타일이 존재하는지 획인
    public bool IsExistCell( Vector3 worldPosition )
    {
        int[] posXZ = GetCellPosXZ( worldPosition );
        if ( CheckInside( posXZ[0], posXZ[1] ) == false )
            return false;

        // A single-cell comparison tests whether this one cell is NONE.
        if ( CompareRegion( posXZ[0], posXZ[1], 1, 1, (int)Define.CELLTYPE.NONE ) == true )
            return false;

        return true;
    }

    // N * M 타일이 건설가능한지 확인
    public bool CanConstruct( int posX, int posZ, int sizeX, int sizeZ )
    {
        // Every footprint cell must be inside the grid and NORMAL.
        return CompareRegion( posX, posZ, sizeX, sizeZ, (int)Define.CELLTYPE.NORMAL );
    }

    public class CellInfo
    {
        public int Index;
        public int Type;
        public Vector3 Pos;
    };

    // 맵 에디터에서 사용
    public void Generate( int size_x, int size_z, float length, Vector3 offset )
    {
        cellSizeX = size_x;
        cellSizeZ = size_z;
        cellLength = length;
        cellCount = cellSizeX * cellSizeZ;

        this.offset = offset;

        offsetCenter = new Vector3( -cellSizeX * cellLength / 2, 0, -cellSizeZ * cellLength / 2 ) + offset;

        transform.position = Vector3.zero;

        // 그리드 메쉬 생성
        GenerateMesh( );
        GenerateCellDatas( ); // 타일 데이터 생성

        // 타일 오브젝트 비활성
        meshRenderer.enabled = false;
    }

    // 맵 에디터에서 unit 타일 노드 갱신시 필요
    public void ResetCellData( int[] cellNoneData = null )
    {
        // Only marks the listed indices NONE; other cells keep their data and the renderer is not
        // refreshed.
        SetCellNoneDatas( cellNoneData );
    }

    public void SetCellNoneDatas( int[] cellNoneData )
    {
        if ( cellNoneData != null )
        {
            for ( int i = 0 ; i < cellNoneData.Length ; i++ )
            {
                int idx = cellNoneData[i];
                cellDatas[idx] = ConvertCellData( (int)Define.CELLTYPE.NONE );
            }
        }
    }

    public void ToogleShowMesh()
	{
        // Goes through ShowMesh, so nothing changes before a map has been generated.
        ShowMesh(!meshRenderer.enabled);
    }

    public void ShowMesh( bool flag )
    {
        // cellDatas is null until Generate has run; the grid is refreshed before it is shown.
        if ( meshRenderer != null && meshRenderer.sharedMaterials != null && cellDatas != null ) //맵이 로드 되지 않았다면 return
        {
            UpdateGrid();
            meshRenderer.enabled = flag;
        }
    }
    
    public void SetRegionForMapEdit( int posX, int posZ, int cellType )
    {
        // Indices are not bounds-checked. OBJECT cells and cells already of the requested type are
        // left alone.
        int index = posZ * cellSizeX + posX;
        int type = ConvertCellType( cellDatas[index] );
        if ( type == (int)Define.CELLTYPE.OBJECT || type == cellType )
            return;
        cellDatas[index] = ConvertCellData( cellType );

        UpdateGrid( );
    }

    public void SetRegionForDefBattle( int posX, int posZ, int cellType )
    {
        int index = posZ * cellSizeX + posX;
        // The value is stored raw as packed data, not converted from a type, so the caller
        // supplies type * 10 + material.
        cellDatas[index] = cellType;

        UpdateGrid( );
    }

    public void CellStateChange( int posx, int posz, int celltype )
    {
        int index = posz * cellSizeX + posx;
        // Stores the given value as packed data unchanged, as SetRegionForDefBattle does, then
        // refreshes the renderer.
        cellDatas[index] = celltype;

        UpdateGrid( );
    }
}
