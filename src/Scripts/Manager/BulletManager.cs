/*
 * Drives the bullet side of combat: it loads the bullet table and the bullet pool, seeds Unity's
 * random generator from a user token, spawns pooled bullets by table index, initializes and
 * launches them, and ticks every listed bullet each frame. Load or Load_RecordBullet must run
 * before any spawn call, because every spawn path reads tableBullet to turn a bullet index into a
 * prefab. Spawned transforms come from BulletPool and go back to it through Despawn, while Unload
 * clears the pool, the drag-hit lists and the cached avatar together. Drag-skill spawners share
 * dragSkill_position and isActionDragSkill, and each successful one clears that flag one second
 * later through Invoke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletManager : JalroRio.SingletonBase<BulletManager>
{
    private Transform tr;
    /// <summary>
    /// Bullet table set by Load or Load_RecordBullet; spawning before either runs dereferences
    /// null.
    /// </summary>
    private TableBullet tableBullet;
    private Sample_Unit aunit;
    /// <summary>
    /// Offset added to Game_Token to give each multi-launch its own seed; Load, Load_RecordBullet
    /// and Unload reset it to 0.
    /// </summary>
    private int seedcount;
    /// <summary>
    /// Bullets ticked by Update; entries are taken out through RemoveBullet and wiped by Unload.
    /// </summary>
    public List<BulletBase> bulletList = new List<BulletBase>();
    /// <summary>
    /// Cleared to false by DisableDragSkill_Motion one second after a drag or all-target skill
    /// spawns, and by the Load methods.
    /// </summary>
    public bool isActionDragSkill;
    /// <summary>
    /// Drag-hit event lists keyed 1 and 2; Start creates exactly these two keys and Unload clears
    /// both.
    /// </summary>
    public Dictionary<int, List<DragHit_Event>> dicDraghitlist; 
    public Vector3 rangeCenter;
    /// <summary>
    /// Target point shared by the drag spawners: DragSkill_VerticalHorizon_Spawn overwrites it, and
    /// DragSkill_Spawn keeps its x and z and replaces only y.
    /// </summary>
    public Vector3 dragSkill_position { get; set;}
    /// <summary>
    /// Lazily fetches the avatar's Sample_Unit from UnitManager on first read and caches it; Unload
    /// nulls the cache, so the next read fetches it again.
    /// </summary>
    public Sample_Unit avatarUnit
    {
        get
        {
            if (aunit == null)
            {
                aunit = JalroRio.SingletonBase<UnitManager>.Instance.getAvatarObject().GetComponent<Sample_Unit>();
            }
            return aunit;

        }
        set
        {
            aunit = value;
        }
    }
    void Start()
    {
        tr = transform;
        // Unload checks this dictionary for null because Unload can run on an instance whose Start
        // has not run yet.
        dicDraghitlist = new Dictionary<int, List<DragHit_Event>>();
        dicDraghitlist.Add(1, new List<DragHit_Event>());
        dicDraghitlist.Add(2, new List<DragHit_Event>());
    }

    public IEnumerator Load()
    {
        seedcount = 0;
        isActionDragSkill = false;
        // Only a positive Game_Token reseeds UnityEngine.Random, so the same token gives the same
        // random sequence; a zero or negative token leaves the generator's current state
        // unchanged.
        tableBullet = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBullet>();       
        if (JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
            UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }
        // Yielding the pool's IEnumerator makes this coroutine wait until the pool has finished
        // loading.
        yield return JalroRio.SingletonBase<BulletPool>.Instance.Load();

    }
    public IEnumerator Load_RecordBullet()
    {
        seedcount = 0;
        isActionDragSkill = false;
        tableBullet = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBullet>();
        // Replays seed from the target's token rather than the user's, and the target is checked
        // for null before its token is read.
        if (JalroRio.GlobalBase<UserDataManager>.Instance.target != null && JalroRio.GlobalBase<UserDataManager>.Instance.target.Target_Token > 0)
        {
            UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.target.Target_Token);
        }
        yield return JalroRio.SingletonBase<BulletPool>.Instance.Load_Record();

    }
    public IEnumerator Load_TutorialNPCBullet(List<DefenceBattle_Info> unitarray)
    {
        yield return JalroRio.SingletonBase<BulletPool>.Instance.Load_TutorialNPC(unitarray);
    }
    public IEnumerator Load_DefenceBattleNPCBullet(List<int> unitarray)
    {
        yield return JalroRio.SingletonBase<BulletPool>.Instance.Load_DefenceBattleNPC(unitarray);
    }

    public void Unload()
    {
        // Reaches the drag-hit lists through the singleton instance and needs both keys 1 and 2
        // from Start; the clears are skipped if the dictionary was never built.
        if (JalroRio.SingletonBase<BulletManager>.Instance.dicDraghitlist != null)
        {
            JalroRio.SingletonBase<BulletManager>.Instance.dicDraghitlist[1].Clear();
            JalroRio.SingletonBase<BulletManager>.Instance.dicDraghitlist[2].Clear();
        }
        JalroRio.SingletonBase<BulletPool>.Instance.Unload();
        bulletList.Clear();
        seedcount = 0;
        JalroRio.SingletonBase<BoomPool>.Instance.Unload();
        // Dropping the cached avatar makes avatarUnit look it up again after the next load.
        aunit = null;
    }

    void Update()
    {
        if (bulletList != null)
        {
            // Walking from the last index down lets a bullet be removed from bulletList during its
            // own Move_Update without skipping the entries not yet visited.
            for (int i = bulletList.Count - 1; i >= 0; i--)
            {
                bulletList[i].Move_Update();
            }
        }
    }

    public IEnumerator AllAttackSkill_Spawn(Transform shooterTransform, int damage, int targetLayerMask, int bulletIndex, int[] buffIndexes, int buffLevel, Vector3 showpoint, float despanwnTime, int skillnum = -1)
    {
        // Spawning waits 0.1 seconds first; if the table has no data for bulletIndex or the pool
        // returns no transform, the coroutine ends before the Invoke, so isActionDragSkill is not
        // cleared by this call.
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;
      
        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            yield break;
        Bullet bullet = spawned.GetComponent<Bullet>();
        // The second argument is true here and false in AllHealSkill_Spawn; that is the only
        // difference between the two spawners.
        bullet.Init_AllType(shooterTransform, true, showpoint, damage, targetLayerMask, bulletIndex, buffIndexes, buffLevel, skillnum);
        bullet.Launch(showpoint, 0, despanwnTime);
        // Invoke looks up DisableDragSkill_Motion by name, so renaming that method silently stops
        // the flag reset.
        Invoke("DisableDragSkill_Motion", 1);
        yield return null;
    }
    public IEnumerator AllHealSkill_Spawn(Transform shooterTransform,  int damage,  int targetLayerMask, int bulletIndex, int[] buffIndexes, int buffLevel, Vector3 showpoint, float despanwnTime, int skillnum = -1)
    {
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;
      
        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            yield break;
        Bullet bullet = spawned.GetComponent<Bullet>();
        bullet.Init_AllType(shooterTransform, false, showpoint, damage, targetLayerMask, bulletIndex, buffIndexes, buffLevel, skillnum);
        bullet.Launch(showpoint, 0, despanwnTime);
        Invoke("DisableDragSkill_Motion", 1);
        yield return null;
    }
   /// <summary>
   /// Spawns one drag-skill bullet aimed at startPoint with a despawn time, passing isEnemy through
   /// to Init; it does not wait for the pool or table to load.
   /// </summary>
   public IEnumerator DragSkillCircle_Spawn(Transform shooterTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius,Vector3 rot, float despanwnTime, bool isEnemy = true, int skillnum = -1)
    {
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;

        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            yield break;
        Bullet bullet = spawned.GetComponent<Bullet>();
        bullet.Init(shooterTransform, startPoint, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, isEnemy,1, skillnum);
        // For bullet index 51 the caller's startPoint is discarded: the bullet is reset to its
        // parent's origin, tilted 45 degrees about X, and launched toward a point 20 units behind
        // its forward direction. With an unrotated parent, forward is about (0, -0.707, 0.707), so
        // startPoint becomes about (0, 14.1, -14.1).
        if (bulletIndex == 51)
        {
            bullet.transform.localPosition = Vector3.zero;
            bullet.transform.localRotation = Quaternion.Euler(45,0,0);
            startPoint =  -bullet.transform.forward * 20f;
           
            bullet.Launch(startPoint, accuracyRadius, despanwnTime);
        }
        else
        {
            bullet.Launch(startPoint, accuracyRadius, despanwnTime);
        }
        Invoke("DisableDragSkill_Motion", 1);
    }

    public IEnumerator DragSkill_VerticalHorizon_Spawn(Transform shooterTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 rangeCenter, float accuracyRadius, int skillnum = -1)
    {
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;

        // The parameter rangeCenter hides the public field of the same name, so only
        // dragSkill_position is updated here and the field keeps its old value.
        dragSkill_position = rangeCenter;
        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            yield break;
        Bullet bullet = spawned.GetComponent<Bullet>();
        bullet.Init(shooterTransform, dragSkill_position, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel,true,1, skillnum);
        // Launches with the same point as start and target, then sets the bullet's position to
        // rangeCenter after Launch, so the bullet ends up on the center whatever position Launch
        // gave it.
        bullet.Launch(rangeCenter, rangeCenter, accuracyRadius);
        bullet.transform.position = rangeCenter;

        Invoke("DisableDragSkill_Motion", 1);
    }
   
public IEnumerator DragSkill_Spawn(Transform shooterTransform, int damage, float radius,int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum = -1)
    {
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;
        // Keeps x and z of the last stored drag position and takes y from startPoint; for a stored
        // (5, 0, 8) and startPoint (1, 3, 2) the target becomes (5, 3, 8).
        dragSkill_position = VVector3.GetVec3(dragSkill_position.x, startPoint.y, dragSkill_position.z);
        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            yield break;
        Bullet bullet = spawned.GetComponent<Bullet>();
        bullet.Init(shooterTransform, dragSkill_position, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, true,1, skillnum);
        bullet.Launch(startPoint, dragSkill_position, accuracyRadius);
        // Position is set after Launch so the bullet starts exactly at startPoint.
        bullet.transform.position = startPoint;

        Invoke("DisableDragSkill_Motion", 1);
    }

   

    void DisableDragSkill_Motion()
    {
        isActionDragSkill = false;

    }
   

    /// <summary>
    /// Spawns one pooled bullet homing data for targetTransform and launches it with a per-bullet
    /// seed of Game_Token plus seedcount. A null target or failed spawn returns before seedcount
    /// changes; otherwise seedcount grows by one even when Init or MultiLaunch throws.
    /// </summary>
    void Create_MultiSpawn(ref TableBullet.Data dataBullet, Transform shooterTransform, ref Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum = -1)
    {
        if (targetTransform == null)
            return;
        Transform spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);

        if (spawned == null)
            return;
        Bullet bullet = spawned.GetComponent<Bullet>();
        // A NullReferenceException from Init is caught and dropped so the launch is still
        // attempted on the same bullet.
        try
        {
            bullet.Init(shooterTransform, targetTransform, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, true, 1, skillnum);
        }
        catch (System.NullReferenceException)
        {
        }
        try
        {
            // With Game_Token 1000 and seedcount 0, the two bullets of one Spawn_Multy call get
            // seeds 1000 and 1001.
            int gameToken = JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token + seedcount;
            if (limitRange > 0)
            {
                bullet.MultiLaunch(gameToken, startPoint, targetTransform.position, accuracyRadius);
            }
            else
            {
                bullet.MultiLaunch(gameToken, startPoint, targetTransform.position, accuracyRadius);
            }
        }
        catch (System.Exception)
        {
        }
        seedcount++;
    }
    /// <summary>
    /// Spawns and launches one bullet from startPoint toward a fixed position passed by value,
    /// swallowing exceptions from Init and Launch the same way as the other spawn helpers.
    /// </summary>
    void Create_Spawn(ref TableBullet.Data dataBullet, Transform shooterTransform, Vector3 targetpos, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum = -1)
    {
      
        var spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);
        if (spawned == null)
            return;
        Bullet bullet = spawned.GetComponent<Bullet>();
        try
        {
            bullet.Init(shooterTransform, targetpos, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, true, 1, skillnum);
        }
        catch (System.NullReferenceException)
        {
        }
        try
        {
            if (limitRange > 0)
            {
                bullet.Launch(startPoint, targetpos, accuracyRadius);
            }
            else
            {
                bullet.Launch(startPoint, targetpos, accuracyRadius);
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Target version: a null target returns before anything is taken from the pool. Init gets the
    /// transform itself, but Launch only gets the target's position read at this moment.
    /// </summary>
    void Create_Spawn(ref TableBullet.Data dataBullet, Transform shooterTransform, ref Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum = -1)
    {
        if (targetTransform == null)
			return;
        var spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);
        if (spawned == null)
            return;
        Bullet bullet = spawned.GetComponent<Bullet>();
        try
        {
            bullet.Init(shooterTransform, targetTransform, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, true, 1, skillnum);
        }
        catch (System.NullReferenceException)
        {
        }
        try
        {         
            if (limitRange > 0)
            {
                bullet.Launch(startPoint, targetTransform.position, accuracyRadius);
            }
            else
            {
                bullet.Launch(startPoint, targetTransform.position, accuracyRadius);
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Point version used by the public Spawn overload for a Vector3 target; the ref parameters
    /// only avoid copying, and neither targetPoint nor dataBullet is changed.
    /// </summary>
    void Create_Spawn(ref TableBullet.Data dataBullet, Transform shooterTransform, ref Vector3 targetPoint, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum = -1)
    {
        var spawned = JalroRio.SingletonBase<BulletPool>.Instance.RequestSpawn(dataBullet.prefab, tr);
        if (spawned == null)
            return;
        Bullet bullet = spawned.GetComponent<Bullet>();
        try
        {
            bullet.Init(shooterTransform, targetPoint, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, true,  1, skillnum);
        }
        catch (System.NullReferenceException)
        {
        }

        try
        {
            if (limitRange > 0)
            {
                bullet.Launch(startPoint, targetPoint, accuracyRadius);
            }
            else
            {
                bullet.Launch(startPoint, targetPoint, accuracyRadius);
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Fires two bullets from startPoint0 and startPoint1 0.2 seconds apart at the same target. If
    /// the target is destroyed during the wait, Unity's null comparison makes Create_MultiSpawn
    /// skip the second bullet.
    /// </summary>
    public IEnumerator Spawn_Multy(Transform shooterTransform, Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint0, Vector3 startPoint1, float accuracyRadius, int skillnum = -1)
    {
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            yield break;
        Create_MultiSpawn(ref dataBullet, shooterTransform, ref targetTransform, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, startPoint0, accuracyRadius, skillnum);
        yield return YieldInsturctionCache.WaitForSeconds(0.2f);
        Create_MultiSpawn(ref dataBullet, shooterTransform, ref targetTransform, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, startPoint1, accuracyRadius, skillnum);
        yield return null;
    }

    /// <summary>
    /// Unknown bullet indexes are ignored, and no bullet is spawned for them.
    /// </summary>
    public void Spawn(Transform shooterTransform, Vector3 targetPoint, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum =-1)
    {
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            return;
       Create_Spawn(ref dataBullet, shooterTransform, ref targetPoint, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, startPoint, accuracyRadius,skillnum);
    }
    public void Spawn(Transform shooterTransform, Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum =-1)
    {
        TableBullet.Data dataBullet = tableBullet.GetData(bulletIndex);
        if (dataBullet == null)
            return;
        Create_Spawn(ref dataBullet, shooterTransform, ref targetTransform, damage, radius, targetLayerMask, bulletIndex, limitRange, buffIndexes, buffLevel, startPoint, accuracyRadius,skillnum);
    }

    IEnumerator doubleBomber(Transform shooterTransform, Transform targetTransform, int damage, float radius, int targetLayerMask, int bulletIndex, float limitRange, int[] buffIndexes, int buffLevel, Vector3 startPoint, float accuracyRadius, int skillnum =-1)
    {
        yield return null;

    }
    
    /// <summary>
    /// Gives the transform back to BulletPool; it does not remove the matching entry from
    /// bulletList, which RemoveBullet does.
    /// </summary>
    public void Despawn(Transform spawned)
    {
        JalroRio.SingletonBase<BulletPool>.Instance.ReturnSpawned(spawned);
    }
    /// <summary>
    /// Removing a bullet that is not in the list does nothing.
    /// </summary>
    public void RemoveBullet(BulletBase _bullet)
    {        
        if (bulletList.Contains(_bullet))
            bulletList.Remove(_bullet);
    }

   

    /// <summary>
    /// Delegates to BulletPool.Reset and leaves bulletList, seedcount and the drag-hit lists
    /// unchanged.
    /// </summary>
    public void Reset()
    {
        JalroRio.SingletonBase<BulletPool>.Instance.Reset();
    }
}
