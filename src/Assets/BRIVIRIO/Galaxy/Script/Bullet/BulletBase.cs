/*
 * Runs one projectile or area skill effect. One of the Init methods copies the shooter, damage,
 * radius, target layer and the bullet table row into fields, chooses a Bullet_Type and velocity
 * callback, and registers the bullet with BulletManager; Launch or MultiLaunch then places it at
 * the muzzle and fixes the final targetPosition. Move_Update is empty here, and BaseUpdate and the
 * CalculateVelocity_* methods are protected and not called inside this class. Hits arrive through
 * Base_Trigger, which picks a Boom variant; these apply damage, heals and bullet conditions
 * through DragHit_Event and BulletConditionManager, play effects through BoomPool, then remove and
 * despawn the bullet. The fields radius, limitRange, pierceList, elapsedTime and targetPosition
 * carry state between these steps, so Init must come before Launch.
 */
using UnityEngine;
using System.Collections.Generic;
using Global;
using CodeStage.AntiCheat.ObscuredTypes;

using JalroRio;

/// <summary>
/// Each instance keeps its own shooter, target and timing state; a new shot needs Init followed by
/// a Launch call before any movement or trigger handling.
/// </summary>
public class BulletBase : MonoBehaviour
{
    /// <summary>
    /// When true, PlayBoomEffect still shakes the camera but then shows only the ARROW_BOOM hit
    /// effect at targetPosition and returns before any BoomPool effect.
    /// </summary>
    public bool isManagement;               //UI 툴바에서 생성하는건지

    /// <summary>
    /// Set only when the shooter has a StateEffect whose bulletHitEffects is non-null; neither Init
    /// clears it otherwise, so it keeps whatever value it already had.
    /// </summary>
    public StateEffect parentStateEffect;

    protected delegate Vector3 DelegateCalculateVelocity();     //발사체의 이동 방식 콜백함수 델리게이트
    /// <summary>
    /// Effects used by PlayBoomEffect when called with no arguments, and per struck unit in
    /// Boom_Circle().
    /// </summary>
    public EffectData[] boomEffects;                         //폭발 이펙트 원본
    [Tooltip("폭발 이펙트 풀링 갯수")]
    public int boomEffect_ObjCount;                         //폭발 이펙트 풀링 갯수

    protected Transform shooterTransform;                             //쏜 놈의 트랜스폼
    /// <summary>
    /// Passed by ref into OnHIT, so the hit handler can change this reference.
    /// </summary>
    protected IUnitTargetInfomation shooterInstance;                             //쏜 놈의 정보클래스
    protected UnityEngine.Transform _targetTransform;                          //타겟 트렌스폼
    protected IUnitTargetInfomation targetInfo;                       //타겟의 정보클래스
    /// <summary>
    /// The setter refreshes targetInfo only for a non-null value; assigning null leaves the
    /// previous targetInfo in place.
    /// </summary>
    protected Transform targetTransform                                    //타겟트랜스폼 프로퍼티
    {
        get
        {
            return _targetTransform;
        }
        set
        {
            _targetTransform = value;

            if(_targetTransform != null)
            {
                // Cached so the guided movement methods can check the target's HP and
                // targetability each frame without another GetComponent call.
                targetInfo = _targetTransform.GetComponent<IUnitTargetInfomation>();
            }
        }
    }
    protected int skillnum;
    protected ObscuredInt damage;                              //표시할 데미지 수치
    protected int targetLayerMask;                          //타겟의 레이어 번호
    /// <summary>
    /// Three meanings: int.MaxValue (set by Init_AllType) makes BaseUpdate hit or heal a whole
    /// team, any other positive value gives area damage through an OverlapSphere, and zero or less
    /// gives single-target damage.
    /// </summary>
    protected ObscuredFloat radius = (ObscuredFloat)0f;                           //폭발 범위 반경
    /// <summary>
    /// A value above zero makes a fixed-range piercing shot: Launch stretches the target to this
    /// distance and creates pierceList, and most Boom paths then skip despawning.
    /// </summary>
    protected ObscuredFloat limitRange;                         //발사체가 최대한으로 날아갈수 있는 거리
    protected int[] buffIndexes;                            //버프로 발생되는 인덱스들
    protected int buffLevel;                                //
    protected int bulletIndex;                              //
    /// <summary>
    /// Mapped to bulletType in SetBulletType: 0 high angle, 1 straight or circle, 3 beam, 4 guided,
    /// 5 high angle ground, 6 drop down.
    /// </summary>
    protected byte movementType;                               //TableBullet에서의 발사체의 이동 방식
    /// <summary>
    /// Units per second. It is the table speed times 0.01, times the shooter's ATT_SPEED and the
    /// global AllUnitSpeed; for example table speed 500, ATT_SPEED 1.2 and AllUnitSpeed 1 give 500
    /// × 0.01 × 1.2 = 6.
    /// </summary>
    protected float bulletSpeed;                            //날아가는 속도
    protected Transform tr { get { return transform; } }              //캐싱용 트랜스폼
    protected bool isGuided;                                //유도탄인지
    protected int conditionIdx;                             //상태 이상
    protected Vector3 muzzlePosition;                       //발사체의 포신 위치
    protected Vector3 targetPosition;                       //발사체의 타겟 위치
    /// <summary>
    /// Drives BaseUpdate's 10 second cap, the damage delay for area types and the curve progress in
    /// the Bezier movement; both Init methods reset it, and so does OnDisable in battle.
    /// </summary>
    protected float elapsedTime = 0f;
    [Tooltip("발사체 디스폰타임")]
    [Range(0, 10)]
    public float despawnTime;
    [Tooltip("발사체 초기 회전값")]
    public Vector3 rotation_bullet;
    [Tooltip("발사후 데미지 표시할 타임")]
    [Range(0, 10f)]
    public float damageShowTime = 0f;
    /// <summary>
    /// Guards that pass so it runs once per shot; reset by both Init methods.
    /// </summary>
    protected bool isShowDamage = false;
    /// <summary>
    /// True deals damage and false heals in the area and whole-team paths; SingleBoom does nothing
    /// when this is false.
    /// </summary>
    protected bool isEnemy = true;
    [Header("[ 곡사포 높이 ]")]
    public float highAngleHeight = 0.7f;
    /// <summary>
    /// Optional effects played on each target a piercing shot passes through.
    /// </summary>
    public EffectData[] pireceHit;
    [Range(0f, 1f)]
    public float shakeTime;
    [Range(0f, 2f)]
    public float shakeAmount;
    [Range(10, 100)]
    public float shakeSpeed = 10;
    /// <summary>
    /// Non-null only after a Launch with limitRange above zero. It records each DragHit_Event
    /// already hit so a piercing shot strikes each one once, and Boom() reads null here as "not
    /// piercing".
    /// </summary>
    protected List<DragHit_Event> pierceList;

