/*
 * Wraps a BattleModule_Summon in a UI object. LoadPrefab instantiates the SummonGauge prefab,
 * parents and anchors it, and closes it without waiting for animation. Init creates the inner
 * module once, and the other methods forward to that module.
 */
using UnityEngine;
using JalroRio;

public class UISummonGauge : JalroRio.UIObjectBase
{
    private BattleModule_Summon m_summon;

    public static UISummonGauge LoadPrefab(Transform parent)
    {
        GameObject go = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Battle/SummonGauge");

        // Local position, rotation and scale are reset so the gauge sits exactly on its parent.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        UISummonGauge pop = go.GetComponent<UISummonGauge>();
        UITool.SetAnchorCamera(pop.transform);
        pop.Close(false);

        return pop;
    }

    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();

            // The inner module is loaded under this gauge's own transform.
            m_summon = BattleModule_Summon.LoadPrefab(transform);
        }
    }

    public override void Release()
    {
        // The inner module is released only after Init has run, then the gauge's GameObject is
        // destroyed.
        if (IsInit)
        {
            m_summon.OnRelease();
            m_summon = null;
        }
        base.Release();
        Destroy(gameObject);
    }

    public void SetDepth(int depth)
    {
        UIPanel pnl = gameObject.GetComponent<UIPanel>();
        if (pnl != null)
        {
            pnl.depth = depth;
        }
    }

    public override void PlayAnim(bool isActive, bool force = false)
    {
        base.PlayAnim(isActive, force);

        // The inner module follows the animation direction: true opens it and false closes it.
        if (isActive)
            m_summon.Open();
        else
            m_summon.Closed();
    }

    public override void Open(bool waitAnim = true)
    {
        base.Open(waitAnim);
        PlayAnim(true, true);
        // The inner module's Open runs twice here, once through PlayAnim and once directly, and
        // Close does the same with Closed.
        m_summon.Open();
    }

    public override void Close(bool waitAnim = true)
    {
        base.Close(waitAnim);
        PlayAnim(false, false);
        m_summon.Closed();
    }

    public void Reset()
    {
        m_summon.Reset();
    }

    public void Initalize(BattleType btype)
    {
        m_summon.Initalize(btype);
    }

    public void OnUpdate()
    {
        m_summon.OnUpdate();
    }

    public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        m_summon.OnTabScreen(trSelect, worldPosition);
    }

    /// <summary>
    /// Releases only the inner module; unlike Release, it neither resets m_summon nor destroys the
    /// gauge.
    /// </summary>
    public void OnRelease()
    {
        m_summon.OnRelease();
    }
}
