/*
 * Drives the HUD over another player's building. InitBuilding shows a minigame entry icon only on
 * astrologer buildings. SetMinigame arms a hold-to-complete minigame using the table's condition
 * as the duration. OnPress starts the timer and OnRelease resets it. Update fills the progress bar
 * while held, and once the duration is reached it hides everything and reports success to
 * MiniGameManager. The follow target is enabled only while some part of the HUD is shown.
 */
using UnityEngine;
using JalroRio;

public class UIHUDOtherLobby : MonoBehaviour 
{
    public GameObject gatherGroup;
    public GameObject minigameBuilding;
    public GameObject minigame;
    public UIFollowTarget uiFollowTarget;

    public Transform buildingObject;

    public int users_bldg_idx = 0;
    public int bldg_idx = 0;

    private bool m_isMinigame = false;

	private bool m_isTarget = false;

    private bool m_isPress = false;
    private float m_deltaTime = 0;
	private float m_totalTime = 0;

    void Update()
    {
        // Time accumulates only while both armed and pressed. Releasing resets it, so the full
        // duration must be held in one press.
        if(m_isMinigame && m_isPress)
        {
            m_deltaTime += Time.deltaTime;

            SetMinigameFillAmount();

            if(m_deltaTime >= m_totalTime)
            {
                m_isMinigame = false;               
                m_isPress = false;

                HideGatherSprite();
                // Both flags are cleared first, so success is reported once.
                MiniGameManager.Instance.Success(0f, m_isTarget);
            }
        }
    }

    public void Set_Target(Transform _target)
    {
        buildingObject = _target;
        uiFollowTarget.target = GlobalFunction.RecursiveFindChildTransform(buildingObject, "UI");
    }

    public void InitBuilding(ObjectBuilding objectBuilding)
    {
        m_isMinigame = false;

        users_bldg_idx = objectBuilding.UsersBldgIdx;
        bldg_idx = objectBuilding.Bldgidx;

        TableBuilding.Data bldgData = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(bldg_idx);
        bool gather = false;
        // The gather group is always hidden here. Only astrologer buildings get the minigame entry
        // icon.
        bool oracle = bldgData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ASTROLOGER;

        gatherGroup.SetActive(gather);
        minigameBuilding.SetActive(oracle);
        minigame.SetActive(m_isMinigame);

        uiFollowTarget.enabled = gather || oracle || m_isMinigame;
    }

    public void HideGatherSprite()
    {
        gatherGroup.SetActive(false);
        minigameBuilding.SetActive(false);
        minigame.SetActive(false);
        uiFollowTarget.enabled = false;
    }

    public void SetMinigame(bool isTarget, int minigame_idx)
    {        
        m_isMinigame = true;

		m_isTarget = isTarget;

        gatherGroup.SetActive(false);
        minigameBuilding.SetActive(false);
        minigame.SetActive(false);
        uiFollowTarget.enabled = true;

        TableMiniGame.Data data = SingletonBase<TableManager>.Instance.Get<TableMiniGame>().GetData(minigame_idx);		
		UISprite icon = UITool.FindComponent<UISprite>(minigame, "icon");
		// The bomb effect is shown only for bomb-type minigames.
		ResourceAttacher doubleEffect = UITool.FindComponent<ResourceAttacher>(icon, "Effect_Bomb");

		if (data.game_type == Global.MiniGameType.MINIGAME_BOMB)
		{
			doubleEffect.SetActive(true);
		}
		else
		{
			doubleEffect.SetActive(false);
		}

		icon.spriteName = MiniGameManager.Instance.GetMinigameSpriteName(data.game_type);
		icon.MakePixelPerfect();

        m_deltaTime = 0;
		// Duration to hold, taken from the table's condition. The bar starts empty.
		m_totalTime = data.condition;
        SetMinigameFillAmount();
    }

    void SetMinigameFillAmount()
    {	
		UITool.SetValue(minigame.GetComponent<UIProgressBar>(), m_deltaTime, m_totalTime);
    }

    public void OnPress(bool isPressed)
    {
        if(m_isMinigame)
        {
            m_isPress = true;
            minigame.SetActive(true);
        }
    }

    public void OnRelease()
    {
        if(m_isMinigame)
        {
            m_isPress = false;
            m_deltaTime = 0;
            // Progress drops back to empty and the bar is hidden until the next press.
            SetMinigameFillAmount();

            minigame.SetActive(false);
        }
    }

    public void OnClick_MinigameManager()
    {
        SingletonBase<UIManager>.Instance.Activate<UIMinigameManager>(bldg_idx);
    }
}