    // @@@ 왼쪽 Movement type 별 함수 컨셉 @@@
    // 이건질문한다. <= Trigger 함수
    // 이렇게옮긴다. <= CalculateVelocity 이동방식대로 계산함수
    // 이렇게부순다. <= Boom함수
    protected Bullet_Type bulletType;                       //Movement Type에 의한 속성들
    /// <summary>
    /// Assigned only for the moving types in SetBulletType; Circle and Beam leave the previous
    /// callback in place.
    /// </summary>
    protected DelegateCalculateVelocity CallbackCalculateVolocity; //새 발사체 콜백함수
    /// <summary>
    /// Public copy of the target layer, set by both Init overloads but not by Init_AllType.
    /// </summary>
    public int TargetLayerMask;                        //타겟 레이어 번호

    [Header("[미사일 각 ]")]
    public float missileAngle;                             //미사일 정점 각도
    /// <summary>
    /// Added to the homing control point after scaling by the launch distance, bending the curve
    /// sideways.
    /// </summary>
    private Vector3 missibleDirection;                      //발사전 진행방향 벡터값을 여기에 대입
    [Header("[미사일 중간지점 거리값 ]")]
    [Range(0f,1f)]
    public float missileMiddleDistance = 0.5f;

    //유도탄 흔들림 처리를 위한 거리 디폴트.y 사이값만큼, 랜덤방향 처리
    [Header("[ 유도 미사일 발사시 노이즈거리]")]
    public Vector3 GuideNoise = VVector3.GetVec3(0.15f,0.15f,0.15f);

    private float thisRotation;     //난수 생성을 통한 도탄 표현

    /// <summary>
    /// Setup for area skills that have no target transform: radius is forced to the int.MaxValue
    /// sentinel and limitRange to 0, so BaseUpdate treats the shot as whole-team or drag-list
    /// damage instead of a moving bullet.
    /// </summary>
    public void Init_AllType(Transform shooterTransform , bool isenemy , Vector3 showposition , int damage , int targetLayerMask , int bulletIndex , int[]buffIndexes , int buffLevel , int skillnum)
    {
        if(shooterTransform.GetComponent<StateEffect>() != null)
        {
            StateEffect check = shooterTransform.GetComponent<StateEffect>();
            if(check.bulletHitEffects != null)
            {
                parentStateEffect = shooterTransform.GetComponent<StateEffect>();
            }
        }
        this.skillnum   = skillnum;                                               //스킬 번호
        float speed = 1;                                                    //기타 속도
        // The speed multiplier stays 1 when the shooter has no IUnitTargetInfomation.
        if (shooterTransform.GetComponent<IUnitTargetInfomation>() != null)
        {
            speed = shooterTransform.GetComponent<IUnitTargetInfomation>().Attribute.ATT_SPEED.NowValue;
        }
        isEnemy         = isenemy;                                                 //적 공격인가
        this.bulletIndex = bulletIndex;                                            //스킬 번호
        this.shooterTransform = shooterTransform;                                  //공격자의 트랜스폼

        if (shooterTransform.GetComponent<IUnitTargetInfomation>() != null)
        {
            shooterInstance = shooterTransform.GetComponent<IUnitTargetInfomation>();
        }

        targetPosition = showposition;                                             //발사체 타겟 위치

        this.damage = damage;                                                      //데미지 저장

        this.radius = int.MaxValue;                                                         //폭발 반경 저장
        this.targetLayerMask = targetLayerMask;                                    //대상 레이어 저장
        this.limitRange = 0f;                                                      //발사체 적용거리 
        this.buffIndexes = buffIndexes;                                            //버프종류
        this.buffLevel = buffLevel;                                                //버프레벨

        // If the table has no row for bulletIndex, movementType, bulletSpeed, isGuided and
        // conditionIdx keep whatever values they held before.
        TableBullet bulletInfo = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBullet> ();
        TableBullet.Data bulletData = bulletInfo.GetData(bulletIndex);             //발사체 데이터 가져오기


        if (bulletData != null)
        {
            movementType = bulletData.bullet_type;                                 //발사체 이동 방식(카테고리로가서, 호밍, 고각)
            bulletSpeed = (int)bulletData.speed * 0.01f * speed* CommanderManager.instance.AllUnitSpeed;  //발사체 이동 속도      
            isGuided = bulletData.guided_yn;                                       //draggable의 값을 보고 결정한다.
            conditionIdx = (int)bulletData.condition_idx;
        }

        // Resets the rotation so a reused object does not keep the facing of its last shot.
        transform.eulerAngles = rotation_bullet;                                    //초기 회전값

        elapsedTime = 0;        
        isShowDamage = false;

        // Must follow the table read, because the type choice depends on movementType, bulletSpeed
        // and bulletIndex.
        SetBulletType();

        JalroRio.SingletonBase<BulletManager>.Instance.bulletList.Add(this);
    }

    /// <summary>
    /// Sets the targetTransform property first so targetInfo is cached for guided movement, then
    /// forwards the target's current position; targetTransform must not be null.
    /// </summary>
    public void Init(Transform shooterTransform, Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, bool isEnemy = true, int lv = 1 , int _skillnum = -1)
    {
        TargetLayerMask = targetLayerMask;
        this.targetTransform = targetTransform;
        Init(shooterTransform, targetTransform.position, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, isEnemy, lv, _skillnum);
    }

