/*
 * Tutorial version of the recon screen. On activation it sets the main camera's zoom, resets the
 * camera direction, starts the battle-lobby music, shows the HUD and opens a deck panel. That deck
 * panel is created once in Init and torn down in Release.
 */
using JalroRio;
using UnityEngine;

public class UITutorialRecon: UIBase
{
    public UIButton btnAttack;

    private UIDeck m_deckInfo;

    internal override void Activate(params object[] args) 
    {
        base.Activate(args);

        // The orthographic size comes from the y component of CameraMove.zoomMinMax.
        Camera cam = GlobalBase<GameMain>.Instance.mainCamera;
        float size = GlobalBase<GameMain>.Instance.mainCamera.GetComponent<CameraMove>().zoomMinMax.y;

        GlobalBase<GameMain>.Instance.mainCamera.orthographicSize = size;
        cam.orthographicSize = size;

        GlobalBase<GameMain>.Instance.mainCamera.GetComponent<CameraMove>().StartDirection(0, 0);

        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);

        SingletonBase<UIManager>.Instance.Get<UIHUD>().SetActive(true);

        PlayAnim(true, true);

        // m_deckInfo is assigned only in Init, so Activate relies on Init having set it by this
        // point.
        m_deckInfo.Open(true);
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        Release();
    }

    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();

            m_deckInfo = UIDeck.LoadPrefab(transform);

            EventDelegate.Set(btnAttack.onClick, OnClick_Battle);
        }
    }

    public override void Release()
    {

        // The deck is released only if Init created it. Clearing the reference makes PlayAnim's
        // null check skip the deck afterwards.
        if (IsInit)
        {
            m_deckInfo.Release();
            m_deckInfo = null;
        }

        base.Release();
    }

    public override void PlayAnim(bool isActive, bool force = false)
    {
        base.PlayAnim(isActive, force);
        if (m_deckInfo != null)
        {
            m_deckInfo.PlayAnim(isActive, force);
        }
    }

    public override float GetAnimTime(bool isActive)
    {
        float animTime = base.GetAnimTime(isActive);

        // Reports the longer of the two animations so callers wait for both. For example, 0.3 s
        // for this panel and 0.5 s for the deck gives 0.5.
        animTime = Mathf.Max(animTime, m_deckInfo.GetAnimTime(IsActivate));

        return animTime;
    }


    public void OnClick_Battle()
    {
        // Returns early when the tutorial manager rejects the click.
        if (!UITutorialManager.ClickUIButton())
            return;
    }

    public override void OnClickBack()
    {
        if (isDisableBackButton)
            return;

        // Back is passed to the deck only while it has a popup open; otherwise it does nothing
        // here.
        if(m_deckInfo.IsOnPopup())
        {
            m_deckInfo.OnClickBack();
        }
    }

}
