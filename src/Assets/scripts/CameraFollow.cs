using UnityEngine;
using Global;

public class CameraFollow : MonoBehaviour
{

    public static CameraFollow instance;

    public GameObject target;

    Transform thisTransform;

    // Set the distance between the target ship and the camera in the x & z
    public float distanceFromTarget = 10.0f;

    // Set the height above the target to get a good view
    public float camHeight = 1.0f;

    // Damping effects
    public float rotationDamp;
    /// <summary>
    /// Only posDamp scales the SmoothDamp time; rotationDamp is multiplied by deltaTime as the
    /// Slerp fraction.
    /// </summary>
    public float posDamp = 4.0f;

    public Vector2 posGab;

    bool m_endNull;
    float m_followTime;
    float m_deltaFollowTime;

    void Awake()
    {
        instance = this;
        thisTransform = GetComponent<Transform>();
    }

    /// <summary>
    /// 타겟을 즉시 추적
    /// </summary>
    /// <param name="targetObj">추적할 타겟 객체</param>
    public void SetTargetImmediate(GameObject targetObj)
    {
        target = targetObj;

        if (target == null)
            return;

        // 추적할 객체의 방향으로 카메라의 방향 전환 Slerp를 이용해 부드럽게 전환하고 있음. 
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, target.transform.rotation, rotationDamp * Time.deltaTime);

        // 카메라의 목적지 : 추적대상 위치 - 추적대상의 Forward방향 * 거리
        Vector3 tempPos = target.transform.position;
        // Offsets along the camera's own forward, taken after the partial Slerp above, not along
        // the target's forward.
        tempPos -= thisTransform.forward * distanceFromTarget;

        // 카메라의 위치를 tempPos 위치로 변경한다.
        thisTransform.position = tempPos;

        // Clearing target means LateUpdate does not keep following; this call places the camera
        // once.
        target = null;
    }

    /// <summary>
    /// 카메라가 따라갈 객체 설정
    /// </summary>
    /// <param name="targetObj">추적할 타겟 객체</param>
    /// <param name="isEndNull">따라가는게 끝나면 추적 대상을 지울 건지의 여부</param>
    public void SetTarget(GameObject targetObj, bool isEndNull = false, float followTime = 0.0f)
    {
        SetTarget(targetObj, VVector2.GetVec2(0.0f, 0.0f), isEndNull, followTime);
    }

    public void SetTarget(GameObject targetObj, Vector2 gab, bool isEndNull)
    {
        SetTarget(targetObj, gab, isEndNull, 0.0f);
    }

    public void SetTarget(GameObject targetObj, Vector2 gab, bool isEndNull, float followTime)
    {
        target = targetObj;
        m_endNull = isEndNull;
        m_followTime = followTime;
        m_deltaFollowTime = 0.0f;
        // Each SetTarget call restarts the follow timer and replaces the offset.
        posGab = gab;
    }


    // Update is called once per frame
    void LateUpdate()
    {
        if (target == null)
            return;

        // velocity starts at zero every frame, so SmoothDamp carries no momentum from one frame to
        // the next.
        Vector3 velocity = Vector3.zero;

        // 추적할 객체의 방향으로 카메라의 방향 전환 Slerp를 이용해 부드럽게 전환하고 있음. 
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, target.transform.rotation, rotationDamp * Time.deltaTime);

        // 카메라의 목적지 : 추적대상 위치 - 추적대상의 Forward방향 * 거리
        Vector3 tempPos = Vector3.SmoothDamp(thisTransform.position, target.transform.position, ref velocity, posDamp * Time.deltaTime);
        tempPos -= thisTransform.forward * distanceFromTarget;


        // dis is the squared step for this frame, measured before posGab is added.
        float dis = (thisTransform.position - tempPos).sqrMagnitude;

        tempPos += thisTransform.right * posGab.x;
        tempPos += thisTransform.up * posGab.y;


        // 카메라의 위치를 tempPos 위치로 변경한다.
        thisTransform.position = tempPos;

        // With isEndNull, following stops on the first frame whose step is zero.
        if (m_endNull && dis == 0)
        {
            target = null;
        }


        // followTime 0 means no time limit; otherwise following stops once accumulated deltaTime
        // reaches followTime.
        if (m_followTime != 0.0f)
        {
            m_deltaFollowTime += Time.deltaTime;

            if (m_deltaFollowTime >= m_followTime)
            {
                target = null;
            }
        }
    }
}