    /// <summary>
    /// The general setup: it copies the caller's radius and limitRange, reads the bullet table row,
    /// picks the movement type and registers the bullet with BulletManager.
    /// </summary>
    public void Init(Transform shooterTransform , Vector3 targetPosition, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes , int buffLevel, bool isEnemy = true, int lv = 1 , int _skillnum = -1)
    {
        TargetLayerMask = targetLayerMask;
        if (shooterTransform.GetComponent<StateEffect>() != null)
        {
            StateEffect check = shooterTransform.GetComponent<StateEffect>();
            if (check.bulletHitEffects != null)
            {
                parentStateEffect = shooterTransform.GetComponent<StateEffect>();
            }
        }

        skillnum = _skillnum;                                               //스킬 번호
        float speed = 1;                                                    //기타 속도
        if( shooterTransform.GetComponent<IUnitTargetInfomation>() != null )
        {
            speed = shooterTransform.GetComponent<IUnitTargetInfomation>().Attribute.ATT_SPEED.NowValue;
        }

        this.isEnemy = isEnemy;                                                 //적 공격인가
        this.bulletIndex = bulletIndex;                                         //스킬 번호
        this.shooterTransform = shooterTransform;                               //공격자의 트랜스폼

        if(shooterTransform.GetComponent<IUnitTargetInfomation>() != null)
        {
            shooterInstance = shooterTransform.GetComponent<IUnitTargetInfomation>();
        }

        this.targetPosition = targetPosition;                                   //발사체 타겟 위치

        this.damage = damage;                                                   //데미지 저장
        this.radius = radius;                                                   //폭발 반경 저장
        this.targetLayerMask = targetLayerMask;                                 //대상 레이어 저장
        this.limitRange = (ObscuredFloat)limitRange;                            //발사체 적용거리 
        this.buffIndexes = buffIndexes;                                         //버프종류
        this.buffLevel = buffLevel;                                             //버프레벨

        TableBullet bulletInfo = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBullet> ();
        TableBullet.Data bulletData = bulletInfo.GetData(bulletIndex);          //발사체 데이터 가져오기

        if (bulletData != null)
        {
            movementType = bulletData.bullet_type;                              //발사체 이동 방식(카테고리로가서, 호밍, 고각)
            // Same speed formula as Init_AllType: table speed × 0.01 × shooter ATT_SPEED ×
            // AllUnitSpeed.
            bulletSpeed = (int)bulletData.speed * 0.01f * speed * CommanderManager.instance.AllUnitSpeed;  //발사체 이동 속도           
            isGuided = bulletData.guided_yn;                                    //draggable의 값을 보고 결정한다.
            conditionIdx = (int)bulletData.condition_idx;
        }

        transform.eulerAngles = rotation_bullet;                                //초기 회전값

        elapsedTime = 0;
        isShowDamage = false;

        SetBulletType();

        JalroRio.SingletonBase<BulletManager>.Instance.bulletList.Add(this);
    }



