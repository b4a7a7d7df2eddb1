/*
 * Runs the options window, where tab i shows the panel at index i among the IOption components
 * under SubContent. Activate checks the first tab and opens the current panel, and OnTab closes
 * the shown panel before opening the new one. Deactivate closes the current panel and forgets it,
 * so the next activation starts again from the first panel.
 */
using UnityEngine;
using Global;
using JalroRio;

public class UIOption : UIBase {
    private UIToggle[] m_tabs;
	private Option.IOption[] m_options;
	private Option.IOption m_currentOptions;
	
	protected override void Init()
	{
		if( IsInit.Equals( false ) == true )
		{
			base.Init();
			
			
			Transform t = this.transform;
			m_tabs = t.FindChild("Anim/Base/Tabs").GetComponentsInChildren<UIToggle>();

			for(var i = 0; i < m_tabs.Length; i++)
			{
				var d = new EventDelegate();
				d.target = this;
				d.methodName = "OnTab";
				// The tab's index is the only argument, so tab order and panel order must match.
				d.parameters[0] = new EventDelegate.Parameter(i);
				
				EventDelegate.Add(m_tabs[i].onChange, d);
			}

			m_options = t.FindChild("Anim/Content/SubContent").GetComponentsInChildren<Option.IOption>();
			for(var i = 0; i < m_options.Length; i++)
			{
				m_options[i].Close(true);
			}
		}
	}

	internal override void Activate(params object[] args) {
		base.Activate(args);
		
		m_tabs[0].Set(true, true);
		SetUI();

		PlayAnim(true, true);

		
	}

	internal override void Deactivate() {
		base.Deactivate();

		if(m_currentOptions != null)
			m_currentOptions.Close(true);

		m_currentOptions = null;
	}
	
	private void SetUI() {
		if(m_currentOptions == null)
		{
			m_currentOptions = m_options[0];
		}
		
		m_currentOptions.Open(true);
	}
	
	public void OnTab(int idx)
	{
		// Ignores the event raised by the tab being unchecked.
		if( m_tabs[idx].value == false )
			return;
		
		if(m_currentOptions != null)
		{	
			m_currentOptions.Close(true);
		}	
		
		m_currentOptions = m_options[idx];
		SetUI();
	}

	public void Refresh() {
		if( m_currentOptions != null ) {
			m_currentOptions.Refresh();
		}
	}
	
    public override void OnClickBack()
    {
        if( isDisableBackButton == true )
            return;
            
		// Blocks repeated back presses while the window closes.
		isDisableBackButton = true;
        this.Close<UIOption>();
    }
}
