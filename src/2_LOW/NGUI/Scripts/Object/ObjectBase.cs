/*
 * Places an object on a cell grid, and handles selecting it and dragging it to a new cell.
 * InitBase and SetPosition store the footprint and cell, then move the transform to the cell's
 * world position plus half the footprint. A drag runs start, update, end. Start records the grab
 * offset and origin cell in static arrays. Update moves the object while CellManager tracks the
 * region. End either commits the new cell and reports the move to PathNodeManager, or puts the
 * object back at the origin. Whether the object can be selected or dragged comes from
 * UpdateUserState or SetSelectAndDrag.
 */
using Global;
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using CodeStage.AntiCheat.ObscuredTypes;


public class ObjectBase : MonoBehaviour
{
    //--------AStar Setting--------//
    protected int cellPosX;
    protected int cellPosZ;

    protected int cellSizeX;
    protected int cellSizeZ;

    protected Vector3 offsetCenter;   //gridObject가 갖는 그리드의 중심으로 가기 위해 더하는 값 ex) 2x2 일때(1,0,1)
    protected bool walkable;    //이 object로 인해 이동이 가능한지 여부 ex) 막힘 블럭 등

    /// <summary>
    /// Static, so every ObjectBase shares these arrays; they hold the offset and origin of
    /// whichever object last began a drag.
    /// </summary>
    protected static int[] dragOffset = new int[2];
    protected static int[] dragStart = new int[2];

    /// <summary>
    /// Fetches the ObjectAttribute on first access and adds one if the GameObject has none, so the
    /// getter never returns null.
    /// </summary>
    public ObjectAttribute Attr
    {
        get
        {
            if(_attr == null)
            {
                _attr = GetComponent<ObjectAttribute>();
                if (_attr == null)
                    _attr = gameObject.AddComponent<ObjectAttribute>();
            }
            return _attr;
        }
    }

    private Transform tran;
    protected bool canDrag;
    protected bool canSelect;
    protected ObjectAttribute _attr;

    protected int users_bldg_idx;
    protected int bldg_idx;
    protected DEF_BLDG_TYPE bldg_type;
    protected string bldg_name;

    protected int level;

    protected DEF_BLDG_STATUS state;
    protected Vector3 orgScale = Vector3.one;

    private StateEffect _stateEffect;
    public Vector2 BasisVector2;

    public int TargetLayer;
    
    public int UsersBldgIdx
    {
        get { return users_bldg_idx; }
    }

    public DEF_BLDG_TYPE BldgType
    {
        get { return bldg_type; }
    }

    public string Name
    {
        get { return bldg_name; }
    }

    public int Level
    {
        get { return level; }
    }

    public int Bldgidx
    {
        get { return bldg_idx; }
    }

    public DEF_BLDG_STATUS State
    {
        get { return state; }
    }

    protected Transform tr
    {
        get
        {
            if (tran == null) tran = transform;
            return tran;
        }
    }

    public StateEffect stateEffect
    {
        get
        {
            if (_stateEffect == null)
                _stateEffect = tr.GetComponent<StateEffect>();
            return _stateEffect;
        }
    }

    public bool CanDrag
    {
        get { return canDrag; }
    }

    public bool CanSelect
    {
        get { return canSelect; }
    }

    public int CellPosX
    {
        get { return cellPosX; }
    }

    public int CellPosZ
    {
        get { return cellPosZ; }
    }

    public int CellSizeX
    {
        get { return cellSizeX; }
    }

    public int CellSizeZ
    {
        get { return cellSizeZ; }
    }

    public Vector3 OffsetCenter
    {
        get { return offsetCenter; }
    }

    public bool Walkable
    {
        get { return walkable; }
    }

    public Vector3 OrgScale
    {
        get { return orgScale; }
        set { orgScale = value; }
    }

    //-------------------------PlayerGroup-------------------------//
    protected WeakReference WeakGroup;

    /// <summary>
    /// The group lookup by layer and keyIdx runs only on the first access; after that the cached
    /// weak reference is reused, so this returns null once the group has been collected.
    /// </summary>
    public PlayerGroup playerGroup
    {
        get
        {
            if (WeakGroup == null)
                WeakGroup = new WeakReference(CommanderManager.instance.Get_FindPlayerGroup(keyLayer, keyIdx));
            return WeakGroup.Target as PlayerGroup;
        }
    }

    public ObscuredInt keyLayer
    {
        get { return (ObscuredInt)gameObject.layer; }
    }

    public ObscuredString keyIdx { get; set; }

    //----------------------------------------------------------//

    public Vector3 GetPosition()
    {
        return tr.position;
    }

    protected ObjectView objectView;
    protected virtual void Awake()
    {
        objectView = new ObjectView(transform);
    }