    /// <summary>
    /// The despawnTime parameter is not read; the bullet's own despawnTime field governs lifetime.
    /// </summary>
    public void Launch(Vector3 startPoint, float accuracyRadius , float despawnTime = 0 )
    {
        // Seeds Unity's global random generator, which affects every later UnityEngine.Random
        // call. The same positive token gives the same spread; with a zero or negative token the
        // state is left as it was.
        if (GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
            UnityEngine.Random.InitState(GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }
        
        muzzlePosition = startPoint;

        // A piercing shot flies exactly limitRange along the flat direction to the target. For
        // example, muzzle (0,0,0), target (3,0,4) and limit 10 give direction (0.6,0,0.8) and a
        // new target of (6,0,8) at muzzle height.
        if (limitRange > 0)
        {
            pierceList = new List<DragHit_Event>();

            Vector3 v3 = (targetPosition - muzzlePosition);
            v3.y = 0;
            v3.Normalize();

            targetPosition = muzzlePosition + v3 * limitRange;
        }

        

        tr.position = muzzlePosition;
        // Facing is set before the spread is added, so the bullet points at the unspread target.
        tr.LookAt(targetPosition, Vector3.up);                  //발사체가 목표지점을 바라보고 나간다 -> 이게 없으면 나무쪽에 초기화됨

        // Adds a horizontal miss offset of at most accuracyRadius; the height is left unchanged.
        Vector3 spreadRandom = UnityEngine.Random.insideUnitSphere * accuracyRadius;
        spreadRandom.y = 0;
        targetPosition += spreadRandom;


    }

    /// <summary>
    /// Unlike the first Launch, this one always seeds from Game_Token, even when it is zero, and it
    /// keeps the target's height when it adjusts the range.
    /// </summary>
    public void Launch(Vector3 startPoint, Vector3 targetPoint, float accuracyRadius)
    {
        UnityEngine.Random.InitState(GlobalBase<UserDataManager>.Instance.users.Game_Token);

        muzzlePosition = startPoint;
        targetPosition = targetPoint;
        tr.position = muzzlePosition;

        if (limitRange > 0)
        {
            pierceList = new List<DragHit_Event>();

            float currentMissileTargetDis = Vector3.Distance(this.targetPosition, tr.position);
            Vector3 direction = (targetPosition - tr.position);
            direction.y = 0;
            direction.Normalize();

            // Moves the target along the flat direction by the gap between the full 3D distance
            // and limitRange. A target 5 units away with limit 8 is pushed 3 further; one 12 away
            // is pulled back 4.
            if (currentMissileTargetDis < limitRange)
            {
                this.targetPosition += direction.normalized * (limitRange - currentMissileTargetDis);
            }
            else
            {
                this.targetPosition -= direction.normalized * (currentMissileTargetDis - limitRange);
            }
        }

        tr.LookAt(targetPosition, Vector3.up);                  //발사체가 목표지점을 바라보고 나간다 -> 이게 없으면 나무쪽에 초기화됨

        Vector3 spreadRandom = UnityEngine.Random.insideUnitSphere * accuracyRadius;
        spreadRandom.y = 0;
        targetPosition += spreadRandom;
    }

    /// <summary>
    /// Same as the second Launch, but seeded from a caller-given value, so each bullet in a volley
    /// can get a different spread.
    /// </summary>
    public void MultiLaunch(int rndSeed, Vector3 startPoint, Vector3 targetPoint, float accuracyRadius)
    {
        UnityEngine.Random.InitState(rndSeed);

        muzzlePosition = startPoint;
        targetPosition = targetPoint;
        tr.position = muzzlePosition;

        if (limitRange > 0)
        {
            pierceList = new List<DragHit_Event>();

            float currentMissileTargetDis = Vector3.Distance(this.targetPosition, tr.position);
            Vector3 direction = (targetPosition - tr.position);
            direction.y = 0;
            direction.Normalize();

            if (currentMissileTargetDis < limitRange)
            {
                this.targetPosition += direction.normalized * (limitRange - currentMissileTargetDis);
            }
            else
            {
                this.targetPosition -= direction.normalized * (currentMissileTargetDis - limitRange);
            }
        }

        tr.LookAt(targetPosition, Vector3.up);                  //발사체가 목표지점을 바라보고 나간다 -> 이게 없으면 나무쪽에 초기화됨

        Vector3 spreadRandom = UnityEngine.Random.insideUnitSphere * accuracyRadius;
        spreadRandom.y = 0;
        targetPosition += spreadRandom;
    }

    /// <summary>
    /// Returns true when the caller should go on with normal movement. It returns false when the
    /// bullet has expired, when the shooter is gone (without despawning), or for Circle, Cylinder
    /// and Beam types, whose damage is handled entirely here.
    /// </summary>
    protected bool BaseUpdate()
    {
        elapsedTime += Time.deltaTime;

        // A hard 10 second cap for every type, whatever despawnTime says.
        if (elapsedTime > 10f)     //지속 시간후 터짐 처리 => 일정시간 경과후 발사체 삭제
        {
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
            return false;
        }

        // Clearing shooterInstance stops later OnHIT calls from crediting a destroyed shooter.
        if (shooterTransform == null)
        {
            shooterInstance = null;
            return false;
        }

        // @@@ Circle, Cylinder의 경우 싱글 메니저에서 데미지 처리 @@@
        if (bulletType == Bullet_Type.Circle || bulletType == Bullet_Type.Cylinder || bulletType == Bullet_Type.Beam)
        {       
            // The damage check runs before the despawn check. If despawnTime is 0.3 and
            // damageShowTime is 0.5, the despawn is requested before the damage point is reached.
            if (elapsedTime > damageShowTime && isShowDamage == false && radius != int.MaxValue)            //1프레임에 한번만 실행되어야함 삼항? 아무튼
            {
                isShowDamage = true;
                Boom_Circle();       //순간 모든 충돌대상에 가하기
            }
            else if(elapsedTime > damageShowTime && isShowDamage == false && radius == int.MaxValue)
            {
                isShowDamage = true;
                if (isEnemy)
                {
                    Boom_AllAttackType();
                }
                else
                {
                    Boom_AllHealType();
                }
                    
            }

            if (elapsedTime > despawnTime)     //지속 시간후 터짐 처리 => 일정시간 경과후 발사체 삭제
            {
                JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
                JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
            }

            //dragSkill_position 에 따라 포지션은 정해짐
            //BulletManger Single_manager보면, 항상 천천히 커져가게 처리함
            if (bulletType == Bullet_Type.Cylinder)
            {
                tr.position = JalroRio.SingletonBase<BulletManager>.Instance.dragSkill_position;
            }
            // @@@ Circle, Cylinder의 경우 싱글 메니저에서 데미지 처리 @@@
            return false;
        }

        return true;
    }

    /// <summary>
    /// Does nothing in this class.
    /// </summary>
    public virtual void Move_Update()            //한번만 호출
    {

    }     // => 이만큼 이동했을 때 다음 포지션을 바라보게 처리.
    /// <summary>
    /// Quadratic Bézier through three points: (1−t)²·start + 2(1−t)t·passage + t²·target. At t =
    /// 0.5 this is 0.25·start + 0.5·passage + 0.25·target; t is not clamped, so values above 1 go
    /// past the target.
    /// </summary>
    protected Vector3 Bezier3(Vector3 startPos, Vector3 passagePos, Vector3 targetPos, float time)
    {
        float oneTime, twoTime, threeTime;
        Vector3 bezier3 = Vector3.zero;
        oneTime = 1f - time;
        twoTime = oneTime * oneTime;
        threeTime = time * time;
        bezier3.x = startPos.x * twoTime + 2 * passagePos.x * oneTime * time + targetPos.x * threeTime;
        bezier3.y = startPos.y * twoTime + 2 * passagePos.y * oneTime * time + targetPos.y * threeTime;
        bezier3.z = startPos.z * twoTime + 2 * passagePos.z * oneTime * time + targetPos.z * threeTime;
        return bezier3;
    }

    /// <summary>
    /// The order of checks matters: movementType 1 becomes Circle only when speed is zero or less
    /// or bulletIndex is 15, and otherwise Straight. Values outside the listed cases leave
    /// bulletType and the callback unchanged, and Cylinder is never chosen here.
    /// </summary>
    protected void SetBulletType()
    {
        //이건질문한다.<= Trigger함수. 포지션
        //이렇게옮긴다.<= CalculateVelocity 이동방식대로 계산함수
        //이렇게부순다.<= Boom함수 데미지
        if (movementType == 1 && (bulletSpeed <= 0 || bulletIndex == 15))
        {
            bulletType = Bullet_Type.Circle;
        }
        else if (movementType == 3)
        {
            bulletType = Bullet_Type.Beam;
        }
        else if (movementType == 1)
        {
            bulletType = Bullet_Type.Straight;
            CallbackCalculateVolocity = new DelegateCalculateVelocity(CalculateVelocity_Straight);
        }
        else if (movementType == 0)
        {
            bulletType = Bullet_Type.High_Angle;
            CallbackCalculateVolocity = new DelegateCalculateVelocity(CalculateVelocity_High_Angle);
        }
        else if(movementType == 4)
        {
            bulletType = Bullet_Type.Guided;
            CallbackCalculateVolocity = new DelegateCalculateVelocity(CalculateVelocity_NewGuided);
        }
        else if(movementType == 5)
        {
            bulletType = Bullet_Type.High_Angle_Ground;
            CallbackCalculateVolocity = new DelegateCalculateVelocity(CalculateVelocity_High_Angle);
        }
        else if (movementType == 6)
        {
            bulletType = Bullet_Type.DropDown;
            CallbackCalculateVolocity = new DelegateCalculateVelocity(CalculateVelocity_DropDown);
        }
    }
    /// <summary>
    /// Shakes the camera, then picks where the effect plays. With no arguments it uses boomEffects
    /// at the current position; with both arguments it plays on the target; with only one argument
    /// it plays on this transform with data, which may be null. Any exception is swallowed so an
    /// effect failure never stops the damage flow.
    /// </summary>
    protected void PlayBoomEffect(Transform target = null, EffectData[] data = null)
    {
        //폭발 이펙트 발생 관리자에게 폭발 이펙트 실행 명령

        try
        {
            if (shakeTime > 0.0f)
            {
                CameraShake.instance.PlayShake(shakeTime, shakeAmount, shakeSpeed);
            }
            if (isManagement)
            {
                GameObject shootEffect = HitEffectManager.instance.Get_Effect(HitEffectManager.HIT_EFFECTTYPE.ARROW_BOOM);
                shootEffect.transform.position = targetPosition;
                shootEffect.SetActive(true);
                return;
            }

            if (data == null && target == null)
            {
                JalroRio.SingletonBase<BoomPool>.Instance.PlayEffect(tr.position, boomEffects);
            }
            else if(target != null && data != null)
            {
                JalroRio.SingletonBase<BoomPool>.Instance.PlayEffect(target , data);
            }
            else
            {
                JalroRio.SingletonBase<BoomPool>.Instance.PlayEffect(tr, data);
            }
        }
        catch
        {
        }
        
    }

    /// <summary>
    /// Returns the next position for the caller to apply. Each frame it moves exactly bulletSpeed ×
    /// deltaTime toward the target: speed 6, delta 0.02 and distance 12 give a Lerp factor of 0.01,
    /// or 0.12 units.
    /// </summary>
    protected Vector3 CalculateVelocity_Straight()
    {
        Vector3 pos;
        //y값 보정
        if (targetPosition.y == 0)
        {
            // A target at ground height is lifted to height 1 so the straight path does not end at
            // the ground.
            pos = VVector3.GetVec3(targetPosition.x, 1, targetPosition.z);
        }
        else
        {
            pos = targetPosition;
        }

        float distance = Mathf.Abs(Vector3.Distance(pos, tr.position));
        
        
        //처형검
        if (limitRange > 0 && System.Math.Truncate(distance) == 0) 
        {
            Boom(pos);
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
        }        

        //목적지 도달시
        if (tr.InverseTransformPoint(pos).z <= 0)       
        {
            if (limitRange <= 0)
            {
                Boom(pos);
            }
        }
        else
        {
            pos = Vector3.Lerp(transform.position, pos, (bulletSpeed * Time.deltaTime) / distance);
        }
        return pos;
    }

    /// <summary>
    /// Progress t is bulletSpeed × elapsedTime / launch distance, so the missile reaches the target
    /// after distance / bulletSpeed seconds; for example 10 units at speed 5 takes 2 seconds.
    /// Falling below height 0 makes it explode at the target.
    /// </summary>
    protected Vector3 CalculateVelocity_HomingMissile()
    {
        Vector3 bossyHomingPos = Vector3.zero;
        if (tr.position.y < 0 )               //이지점에 걸리면 -> 처음 출발지로 돌아가게 됨
        {
            Boom(targetPosition);
            bossyHomingPos = targetPosition;
        }
        else
        {            
            float distance = Vector3.Distance(muzzlePosition, targetPosition);
            Vector3 middlePoint = (muzzlePosition + targetPosition) * missileMiddleDistance;
            middlePoint += missibleDirection * distance;
            bossyHomingPos = Bezier3(muzzlePosition, middlePoint, targetPosition, ((bulletSpeed * elapsedTime) * (1 / distance)));
        }
        return bossyHomingPos;
    }

    /// <summary>
    /// Needs targetTransform to be set (the Transform overload of Init sets it). The distance and
    /// the explosion use the live target position, while the curve itself ends at the launch-time
    /// targetPosition.
    /// </summary>
    protected Vector3 CalculateVelocity_High_Angle()
    {
        Vector3 bossyHomingPos = Vector3.zero;
        if (tr.position.y < 0 )//이 지점에 걸리면 -> 처음 출발지로 돌아가게 됨
        {
            Boom(targetTransform.position);

            bossyHomingPos = targetTransform.position;
        }
        else
        {
            float distance = Vector3.Distance(muzzlePosition,targetTransform.position);
            Vector3 middlePoint = (muzzlePosition + targetPosition) * 0.5f;
            // Raises the control point by distance × highAngleHeight to make the arc.
            middlePoint += Vector3.up * distance * highAngleHeight;
            bossyHomingPos = Bezier3(muzzlePosition, middlePoint, targetPosition, ((bulletSpeed * elapsedTime) * (1 / distance)));
        }
        return bossyHomingPos;
    }

    /// <summary>
    /// Follows the live target with random jitter. targetPosition is refreshed only while the
    /// target is alive and targetable, and a missing targetTransform despawns the bullet at once.
    /// </summary>
    protected Vector3 CalculateVelocity_NewGuided()
    {
        Vector3 newPos = Vector3.zero;

        //새로운 목적지 셋팅 => 계속 계산은 하지만 Lerp함수에 의해서 갱신
        if (targetInfo != null && targetInfo.Get_TargetHP() > 0 && targetInfo.IsTargetable() )
        {
            targetPosition = targetTransform.position;
            if(targetPosition.y == 0)
            {
                targetPosition.y = 1;
            }
        }

        if(targetTransform == null)
        {
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);            
            return tr.position;
        }

        //목적지 도달시
        if (tr.InverseTransformPoint(targetTransform.position).z <= 0)
        {
            Boom(targetTransform.position);
            newPos = targetTransform.position;
        }
        else
        {
            // The jitter is added to the start of the Lerp, so the bullet wanders by up to
            // GuideNoise per axis each frame, on top of the bulletSpeed × deltaTime step toward
            // the target.
            thisRotation += Time.deltaTime;
            float distance = Mathf.Abs(Vector3.Distance(targetTransform.position, tr.position));
            float noiseX = UnityEngine.Random.Range(-GuideNoise.x, GuideNoise.x);
            float noiseY = UnityEngine.Random.Range(-GuideNoise.y, GuideNoise.y);
            float noiseZ = UnityEngine.Random.Range(-GuideNoise.z, GuideNoise.z);
            newPos = Vector3.Lerp(tr.position + VVector3.GetVec3(noiseX,noiseY,noiseZ) 
                , targetTransform.position, (bulletSpeed * Time.deltaTime) / distance);
        }
        return newPos;
    }

