/*
 * Drives one stage button on an act map. Init looks up the child widgets and wires the click once,
 * using a null m_lblStageName as the first-run test. It resets all three stars to the empty sprite
 * on every call. Set_Button records the indexes, shows the stage number, fills stars from the left
 * by count, and picks the background and flag by ClearState. The button is enabled only for CLEAR
 * and PROGRESS. Clicks go out through onClickStage with this instance, so one handler can serve
 * many buttons.
 */
using UnityEngine;

public class UIAct_Stage : MonoBehaviour
{
    public enum ClearState
    {
        NONE,
        PROGRESS,
        CLEAR,
        LOCK,
    }
    public enum ClickState
    {
        NONE,
        ONE
    }
    NguiAnim btnAnim;
    /// <summary>
    /// -1 means Set_Button has not yet given this button its indexes.
    /// </summary>
    public int m_Idx = -1;
    public int m_actIdx = -1;
    public int m_stageIdx = -1;
    UIButton m_btnStage;
    UISprite m_imgStage;
    UISprite m_imgStageState;
    UILabel m_lblStageName;
    public ClickState clickedState = ClickState.NONE;
    ClearState stageState;

	// 수확 가능 최소 Star 수
	public int Sweep_MinStar = 0;
	public int Sweep_CurrentStar = 0;
	public int Sweep_MaxStar = 3;

    UISprite[] sprStars;

    /// <summary>
    /// On press button event.
    /// </summary>
    public System.Action<UIAct_Stage> onClickStage;

    /// <summary>
    /// The star reset runs on every call, outside the lookup guard, so a later Set_Button with
    /// fewer stars leaves no filled stars from before.
    /// </summary>
    private void Init()
    {
        Transform trans = transform;

        if (null == m_lblStageName)
        {
            btnAnim = trans.FindChild("group").GetComponent<NguiAnim>();
            m_imgStage = trans.FindChild("group/Sprite").GetComponent<UISprite>();
            m_imgStageState = trans.FindChild("group/flag").GetComponent<UISprite>();
            m_lblStageName = trans.FindChild("group/Label").GetComponent<UILabel>();

            m_btnStage = trans.GetComponent<UIButton>();
            // The list is cleared before the handler is added, so the button ends up with exactly
            // one click delegate.
            m_btnStage.onClick.Clear();
            m_btnStage.onClick.Add(new EventDelegate(onClicked_Stage));

            sprStars = new UISprite[3];
            sprStars[0] = trans.FindChild("group/Star/1").GetComponent<UISprite>();
            sprStars[1] = trans.FindChild("group/Star/2").GetComponent<UISprite>();
            sprStars[2] = trans.FindChild("group/Star/3").GetComponent<UISprite>();
        }

        for (int i = 0; i < sprStars.Length; ++i)
        {
            sprStars[i].spriteName = "Icon_Star_big_Back";
        }
    }

    public void Set_DelayTime( float timer )
    {
        // Init comes first because btnAnim is only looked up there.
        this.Init ();
        this.btnAnim.nGUIFadeIn.Delay = timer;
        this.btnAnim.nGUIScaleIn.Delay = timer;
    }


    public void Set_Button(int idx, int actidx, int stageidx, ClearState state, int starcnt = 0)
    {
        this.Init();

        m_Idx = idx;
        m_actIdx = actidx;
        m_stageIdx = stageidx;

        m_lblStageName.text = m_stageIdx.ToString();
        stageState = state;

		Sweep_CurrentStar = starcnt;

        string sprite = string.Empty;

        // Stars fill from the left: a count of 2 fills stars 1 and 2. A count outside 0..3 matches
        // no case and leaves all three empty from the Init reset.
        switch (starcnt)
        {
            case 0:
                break;
            case 1:
                sprStars[0].spriteName = "Icon_Star_big";
                break;
            case 2:
                sprStars[0].spriteName = "Icon_Star_big";
                sprStars[1].spriteName = "Icon_Star_big";
                break;
            case 3:
                sprStars[0].spriteName = "Icon_Star_big";
                sprStars[1].spriteName = "Icon_Star_big";
                sprStars[2].spriteName = "Icon_Star_big";
                break;
        }

        string bgSprite = string.Empty;

        // NONE disables the button and clears the background but leaves the flag sprite unchanged.
        // LOCK puts an unrotated lock icon at the centre. CLEAR tilts the flag -12 degrees about z
        // and moves it to (-43.8, 52.8). PROGRESS clears the flag sprite name and keeps its
        // transform.
        switch (stageState)
        {
            case ClearState.NONE:
                m_btnStage.isEnabled = false;
                bgSprite = string.Empty;
                break;
            case ClearState.LOCK:
                m_btnStage.isEnabled = false;
                bgSprite = "Bg_Pve_Stg_O";
                m_imgStageState.transform.rotation = Quaternion.identity;
                m_imgStageState.transform.localPosition = Vector3.zero;
                m_imgStageState.spriteName = "Bg_Pve_Deco_Lock";
                m_imgStageState.MakePixelPerfect();
                break;
            case ClearState.CLEAR:
                m_btnStage.isEnabled = true;
                bgSprite = "Bg_Pve_Stg_N";
                m_imgStageState.transform.rotation = Quaternion.Euler ( VVector3.GetVec3 ( 0,0,-12 ) );
                m_imgStageState.transform.localPosition = VVector3.GetVec3 ( -43.8f, 52.8f, 0 );
                m_imgStageState.spriteName = "Bg_Pve_Deco_flag";
                m_imgStageState.MakePixelPerfect();
                break;
            case ClearState.PROGRESS:
                m_btnStage.isEnabled = true;
                bgSprite = "Bg_Pve_Stg_N";
                m_imgStageState.spriteName = string.Empty;
                break;
        }
        m_imgStage.spriteName = bgSprite;
        m_imgStage.MakePixelPerfect();
    }

    void onClicked_Stage()
    {
        if (onClickStage != null)
            onClickStage(this);
    }
}