    /// <summary>
    /// The fields must be set before UpdatePosition, because it reads the cell position and
    /// offsetCenter. For a 3x2 footprint, offsetCenter is (1.5, 0, 1).
    /// </summary>
    protected void InitBase(int sizeX, int sizeZ, int posX, int posZ, bool walkable)
    {
        cellSizeX = sizeX;
        cellSizeZ = sizeZ;
        cellPosX = posX;
        cellPosZ = posZ;

        this.walkable = walkable;
        offsetCenter = VVector3.GetVec3(sizeX / 2f, 0, sizeZ / 2f);

        UpdatePosition();
        Attr.Reset();
    }

    public virtual void PlayShake() { }

    /// <summary>
    /// Returns row-major grid indices for every cell the footprint covers, z rows first. With a
    /// grid width of 10, position (2,3) and size 2x2, this gives 32, 33, 42, 43.
    /// </summary>
    public int[] GetLocateCellIndexArray()
    {
        int gridSizeX = CellManager.Instance.CellSizeX;
        List<int> indexList = new List<int>();

        for (int i = 0; i < cellSizeZ; i++)
        {
            for (int j = 0; j < cellSizeX; j++)
            {
                int index = (i + cellPosZ) * gridSizeX + (j + cellPosX);

                indexList.Add(index);
            }
        }

        return indexList.ToArray();
    }

    public void SetPosition(int posX, int posZ)
    {
        cellPosX = posX;
        cellPosZ = posZ;

        UpdatePosition();
    }

    public void SetOrgScale(Vector3 newOrgScale)
    {
        orgScale = newOrgScale;
    }

    /// <summary>
    /// Overwrites the world position directly from the cell corner plus offsetCenter, so any
    /// tweened offset is replaced.
    /// </summary>
    void UpdatePosition()
    {
        Vector3 pos = CellManager.Instance.GetWorldPosition(cellPosX, cellPosZ);

        transform.position = pos + offsetCenter;
    }

    public virtual void Init(int sizeX, int sizeZ, int posX, int posZ, bool walkable, params object[] args)
    {
        InitBase(sizeX, sizeZ, posX, posZ, walkable);
    }

    public void RenderInit() {
        // This uses sharedMaterial, so the black rim color applies to every renderer that shares
        // the material.
        if(matRenderer != null)
        matRenderer.sharedMaterial.SetColor("_RimColor", Color.black);
    }

    public virtual void OnSelect(bool isSelect)
    {
        if (!canSelect) return;

        // Pops the scale to 1.2x and lifts the object 0.2 units, then starts a 0.1s tween at 0.1s
        // that brings both back to orgScale and Y 0.
        if (isSelect)
        {
            LeanTween.scale(gameObject, orgScale*1.2f, 0.2f).setEase(LeanTweenType.easeOutElastic);
            LeanTween.scale(gameObject, orgScale, 0.1f).setEase(LeanTweenType.easeInSine).setDelay(0.1f);

            LeanTween.moveLocalY(gameObject, 0.2f, 0.2f).setEase(LeanTweenType.easeOutElastic);
            LeanTween.moveLocalY(gameObject, 0f, 0.1f).setEase(LeanTweenType.easeInSine).setDelay(0.1f);
        }
        else
        {
            // Cancelling every tween on the GameObject and then snapping the scale and local Y
            // keeps a half-finished pop from leaving it enlarged or raised.
            LeanTween.cancel(gameObject);

            tr.localScale = orgScale;
            Vector3 pos = tr.localPosition;
            pos.Set(pos.x, 0, tr.localPosition.z);
            tr.localPosition = pos;
        }
    }

    protected virtual void OnPress(bool isPress)
    {
        if (!canSelect) return;
    }

    public virtual void OnHit(int damage, Transform trBoomPos = null, bool isMultiBoom = false, bool isForce = false) { }

    public virtual void DragSkill_InBounds(Color _color){
        
    }

    public virtual void DragSkill_OutBounds()
    {

    }
    /// <summary>
    /// 로비에서의 블럭 선택 불가 처리
    /// </summary>
    public virtual void UpdateUserState()
    {
        // Dragging is always turned off here; selection is allowed only in the NORMAL or RECON
        // user states.
        canDrag = false;

        if (GameMain.Instance.UserState == GameMain.USER_STATE.NORMAL || GameMain.Instance.UserState == GameMain.USER_STATE.RECON)
            canSelect = true;
        else
            canSelect = false;
    }

    protected virtual void Moved(int lastPosX, int lastPosZ, int newPosX, int newPosZ)
    {
        // Passes both the old and the new cell with the footprint size, so the pathfinding grid
        // can update both areas.
        PathNodeManager.Instance.UpdateObjectArea(this, lastPosX, lastPosZ, newPosX, newPosZ, cellSizeX, cellSizeZ);
    }

