/*
 * Drives the battle record window, whose content is split between a defence list and an attack
 * list found under fixed child paths. Init looks up the tab toggles, the defence tab's new icon
 * and both lists once, and passes this window's controller to both lists. Refresh resets both
 * lists and returns to the defence tab. Each tab handler opens its own list and closes the other.
 * Requests reach the controller as EventData, for example BACK when the window is closed.
 */
using UnityEngine;

using JalroRio;

using UIBattleRecord;
using UIBattleRecord.List;

public class UIBattleRecord_UI : UIObjectBase, IViewer
{
	IController m_controller;
	protected IController Controller {
		get { return m_controller; }
	}

	private UIBattleRecord_Model Model{
		get { return (UIBattleRecord_Model)Controller.Model(); }
	}

	public void SetController(IController controller)
	{
		m_controller = controller;
	}

	public enum STEP_TYPE
	{
        None = -1,
        Defence,
        Attack,

        Max
	}

	/// <summary>
	/// Sent as int ids in EventData. The model queues REFRESH once both record requests have
	/// answered.
	/// </summary>
	public enum EVENT_TYPE
	{
		NONE = -1,
		BACK = 1,
		REFRESH = 3,

		MAX
	}

	UIBattleRecord_ListAttack m_ListAttack;
	UIBattleRecord_ListDefence m_ListDefence;

    UIToggle toggleDef;
    UIToggle toggleAtk;

    UISprite m_imgDefNew;
	protected override void Init()
	{
        // Runs the lookups only on the first Init, so later calls keep the components already
        // found.
        if (IsInit.Equals(false)) {
            base.Init();

            toggleDef = UITool.FindComponent<UIToggle>(this.transform, "Anim/Base/Top/Tab/Defence Tab");
            toggleAtk = UITool.FindComponent<UIToggle>(this.transform, "Anim/Base/Top/Tab/Attack Tab");

            // Searched under the defence toggle, so the icon is shown on that tab.
            m_imgDefNew = JalroRio.UITool.FindComponent<UISprite>(toggleDef, "iconNew");

            m_ListAttack = UITool.FindComponent<UIBattleRecord_ListAttack>(this, "Anim/Content/Attack");
            m_ListDefence = UITool.FindComponent<UIBattleRecord_ListDefence>(this, "Anim/Content/Defence");

            m_ListAttack.SetController(Controller);
            m_ListDefence.SetController(Controller);
        }
	}

	protected override void PrevOpen()
	{
		base.PrevOpen();
		// Refresh selects the defence tab, which opens the defence list. The next two lines then
		// close both lists.
		Refresh();
		m_ListAttack.Close(true);
		m_ListDefence.Close(true);
	}

	protected override void PostOpen()
	{
		base.PostOpen();
		// Clears any event still pending once the window has finished opening.
		Controller.RemoveEvent();
	}

	public override void OnClickBack()
	{
		base.OnClickBack();
        // Puts the toggle back on defence so the window starts on that tab the next time it opens.
        toggleDef.Set(true, true);
		Controller.AddEvent(new EventData((int)EVENT_TYPE.BACK));
	}

	public override void Refresh()
	{
		base.Refresh();

		m_ListAttack.Reset();
		m_ListDefence.Reset();

		onClicked_DefTab();

		// The controller must be a UIBattleRecord_Manager, or this cast throws. The icon is shown
		// when RecordCount is above 0.
		m_imgDefNew.enabled = ((UIBattleRecord_Manager)Controller).RecordCount > 0;
	}

	public override void Release()
	{
		base.Release();
		if (m_ListAttack != null) {
			m_ListAttack.Release ();
		}
		if (m_ListDefence != null) {
			m_ListDefence.Release ();
		}
		m_ListAttack = null;
		m_ListDefence = null;
        toggleAtk = null;
        toggleDef = null;
        m_imgDefNew = null;
	}
    #region 이벤트함수
    public void onClicked_DefTab()
    {
        // Sets the toggle only when it is off, so the tab state matches a call made from code, as
        // Refresh does.
        if (!toggleDef.value) toggleDef.Set(true, true);

        Controller.RemoveEvent();
        m_ListDefence.Open(true);
        m_ListAttack.Close(true);
    }

    public void onClicked_AtkTab()
    {
        if (!toggleAtk.value) toggleAtk.Set(true, true);

        Controller.RemoveEvent();
        m_ListAttack.Open(true);
        m_ListDefence.Close(true);
    }
    #endregion
}
