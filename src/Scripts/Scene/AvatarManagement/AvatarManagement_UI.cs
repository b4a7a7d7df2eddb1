/*
 * Wraps the skill and level-up popups, which are found lazily under the PopUp child and cached,
 * and forwards the screen's back and costume buttons to the model and manager.
 */
using UnityEngine;
using System.Collections;

public class AvatarManagement_UI : MonoBehaviour
{
	AvatarManagement_Model Model
	{
		get
		{
			return AvatarManagement_Manager.instance.Model;
		}
	}
	
	SkillPopup m_skillPopup;
	SkillPopup skillPopup
	{
		get
		{
			if( m_skillPopup == null )
			{
				m_skillPopup = this.transform.FindChild( "PopUp/SkillPopup" ).GetComponent<SkillPopup>();
			}
			
			return m_skillPopup;
		}
	}

	LevelUpPopUp m_levelUpPopUp;
	LevelUpPopUp levelUpPopUp
	{
		get
		{
			if( m_levelUpPopUp == null )
			{
				m_levelUpPopUp = this.transform.FindChild( "PopUp/LevelUpPopup" ).GetComponent<LevelUpPopUp>();
			}
			
			return m_levelUpPopUp;
		}
	}

	public void OpenSkillPopup( int selectedIdx )
	{
		// Indexes AvatarManagementDatas by list position, which works because those entries are
		// built in AvatarList order.
		skillPopup.SetSkillPopup( AvatarManagement_Manager.instance.AvatarManagementDatas[ Model.CAvatarListView.SelectData ].skills, selectedIdx );
	}

	public void UpdateSkillPopup()
	{
		skillPopup.Refresh();
	}

	public void CloseSkillPopup( bool waitAnim = true )
	{
		// Closing is skipped for a popup that is not active, so calling this when nothing is open
		// does nothing.
		if( skillPopup.IsActive )
		{
			skillPopup.Close( waitAnim );
		}
	}

	public void OpenLevelUpPopup( int avatarIdx, int level )
	{
		levelUpPopUp.SetLevelUpPopup( avatarIdx, level );
	}

	public void UpdateLevelUpPopup()
	{
		levelUpPopUp.Refresh();
	}

	public void CloseLevelUpPopup( bool waitAnim = true )
	{
		if (levelUpPopUp.IsActive)
		{
			levelUpPopUp.Close( waitAnim );
		}
	}

	public void onClicked_Back()
	{
		// Leaves the screen through Model.Closed directly, without popping the mode stack.
		StartCoroutine( Model.Closed() );
	}

	public void onClicked_Costume()
	{
		// Needs a non-empty stack. With AvatarSelectMode on top, costume mode is pushed; otherwise
		// the top mode is popped, so the button toggles costume mode.
		var prevarg = AvatarManagement_Manager.instance.Stack.Peek();

		switch (prevarg)
		{
		case AvatarManagement_Manager.Event_Arg.AvatarSelectMode:
			AvatarManagement_Manager.instance.Push( AvatarManagement_Manager.Event_Arg.CostumeMode );
			break;
		default:
			AvatarManagement_Manager.instance.Event_Pop();
			break;
		}
	}
}