    public virtual void SetDragAnim(bool flag)
    {
    }
    /// <summary>
    /// ===== 오브젝트 z축 위치 계산 =====
    /// </summary>
    /// <returns></returns>
    protected virtual int SortLayer()
    {
        // The angle and distance only rebuild the offset from the basis point, so x and z are the
        // absolute axis differences and the result is their rounded Manhattan sum. Example: basis
        // (0,0) and position (3,4) give theta 5, x 3, z 4, result 7.
        Vector2 position = VVector2.GetVec2(tr.position.x, tr.position.z);
        Vector2 distance = GameMain.Instance.basisVector2 - position;

        float angle = Mathf.Atan2(distance.y, distance.x);
        float theta = Vector2.Distance(position, GameMain.Instance.basisVector2);

        float x = Mathf.Abs(theta * Mathf.Cos(angle));
        float z = Mathf.Abs(theta * Mathf.Sin(angle));
        BasisVector2 = VVector2.GetVec2(x, z);

        //Z축 방향에 보정값을 넣어서 랜더링 작업시 우선순위 처리
        int result = Mathf.RoundToInt(x + z);
        return result;
    }

    public Renderer matRenderer;

    public virtual void ComputeRenderQ(bool forceTop = false)
    {
    }
    public Color rimColor;

    [Range(0, 10)]
    public float rimPower;

    [Range(0.1f, 1.0f)]
    public float delayRimlight;

    void OnDragStart(Vector3 worldPosition)
    {

        if (!canDrag) return;
        // Forces the object to the top render order while it is being dragged.
        ComputeRenderQ(true);
        SetDragAnim(true);

        int[] result = CellManager.Instance.GetCellPosXZ(worldPosition);
        // Keeps the grab point: grabbing cell (5,7) on an object at (4,6) gives offset (1,1), so
        // later pointer cells are shifted back by it.
        dragOffset[0] = result[0] - cellPosX;
        dragOffset[1] = result[1] - cellPosZ;

        dragStart[0] = cellPosX;
        dragStart[1] = cellPosZ;

        // Construct mode and edit mode use separate CellManager regions. The returned flag drives
        // the edit-cell view.
        if (ObjectManager.Instance.IsConstruct)
        {
            bool isWalk = CellManager.Instance.StartConstructRegion(cellPosX, cellPosZ, cellSizeX, cellSizeZ);
            objectView.UpdateGridObjectEditCell(isWalk);
        }
        else
        {
            bool isWalk = CellManager.Instance.StartEditRegion(cellPosX, cellPosZ, cellSizeX, cellSizeZ);
            objectView.UpdateGridObjectEditCell(isWalk);
        }

    }

    void OnDragUpdate(Vector3 worldPosition)
    {
        if (!canDrag) return;

        int[] result = CellManager.Instance.GetCellPosXZ(worldPosition);
        // Removes the grab offset, so the result is the object's new corner cell.
        result[0] = result[0] - dragOffset[0];
        result[1] = result[1] - dragOffset[1];
        if (ObjectManager.Instance.IsConstruct)
        {
            // The current cellPos is still the previous position here; SetPosition must come after
            // the region update so that CellManager sees both the old and the new cell.
            bool isWalk = CellManager.Instance.UpdateConstructRegion(cellPosX, cellPosZ, result[0], result[1], cellSizeX, cellSizeZ);
            objectView.UpdateGridObjectEditCell(isWalk);
        }
        else
        {
            bool isWalk = CellManager.Instance.UpdateEditRegion(cellPosX, cellPosZ, result[0], result[1], cellSizeX, cellSizeZ);
            objectView.UpdateGridObjectEditCell(isWalk);
        }

        SetPosition(result[0], result[1]);

    }

    void OnDragEnd(Vector3 worldPosition)
    {
        if (!canDrag) return;

        SetDragAnim(false);

        // In construct mode the drag ends here, without recomputing render order or ending the
        // region; the object stays where the last update put it.
        if (ObjectManager.Instance.IsConstruct) return;

        ComputeRenderQ(false);

        int[] result = CellManager.Instance.GetCellPosXZ(worldPosition);
        result[0] = result[0] - dragOffset[0];
        result[1] = result[1] - dragOffset[1];

        // Checked against the origin recorded at drag start, not the last intermediate cell.
        bool isWalk = CellManager.Instance.EndEditRegion(dragStart[0], dragStart[1], result[0], result[1], cellSizeX, cellSizeZ);
        if (isWalk == true)
        {
            SetPosition(result[0], result[1]);
            // Moved runs only when the cell really changed, so dropping in place does not touch
            // the path nodes.
            if (dragStart[0] != result[0] || dragStart[1] != result[1])
            {
                Moved(dragStart[0], dragStart[1], result[0], result[1]);
            }
        }
        else
        {
            // Placement refused: the object goes back to its origin cell.
            SetPosition(dragStart[0], dragStart[1]);
        }


    }

    public void SetSelectAndDrag(bool flag)
    {
        canDrag = canSelect = flag;
    }

    public void ShowGround(bool flag)
    {
        // objectView is created in Awake, so it can still be null before Awake has run.
        if(objectView != null)
            objectView.ShowGround(flag);
    }
}