    /// <summary>
    /// Homes on targetPosition, which stops updating once the target dies or becomes untargetable,
    /// so the bullet then flies to the last known point.
    /// </summary>
    protected Vector3 CalculateVelocity_Guided()
    {
        Vector3 newPos = Vector3.zero;

        //새로운 목적지 셋팅 => 계속 계산은 하지만 Lerp함수에 의해서 갱신
        if (targetInfo != null && targetInfo.Get_TargetHP() > 0 && targetInfo.IsTargetable() )
        {
            targetPosition = targetTransform.position;
            if(targetPosition.y == 0)
            {
                targetPosition.y = 1;
            }
        }

        //목적지 도달시
        if (tr.InverseTransformPoint(targetPosition).z <= 0)
        {
            Boom(targetPosition);
            newPos = targetPosition;
        }
        else
        {
            float distance = Mathf.Abs(Vector3.Distance(targetPosition, tr.position));
            newPos = Vector3.Lerp(tr.position, targetPosition, (bulletSpeed * Time.deltaTime) / distance);
        }
        return newPos;
    }

    /// <summary>
    /// Unlike Straight, a target at ground height stays at height 0. The bullet explodes and
    /// despawns within 1 unit of the target, and explodes when its own height reaches 0 or below.
    /// </summary>
    protected Vector3 CalculateVelocity_DropDown()
    {
        Vector3 pos;
        //y값 보정
        if (targetPosition.y == 0)
        {
            pos = VVector3.GetVec3(targetPosition.x, 0, targetPosition.z);
        }
        else
        {
            pos = targetPosition;
        }

        float distance = Mathf.Abs(Vector3.Distance(pos, tr.position));


        //처형검
        if (System.Math.Truncate(distance) == 0)
        {
            Boom(pos);
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
            return pos;
        }

        //목적지 도달시
        if (transform.position.y <= 0)
        {
            Boom(pos);
        }
        else
        {
            pos = Vector3.Lerp(transform.position, pos, (bulletSpeed * Time.deltaTime) / distance);
        }
        return pos;
    }


