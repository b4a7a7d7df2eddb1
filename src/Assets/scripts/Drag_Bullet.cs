/*
 * Builds and drives a flat guide mesh shown while a skill is being dragged. The shape is a
 * rectangle for the pierce arrow, a map-wide strip for vertical or horizontal sweeps, or a fan of
 * triangles for a circular sector or circle. Each Create_ method writes the mesh, assigns a guide
 * material from Resources, adds a MeshCollider if none exists, sets the DragMesh layer and leaves
 * the object inactive. The Update methods then show, move or rotate it from the pointer. While it
 * is active, trigger enter and exit events tint DragHit_Event targets and keep dragHitList as the
 * set currently inside the guide.
 */
using Global;
using JalroRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Drag_Bullet : MonoBehaviour
{
    private Mesh mesh;
    private MeshCollider meshCollider;
    private MeshFilter meshFilter;
    /// <summary>
    /// Compared directly with other.gameObject.layer, so this holds a layer index, not a bit mask.
    /// </summary>
    public int targetLayer;
    private Transform trs;
    /// <summary>
    /// Created in Start; OnTriggerEnter checks Contains before adding, so each DragHit_Event
    /// appears at most once.
    /// </summary>
    private List<DragHit_Event> dragHitList;
    public DragType dragtype = DragType.NONE;
    /// <summary>
    /// Create_CircularSectorMesh stores its step angle in degrees here.
    /// </summary>
    public float radius;
    /// <summary>
    /// Half width, 1 and half height of the vertical or horizontal rectangle.
    /// </summary>
    public Vector3 size;
    /// <summary>
    /// Bit flags read by the trigger handlers, which test ALL, MINION, AVATAR and BLDG in that
    /// order and use only the first branch that matches.
    /// </summary>
    public TARGETLIST targetList = TARGETLIST.NONE;
    public bool isHeal;
    /// <summary>
    /// Copied from CellManager.Instance.Offset; these values pin the fixed axis of the vertical and
    /// horizontal strips.
    /// </summary>
    public float Mapoffsetx;
    public float Mapoffsetz;
    /// <summary>
    /// Signed step angle of the fan; it is negated when the requested degree is negative.
    /// </summary>
    public float currentIntervaldegree = 0;
    public enum DragType { NONE, PIRECE, CIRCULARSECTOR, CIRCLE, VERTICAL, HORIZON };
    public List<DragHit_Event> DragHitList { get { return dragHitList; } }
    /// <summary>
    /// Last position the guide was placed at; the vertical and horizontal updates also publish it
    /// as BulletManager.rangeCenter.
    /// </summary>
    public Vector3 lookpoint;
    private float degree;

    /// <summary>
    /// The flag is added only when it shares no bit with targetList, so a multi-bit value that
    /// overlaps any existing bit is not added at all.
    /// </summary>
    public void AddTarget(TARGETLIST addtarget)
    {
        if ((targetList & addtarget) == 0)
        {
            targetList |= addtarget;
        }
    }

    public void ClearTarget()
    {
        targetList = TARGETLIST.NONE;
    }
    
    private void Start()
    {
        dragHitList = new List<DragHit_Event>();
    }

    private void OnEnable()
    {
        // The layer is reassigned on every enable, not only when a mesh is created.
        gameObject.layer = LayerMask.NameToLayer("DragMesh");

        // OnEnable runs before Start on the first activation, so the list can still be null here.
        if (dragHitList != null)
        {
            dragHitList.Clear();
        }

        // Any exception from the scene check or the tweens is swallowed, so the rest of OnEnable
        // still runs.
        try
        {
            if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE)
            {
                Vector3 goalScale = transform.localScale;

                // A zero-length tween snaps the scale to zero, and the next tween grows it back to
                // the saved scale over 0.3 s with an ease-out-back overshoot.
                LeanTween.scale(gameObject, Vector3.zero, 0f);
                LeanTween.scale(gameObject, goalScale, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { });
            }
        }
        catch { }

        // trs is only set here. UpdateVertical, UpdateHorizon and UpdateMove activate the object
        // first, which runs OnEnable and sets trs before they use it.
        trs = transform;
    }

    /// <summary>
    /// Takes the angle of the screen vector from shootpos to this object's screen position.
    /// Example: if the object is directly above shootpos on screen, atan2 gives 90, so a pierce
    /// guide gets -43 and a sector guide gets -90. Other drag types stay at 0.
    /// </summary>
    public void UpdateLook(Vector3 shootpos)
    {/////////////////////////////////////////  각도,,,,
        Vector3 screenUnitPos = TouchProcessor.Instance.WorldToScreenPoint(transform.position);
        Vector3 tempVec = screenUnitPos - shootpos;
        float angle = Mathf.Atan2(tempVec.y, tempVec.x) * Mathf.Rad2Deg;
        float arrowAngle = 0.0f;

        // 드래그타입에 따른 각도보정
        if (dragtype == DragType.PIRECE) {
            arrowAngle = angle - 133.0f;
        } else if (dragtype == DragType.CIRCULARSECTOR) {
            arrowAngle = angle - 180.0f;
        }

        // Rotating about -Vector3.up is the same as a Y-axis rotation by the negated angle.
        trs.rotation = Quaternion.AngleAxis(arrowAngle, -Vector3.up);
    }

    /// <summary>
    /// Uses trs, so OnEnable must have run at least once before this call.
    /// </summary>
    public void VerticalNHorizonInit()
    {
        trs.rotation = Quaternion.identity;
        trs.position = CellManager.Instance.Offset;
    }

    /// <summary>
    /// x follows the pointer while z stays at the map offset. The height of 0.1 keeps the strip
    /// just above the ground.
    /// </summary>
    public void UpdateVertical(Vector3 pos)
    {
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        trs.rotation = Quaternion.identity;

        trs.position = VVector3.GetVec3(pos.x, 0.1f, Mapoffsetz);
        lookpoint = trs.position;

        BulletManager.Instance.rangeCenter = lookpoint;
    }

    /// <summary>
    /// Mirrors UpdateVertical: z follows the pointer while x stays at the map offset.
    /// </summary>
    public void UpdateHorizon(Vector3 pos)
    {
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        trs.rotation = Quaternion.identity;

        trs.position = VVector3.GetVec3(Mapoffsetx, 0.1f, pos.z);
        lookpoint = trs.position;

        BulletManager.Instance.rangeCenter = lookpoint;
    }

    /// <summary>
    /// Keeps the last z, resets x to the map offset and republishes the centre. Unlike the other
    /// updates, it does not activate the object.
    /// </summary>
    public void UpdateHorVer_Rot()
    {
        trs.rotation = Quaternion.identity;

        trs.position = VVector3.GetVec3(Mapoffsetx, 0.1f, lookpoint.z);
        lookpoint = trs.position;

        BulletManager.Instance.rangeCenter = lookpoint;
    }

    /// <summary>
    /// Same angle correction as the overload above, but measured from the current mouse position;
    /// it also records lookpoint.
    /// </summary>
    public void UpdateLook()
    {    /////////////////////////////////////////  앵글,,,,
        Vector3 screenUnitPos = TouchProcessor.Instance.WorldToScreenPoint(transform.position);
        Vector3 tempVec = screenUnitPos - Input.mousePosition;
        float angle = Mathf.Atan2(tempVec.y, tempVec.x) * Mathf.Rad2Deg;
        float arrowAngle = 0.0f;

        // 드래그타입에 따른 각도보정
        if (dragtype == DragType.PIRECE) {
            arrowAngle = angle - 133.0f;
        } else if (dragtype == DragType.CIRCULARSECTOR) {
            arrowAngle = angle - 180.0f;
        }

        trs.rotation = Quaternion.AngleAxis(arrowAngle, -Vector3.up);
        lookpoint = trs.position;
    }

    public void UpdateMove(Vector3 pos)
    {
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        trs.position = pos;
        lookpoint = trs.position;
    }

    /// <summary>
    /// Builds a quad that is width wide along z and runs from local x + 2 to local x + range + 1
    /// along x. Because width is an int, width / 2 truncates. Example: range 5, width 3 and origin
    /// 0 give x from 2 to 6 and z from -1 to 1.
    /// </summary>
    public void Create_PireceMesh(int range, int width, int targetlayer)
    {
        targetLayer = targetlayer;

        dragtype = DragType.PIRECE;

        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uv = new List<Vector2>();

        mesh = GetComponent<MeshFilter>().mesh;

        Material mt = Resources.Load<Material>("Material/GuideArrow");

        float x = base.transform.localPosition.x + 2.0f;
        float y = base.transform.localPosition.y + 0.05f;
        float z = base.transform.localPosition.z;

        vertices.Add(new Vector3(x, y, z - (width / 2)));
        vertices.Add(new Vector3(x, y, z + (width / 2)));
        vertices.Add(new Vector3(x + range - 1, y, z + (width / 2)));
        vertices.Add(new Vector3(x + range - 1, y, z - (width / 2)));

        // Two triangles, (0,1,3) and (1,2,3), cover the quad, and the UVs map its corners onto the
        // full 0 to 1 texture range.
        triangles.Add(0);
        triangles.Add(1);
        triangles.Add(3);
        triangles.Add(1);
        triangles.Add(2);
        triangles.Add(3);

        uv.Add(VVector2.GetVec2(0.0f, 0.0f));
        uv.Add(VVector2.GetVec2(0.0f, 1.0f));
        uv.Add(VVector2.GetVec2(1.0f, 1.0f));
        uv.Add(VVector2.GetVec2(1.0f, 0.0f));

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv.ToArray();
        mesh.RecalculateNormals();
        {
            MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
            mr.material = mt;

            // A collider is added and given this mesh only the first time; later calls leave an
            // existing collider untouched.
            if (GetComponent<MeshCollider>() == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
                meshCollider.sharedMesh.RecalculateBounds();
            }

            // Until UpdateLook overwrites the rotation, this turns the mesh's +x length toward the
            // parent's +z.
            transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
            gameObject.layer = LayerMask.NameToLayer("DragMesh");

            // The guide stays hidden until one of the Update methods activates it.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On each resume, spaced by a 0.1 s wait, this lowers the texture x offset by twice the
    /// frame's delta time. The loop ends once the object is inactive.
    /// </summary>
    IEnumerator ArrowAnimation(MeshRenderer renderer)
    {
        float speed = 2.0f;
        float offset = 0f;
        while (gameObject.activeInHierarchy)
        {
            offset -= Time.deltaTime * speed; //또는, timePass에 speed곱해도 됨.
            renderer.material.mainTextureOffset = VVector2.GetVec2(offset, 0);
            yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        }
    }


    /// <summary>
    /// Builds a rectangle centred on the local position, width along x and height along z. Example:
    /// width 20 and height 4 give x from -10 to 10, z from -2 to 2 and size (10, 1, 2).
    /// </summary>
    public void Create_VerticalnHorizon(DragType dragtype, int targetlayer, float width, float height )
    {
        Mapoffsetx = CellManager.Instance.Offset.x;
        Mapoffsetz = CellManager.Instance.Offset.z;
        this.dragtype = dragtype;
        targetLayer = targetlayer;

        size = VVector3.GetVec3(width/2, 1, height/2);

        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uv = new List<Vector2>();

        mesh = GetComponent<MeshFilter>().mesh;
        
        Material mt = null;
        // Only HORIZON and VERTICAL load a material; any other type assigns null.
        if (dragtype == DragType.HORIZON)
        {
            mt = Resources.Load<Material>("Material/GuideHorizon");
        }
        else if (dragtype == DragType.VERTICAL)
        {
            mt = Resources.Load<Material>("Material/GuideVertical");
        }


        float x = base.transform.localPosition.x;
        float y = base.transform.localPosition.y + 0.05f;
        float z = base.transform.localPosition.z;
        vertices.Add(new Vector3(x - width / 2, y, z - height / 2));
        vertices.Add(new Vector3(x - width / 2, y, z + height / 2));
        vertices.Add(new Vector3(x + width / 2, y, z + height / 2));
        vertices.Add(new Vector3(x + width / 2, y, z - height / 2));


        triangles.Add(0);
        triangles.Add(1);
        triangles.Add(3);
        triangles.Add(1);
        triangles.Add(2);
        triangles.Add(3);

        uv.Add(VVector2.GetVec2(0.0f, 0.0f));
        uv.Add(VVector2.GetVec2(0.0f, 1.0f));
        uv.Add(VVector2.GetVec2(1.0f, 1.0f));
        uv.Add(VVector2.GetVec2(1.0f, 0.0f));

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv.ToArray();
        mesh.RecalculateNormals();
        {
            MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
            mr.material = mt;

            if (GetComponent<MeshCollider>() == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
                meshCollider.sharedMesh.RecalculateBounds();
            }

            transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
            gameObject.layer = LayerMask.NameToLayer("DragMesh");
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Builds a fan from the local origin with one triangle per step of intervaldregee degrees,
    /// starting at 0 degrees (+x) and sweeping toward degree. Each point lies at length from the
    /// centre.
    /// </summary>
    public void Create_CircularSectorMesh(DragType dragtype, bool isHeal,int targetlayer, float degree = 90.0f, float intervaldregee = 5.0f, float length = 14)
    {
        this.isHeal = isHeal;
        targetLayer = targetlayer;
        this.dragtype = dragtype;

        Vector3[] vertices = new Vector3[0];
        int[] triangles = new int[0];
        Vector2[] uv = new Vector2[0];
        Vector2 uvcen = VVector2.GetVec2(0.5f, 0.5f);

        mesh = GetComponent<MeshFilter>().mesh;

        Material mt = null;
        if (dragtype == DragType.CIRCULARSECTOR)
        {
            mt = Resources.Load<Material>("Material/GuideCircularSector");
        }
        else if (dragtype == DragType.CIRCLE)
        {
            mt = Resources.Load<Material>("Material/GuideCircle");
        }

        float uvlength = 0.5f;
        int count;
        float startDgr, endDgr, sdv, sdr, edv, pl;
        int prevvertexcount = 0;
        float dgr = 0; //각도
        float x, z, cx, cz, lx, lz;
        int r, t, v; // 꼭짓점 인덱스, 삼각형 인덱스 , 꼭짓점 총 갯수


        #region 각도조정
        // Values above 360 are capped at one full turn.
        if (degree >= 360.0f)
        {
            degree = 360.0f; //각도 계산후 에러 나는 거 예방용
        }
        #endregion



        radius = intervaldregee;
        currentIntervaldegree = Mathf.Abs(intervaldregee);

        // The slice count is |degree| / step, rounded up when there is a remainder. Example:
        // degree 100 and step 30 give 3 whole slices plus 1, so v = 4.
        v = (int)(Mathf.Abs(degree) / currentIntervaldegree);
        if((degree % intervaldregee)!= 0)
        {
            v++;
        }


        // A negative degree makes the sweep run toward negative angles.
        if (degree < 0)
        {
            currentIntervaldegree = -currentIntervaldegree;
        }


        // prevvertexcount is a local starting at 0, so the arrays are allocated whenever v is
        // nonzero.
        if (prevvertexcount != v)
        {
            mesh.Clear();
            // Vertex 0 is the centre, and each slice has its own two rim vertices, giving 2v + 1
            // vertices and 3v triangle indices.
            vertices = new Vector3[(v * 2) + 1];
            triangles = new int[(v) * 3];
            uv = new Vector2[(v * 2) + 1];

            vertices[0] = Vector3.zero;
            uv[0] = uvcen;  //0번 인덱스는 현재 객체의 로컬좌표 중심점

            prevvertexcount = v;
        }

        count = 0;
        startDgr = dgr; //0~,,,, 처음 시작 각도
        endDgr = degree + dgr; //마지막 끝남긴 각도 ,,,,,

        while (count < v) /////////////삼각형 만들기,,,,,
        {
            // The slice end is clamped to endDgr so the last partial slice stops exactly there.
            // Example: with degree 100 and step 30, the slices are 0–30, 30–60, 60–90 and 90–100.
            sdv = startDgr + currentIntervaldegree;
            if (degree > 0)
            {
                if (sdv > endDgr)
                {
                    sdv = endDgr;
                }
            }
            else
            {
                if (sdv < endDgr)
                {
                    sdv = endDgr;
                }
            }

            // Multiplying by pi/180 converts degrees to radians.
            sdr = 0.017453292f * startDgr; //시작각도
            edv = 0.017453292f * sdv;

            cx = Mathf.Cos(sdr);
            cz = Mathf.Sin(sdr);
            lx = Mathf.Cos(edv);
            lz = Mathf.Sin(edv);

            // Slice count uses vertex 2·count + 1 for its start edge and the next vertex for its
            // end edge. Cos goes to x and sin goes to z, so angles grow from +x toward +z.
            r = count * 2 + 1;
            t = count * 3;
            vertices[r].x = cx * length;
            vertices[r].y = 0;
            vertices[r].z = cz * length;

            r += 1;
            vertices[r].x = lx * length;  //마지막 각도 insex
            vertices[r].y = 0;
            vertices[r].z = lz * length;

            // The winding order flips for negative sweeps so every triangle faces the same side as
            // in a positive sweep.
            triangles[t + 0] = 0;  //인덱스
            if (degree > 0)
            {
                triangles[t + 1] = r;
                triangles[t + 2] = r - 1; //마지막 각도 index
            }
            else
            {
                triangles[t + 1] = r - 1;
                triangles[t + 2] = r; //마지막 각도 index
            }

            /////////////textre 처리
            pl = length;
            // The rim is mapped onto a circle of radius 0.5 around UV (0.5, 0.5); for example,
            // angle 0 gives (1, 0.5). A non-positive length mirrors the mapping through the
            // centre.
            if (pl > 0)
            {
                uv[r - 1].x = cx * uvlength + uvcen.x;
                uv[r - 1].y = cz * uvlength + uvcen.y;
                uv[r].x = lx * uvlength + uvcen.x;  //마지막 각도 insex
                uv[r].y = lz * uvlength + uvcen.y;
            }
            else
            {
                uv[r - 1].x = -cx * uvlength + uvcen.x;
                uv[r - 1].y = -cz * uvlength + uvcen.y;
                uv[r].x = -lx * uvlength + uvcen.x;  //마지막 각도 insex
                uv[r].y = -lz * uvlength + uvcen.y;
            }

            startDgr += currentIntervaldegree;
            count++;
        }


        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // The MeshFilter is looked up by type name and given the same mesh under a fixed name.
        meshFilter = (MeshFilter)GetComponent("MeshFilter");
        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "CircularSectorMesh";
        // This branch refreshes the existing collider with the new vertices. It relies on
        // meshCollider having been set by an earlier Create_ call on this component.
        if (GetComponent<MeshCollider>() != null)
        {
            meshCollider.sharedMesh = mesh;
            meshCollider.sharedMesh.RecalculateBounds();
        }

        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        mr.material = mt;

        if (GetComponent<MeshCollider>() == null)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = mesh;
            meshCollider.sharedMesh.RecalculateBounds();
        }

        // The fan is raised one unit above its parent.
        gameObject.transform.localPosition = Vector3.up;
        gameObject.layer = LayerMask.NameToLayer("DragMesh");

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Minion and avatar colliders carry the event component on their parent, while buildings carry
    /// it on the collider itself.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == targetLayer)
        {
            DragHit_Event targetEvent = null;
            if ((targetList & TARGETLIST.ALL) != 0)
            {
                if(other.CompareTag("Minion") || other.CompareTag("Avatar"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
                else if (other.CompareTag("Building"))
                {
                    targetEvent = other.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.MINION) != 0)
            {
                if (other.CompareTag("Minion"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.AVATAR) != 0)
            {
                if (other.CompareTag("Avatar"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.BLDG) != 0)
            {
                if (other.CompareTag("Building"))
                {
                    targetEvent = other.GetComponent<DragHit_Event>();
                }
            }

            // Heal guides skip avatars without tinting them. Other hits are tinted green for heal
            // or red otherwise and recorded once.
            if (targetEvent != null && !dragHitList.Contains(targetEvent))
            {
                if (isHeal && other.CompareTag("Avatar"))
                {
                    return;
                }

                if (isHeal)
                {
                    targetEvent.DragSkill_InBounds(Color.green);
                }
                else
                {
                    targetEvent.DragSkill_InBounds(Color.red);
                }

                dragHitList.Add(targetEvent);
            } 
        }
    }

    /// <summary>
    /// Uses the same lookup as OnTriggerEnter. Any matched target is reset to white, including ones
    /// that were skipped on entry, and removed from the list if present.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == targetLayer)
        {
            DragHit_Event targetEvent = null;
            if ((targetList & TARGETLIST.ALL) != 0)
            {
                if (other.CompareTag("Minion") || other.CompareTag("Avatar"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
                else if (other.CompareTag("Building"))
                {
                    targetEvent = other.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.MINION) != 0)
            {
                if (other.CompareTag("Minion"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.AVATAR) != 0)
            {
                if (other.CompareTag("Avatar"))
                {
                    targetEvent = other.transform.parent.GetComponent<DragHit_Event>();
                }
            }
            else if ((targetList & TARGETLIST.BLDG) != 0)
            {
                if (other.CompareTag("Building"))
                {
                    targetEvent = other.GetComponent<DragHit_Event>();
                }
            }

            if (targetEvent != null)
            {
                targetEvent.DragSkill_OutBounds(Color.white);

                if (dragHitList.Contains(targetEvent))
                {
                    dragHitList.Remove(targetEvent);
                }
            }
        }
    }

    /// <summary>
    /// 가이드 드래그 완성 시 발생되는 부분
    /// </summary>
    public void DragBuild_Clear()
    {
        // The list is null until Start has run.
        if(dragHitList != null)
        {
            for(int i =0; i< dragHitList.Count; i++)
            {
                
            }
            dragHitList.Clear();
        }
    }    
}
