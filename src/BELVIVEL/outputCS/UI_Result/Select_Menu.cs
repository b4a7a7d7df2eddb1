/*
 * Hosts the result screen's action menu. AddUI finds the grid under Anchor/Anim, attaches the
 * SelectMenu_Base subclass that matches the battle mode and hands it ChangeScene as its
 * scene-change callback. Init builds the menu on the first call, resets it, lets it pick its
 * buttons for the mode and result, then lays out the grid. Open lays the grid out again and slides
 * the panel up from 300 units below.
 */
using UnityEngine;
using UI_Result;
using UI_Result.SelectMenu;

public class Select_Menu : MonoBehaviour
{
	private Transform animTarget = null;
	private UIGrid table = null;

	private SelectMenu_Base m_selectMenu;

	public void AddUI( UIResult_Manager.BattleMode battle_mode )
	{
		// This local shadows the field; the next line stores the same transform in the field.
		Transform animTarget = transform.FindChild("Anchor/Anim");
		this.animTarget = animTarget;
		this.table = animTarget.FindChild( "gridMenu" ).GetComponent<UIGrid> ();

		switch( battle_mode )
		{
		case UIResult_Manager.BattleMode.PVE:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_PVE>();
			break;
		case UIResult_Manager.BattleMode.PVP:
		// Revenge shares the PVP menu, which switches its own buttons by mode.
		case UIResult_Manager.BattleMode.REVENGE:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_PVP> ();
			break;
		case UIResult_Manager.BattleMode.DAILY:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_Daily> ();
			break;
		case UIResult_Manager.BattleMode.CVC:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_CVC> ();
			break;
		case UIResult_Manager.BattleMode.DEFENCE:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_Defence>();
			break;
		// Any mode not listed falls back to the PVE menu.
		default:
			m_selectMenu = this.table.gameObject.AddComponent<SelectMenu_PVE> ();		//just default
			break;
		}

		if (m_selectMenu != null) 
		{
			m_selectMenu.onChangeScene = this.ChangeScene;
			m_selectMenu.AddUI();
		}
	}

	private void Reset()
	{
		if (m_selectMenu != null)
			m_selectMenu.Reset();
	}

	public void Open()
	{
		if (table != null)
		{
			table.Reposition();
		}

		if( animTarget != null )
		{
			animTarget.localPosition = VVector3.GetVec3(0, -300, 0);
		}
		this.gameObject.SetActive(true);

		// The panel tweens to y = 0 over 0.3 seconds, after a 0.1-second delay.
		LeanTween.moveLocalY(animTarget.gameObject, 0, 0.3f).setDelay(0.1f).setEase(LeanTweenType.easeOutQuad);
	}
	
	public void Closed()
	{
		gameObject.SetActive(false);
	}

	public void Init(UIResult_Manager.BattleMode mode, UIResult_Manager.BattleResult result)
	{
		// The menu type is fixed by the mode of the first Init; later calls with another mode
		// reuse it.
		if( m_selectMenu == null )
			AddUI(mode);

		Reset();

		if( m_selectMenu != null )
			m_selectMenu.Init(mode, result);

		if (table != null)
		{
			table.Reposition();
		}
	}


	private void ChangeScene(GameMain.SCENE target_scene, params object[] args)
	{
		// The result avatar is switched off before the scene is left.
		UIManager.Instance.Get<UIResult_Manager>().UI.avatarOnOff(false);
		GameMain.Instance.ChangeScene(target_scene, args);
	}

}