    /// <summary>
    /// Explosion at the bullet's own position. The layer index is shifted into a one-layer mask for
    /// the area search; single-target damage is skipped for piercing shots, whose hits come through
    /// Boom_Pierce. This always ends by despawning, even for piercing shots.
    /// </summary>
    protected void Boom()
    {
        if((float)radius > 0)// 광역
        {           
            Collider[] hitCollider = Physics.OverlapSphere(tr.position, radius, 1 << targetLayerMask);
            hitCollider = GlobalFunction.OverlapHitObject(hitCollider);
            MultiBoom(ref hitCollider, null);
        }
        else if (pierceList is null) // 단일
        {
            SingleBoom(ref _targetTransform);
        }

        // 효과가 있다면 비주얼효과 실행
        PlayBoomEffect();        

        JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
        JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);   
    }
    /// <summary>
    /// The struck transform is damaged first and then passed to MultiBoom as the exclusion target.
    /// Despawning happens only for non-piercing shots.
    /// </summary>
    protected void Boom(Transform hitTransform) // 여기서는 항상 1명에게만 데미지
    {
        SingleBoom(ref hitTransform);
        if((float)radius > 0) // 광역이면 싱글데미지와 광역 데미지 모두 입힘
        {
            Collider[] hitCollider = Physics.OverlapSphere(tr.position, radius, 1 << targetLayerMask);
            hitCollider = GlobalFunction.OverlapHitObject(hitCollider);
            MultiBoom(ref hitCollider, hitTransform);            
        }

        // 비주얼 효과 실행
        PlayBoomEffect();

        if ( limitRange <= 0 )
        {
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
        }
    }

    /// <summary>
    /// Called by name through Invoke from Boom(Vector3), so renaming it breaks the 0.1 second
    /// delayed removal.
    /// </summary>
    private void RemoveBullet()
    {
        if(limitRange <= 0)
        {
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
        }
    }

    /// <summary>
    /// Damages the one target a piercing shot touches and plays pireceHit on it. The bullet is not
    /// removed, so it flies on.
    /// </summary>
    protected void Boom_Pierce(Transform hitTransform)
    {
        SingleBoom( ref hitTransform);

        if (pireceHit != null)
        {
            PlayBoomEffect(hitTransform, pireceHit);
        }
    }
    /// <summary>
    /// Bullet index 51 uses the drag hit list through Boom_Circle and delays its removal by 0.1
    /// seconds. Other indexes search the area around hitPosition rather than the bullet's position,
    /// or fall back to the cached target when radius is zero or less.
    /// </summary>
    protected void Boom(Vector3 hitPosition)
    {
        if (bulletIndex == 51)
        {
            Boom_Circle();

            Invoke("RemoveBullet", 0.1f);
            // @@@ 필살기 Drag 스킬의 경우 -1의 segmantation이 난다.! @@@

            return;
        }

        if ((float)radius > 0)       //내 반경별로 적을 찾는가?
        {
            // @@@ 파이널어프로치 낙하때문에 일단 적군만판단함 @@@
            Collider[] hitCollider = GlobalFunction.OverlapHitObject(Physics.OverlapSphere(hitPosition, radius, 1 << targetLayerMask));

            Debug.Log(hitCollider.Length);

            MultiBoom(ref hitCollider);
        }
        else
        {
            // @@@ 파이널어프로치 요격용 미사일 Trigger무시 @@@
            SingleBoom(ref _targetTransform);
        }
       
        PlayBoomEffect();

        // @@@ 필살기 같은 경우 삭제하지 않음 @@@
        if (limitRange <= 0)
        {
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
        }
            
        
    }

    /// <summary>
    /// Beam hit: works like Boom(Transform) but never despawns, so the beam can strike again on
    /// later triggers.
    /// </summary>
    protected void Boom_Circle(Transform hitTransform)
    {
        SingleBoom(ref hitTransform);
        if ((float)radius > 0)
        {
            Collider[] hitCollider = Physics.OverlapSphere(tr.position, radius, 1 << targetLayerMask);
            hitCollider = GlobalFunction.OverlapHitObject(hitCollider);
            MultiBoom(ref hitCollider, hitTransform);
        }
        PlayBoomEffect();
    }

    // @@@ 원형 -> 원통으로 스킬결속 바꿧으니 순간이 아니라 계속 데미지 넣어줌 @@@
    protected void Boom_Circle()
    {
        // Works on the units BulletManager has gathered for this skill number in dicDraghitlist,
        // and returns at once when that list is empty.
        if (JalroRio.SingletonBase<BulletManager>.Instance.dicDraghitlist[skillnum].Count <= 0) return;

        List<DragHit_Event> _drag = JalroRio.SingletonBase<BulletManager>.Instance.dicDraghitlist[skillnum];

        BulletConditionBase.ConditionData bulletConditionData = null;
        if (conditionIdx > 0)
        {
            TableConditionList cndts = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();
            bulletConditionData = cndts.GetBulletConditionData(conditionIdx, buffLevel);
        }

        // Walks the list backwards and skips null or inactive entries. The condition data is
        // looked up once for the whole pass.
        for (int i = _drag.Count - 1; i > -1; i--)
        {
            if (_drag[i] == null || !_drag[i].gameObject.activeInHierarchy)
                continue;

            if (isEnemy)
            {
                _drag[i].OnHIT(ref shooterInstance, damage, tr, true);
            }
            else
            {
                //HP이득 디버프
                if(buffIndexes[0] == 0)
                {
                    _drag[i].OnHeal(damage);

                }
            }
            if (bulletConditionData != null)
            {
                // Condition and effect failures are caught per unit, so one bad entry does not
                // stop the rest of the loop.
                try
                {
                    IUnitTargetInfomation d = _drag[i].GetComponent<IUnitTargetInfomation>();
                    if (d == null)
                    {
                        d = _drag[i].GetComponentInParent<IUnitTargetInfomation>();
                    }

                    BulletConditionManager.instance.Add_BulletCondition(bulletConditionData, d);
                }
                catch
                {
                    
                }
            }
            // @@@ Ground Circle 스킬 모두 타격 아이콘 표시 용 @@@

            try
            {
                PlayBoomEffect(_drag[i].transform,boomEffects);
            }
            catch
            {
                
            }            
        }
    }
    /// <summary>
    /// Heals the group on the side not named by targetLayerMask: a Defensive target layer heals
    /// OffensivePlayer. Only units are healed, not buildings.
    /// </summary>
    protected void Boom_AllHealType()
    {
        PlayerGroup checkgroup = null;
        if (targetLayerMask == LayerMask.NameToLayer("Defensive"))
        {
            checkgroup = CommanderManager.instance.OffensivePlayer;
        }
        else
        {
            checkgroup = CommanderManager.instance.DefensivePlayer;
        }

        List<Sample_Unit> _units = checkgroup.Units;
        if (_units != null)
        {         
            for (int i = _units.Count - 1; i > -1; i--)
            {
                _units[i].GetDragHit().OnHeal(damage);
            }
        }
    }
    /// <summary>
    /// Damages every unit in the group named by targetLayerMask, and every building in each
    /// BldgType list, with no attacker passed.
    /// </summary>
    protected void Boom_AllAttackType()
    {
        PlayerGroup checkgroup = null;
        if (targetLayerMask == LayerMask.NameToLayer("Defensive"))
        {
            checkgroup = CommanderManager.instance.DefensivePlayer;
        }
        else
        {
            checkgroup = CommanderManager.instance.OffensivePlayer;
        }

        List<Sample_Unit> _units = checkgroup.Units;        
        Dictionary<Global.BldgType, List<IUnitTargetInfomation>> _dicSearchInfomations = checkgroup.DicSearchInfomations;

        if (_units != null)
        {
            for (int i = _units.Count - 1; i > -1; i--)
            {
                _units[i].OnHit(damage, null, false);
            }
        }

        if (_dicSearchInfomations != null)
        {            
            foreach (KeyValuePair<Global.BldgType, List<IUnitTargetInfomation>> subData in _dicSearchInfomations)
            {
                List<IUnitTargetInfomation> _buildings = subData.Value;

                if (_buildings != null)
                {
                    for (int i = _buildings.Count - 1; i > -1; i--)
                    {
                        _buildings[i].OnHit(damage, null, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks for DragHit_Event on the parent first and then on the transform itself. A transform
    /// with no parent throws, the exception is swallowed, and no damage is done. Nothing happens
    /// when isEnemy is false.
    /// </summary>
    protected void SingleBoom(ref Transform hitTransform)
    {
        try
        {
            DragHit_Event DHE = null;
            DHE = hitTransform.transform.parent.GetComponent<DragHit_Event>();
            if(DHE == null)
            {
                DHE = hitTransform.transform.GetComponent<DragHit_Event>();
            }
            if (DHE != null && isEnemy)
            {
                DHE.OnHIT(ref shooterInstance, damage, tr , false);

                if (conditionIdx > 0)                
                {
                    TableConditionList cndts = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();
                    BulletConditionBase.ConditionData bulletConditionData = cndts.GetBulletConditionData(conditionIdx, buffLevel);
                    if (bulletConditionData != null)
                    {
                        IUnitTargetInfomation d = DHE.GetComponent<IUnitTargetInfomation>();
                        if (d == null)
                        {
                            d = DHE.GetComponentInParent<IUnitTargetInfomation>();
                        }
                        BulletConditionManager.instance.Add_BulletCondition(bulletConditionData, d);

                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Minion and Avatar colliders carry their DragHit_Event on the parent and Building colliders
    /// on themselves; other tags are ignored. Entries matching singleBoomTarget are skipped, and
    /// each hit passes true to OnHIT. Unlike SingleBoom, exceptions are not caught here.
    /// </summary>
    protected void MultiBoom(ref Collider[] hitCollider, Transform singleBoomTarget = null)
    {
        BulletConditionBase.ConditionData bulletConditionData = null;
        if (conditionIdx > 0)
        {
            TableConditionList cndts = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();
            bulletConditionData = cndts.GetBulletConditionData(conditionIdx, buffLevel);
        }
        DragHit_Event DHE = null;

        for (int i = 0; i < hitCollider.Length; i++)
        {
            DHE = null;
            // ReferenceEquals checks only for a plain null reference, not for a destroyed Unity
            // object.
            if (ReferenceEquals(hitCollider[i], null))
                continue;

            if (hitCollider[i].CompareTag("Minion") || hitCollider[i].CompareTag("Avatar"))
            {
                if(singleBoomTarget == hitCollider[i].transform.parent)
                {
                    continue;
                }
                DHE = hitCollider[i].transform.parent.GetComponent<DragHit_Event>();
            }
            else if (hitCollider[i].CompareTag("Building"))
            {
                if (singleBoomTarget == hitCollider[i].transform)
                {
                    continue;
                }
                DHE = hitCollider[i].GetComponent<DragHit_Event>();
            }
            if (DHE != null)
            {
                DHE.OnHIT(ref shooterInstance, damage, tr , true);
                if (bulletConditionData != null)
                {
                    IUnitTargetInfomation d = DHE.GetComponent<IUnitTargetInfomation>();
                    if (d == null)
                    {
                        d = DHE.GetComponentInParent<IUnitTargetInfomation>();
                    }

                    BulletConditionManager.instance.Add_BulletCondition(bulletConditionData, d);
                }
                
            }
        }

    }
    /// <summary>
    /// Returns false when the collider is filtered out or the bullet was consumed by a shield. The
    /// filters drop the shooter's own layer, any layer other than the target layer, untagged
    /// objects and CellManager objects.
    /// </summary>
    protected bool Base_Trigger(Collider other)
    {
        if (shooterTransform != null && other.gameObject.layer == shooterTransform.gameObject.layer) return false;
        if (other.gameObject.layer != targetLayerMask) return false;
        if (other.gameObject.tag == "Untagged") return false;
        if (other.name.Contains("CellManager")) return false;

        int layer = other.gameObject.layer;
        // Since only the target layer gets past the filters above, type 0 always explodes here.
        if (movementType == 0)
        {
            if (layer == LayerMask.NameToLayer("Terrain") || layer == targetLayerMask)
            {
                Boom();
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (movementType == 3)
        {
            Boom_Circle(other.transform);
            return true;
        }
        else if(movementType == 5)
        {
            if (layer == LayerMask.NameToLayer("Terrain"))
            {
                Boom();
                return true;
            }
            else
            {
                return false;
            }
        }

        // A piercing shot that touches a shieldman calls ContactPierce on it and is removed
        // without dealing damage.
        if (other.transform.parent.name.Contains("shieldman") && limitRange > 0 && pierceList != null)
        {
            UnitApproch_ShieldMan usm = other.transform.parent.GetComponent<UnitApproch_ShieldMan>();
            if (usm != null)
            {
                usm.ContactPierce();
            }
            JalroRio.SingletonBase<BulletManager>.Instance.RemoveBullet(this);
            JalroRio.SingletonBase<BulletManager>.Instance.Despawn(tr);
            return false;
        }

        if (limitRange > 0 && pierceList != null)
        {
            try
            {
                if (layer == LayerMask.NameToLayer("Terrain")) return false;
                DragHit_Event DHE = null;
                if (other.CompareTag("Minion") || other.CompareTag("Avatar"))
                {
                    DHE = other.transform.parent.GetComponent<DragHit_Event>();
                }
                else if (other.CompareTag("Building"))
                {
                    DHE = other.GetComponent<DragHit_Event>();
                }

                // A target already in pierceList is ignored, so each target takes one pierce hit
                // per shot; any exception still counts the trigger as handled.
                if (pierceList.Contains(DHE))
                {
                    return true;
                }
                else
                {
                    pierceList.Add(DHE);
                    Boom_Pierce(other.transform);
                    return true;
                }
            }
            catch
            {
                return true;
            }
        }
        else if ( layer == targetLayerMask)
        {
            Boom(other.transform);
            return true;
        }
        

        return true;
    }
    /// <summary>
    /// In battle, clears the piercing state and the timer. A later shot with limitRange 0 then
    /// finds pierceList null, which Boom() needs before it applies single-target damage.
    /// </summary>
    private void OnDisable()
    {
        if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE)
        {
            if(pierceList != null)
                pierceList.Clear();
            pierceList = null;
            elapsedTime = 0;
        }
    }
}
