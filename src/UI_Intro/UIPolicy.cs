/*
 * A terms agreement panel: Init fills two text lists with the service and privacy texts, taking
 * patched files from PatchManager when present and falling back to bundled Resources. The confirm
 * button is enabled only while the check toggle is on. Confirming closes the panel and calls
 * onDelConfirm, and going back closes it and calls onDelCancel.
 */
using System;
using UnityEngine;
using JalroRio;

namespace UI_Intro
{
	public class UIPolicy : UIObjectBase
	{
		public Action onDelConfirm;
		public Action onDelCancel;

		UIToggle m_tglCheck = null;
		UIButton m_btnConfirm = null;
		
		UITextList m_PolicyService = null;
		UITextList m_PolicyPrivacy = null;

		protected override void Init()
		{
			if ( IsInit.Equals(false) )
			{
				base.Init();

				m_tglCheck = UITool.FindComponent<UIToggle>( this, "Anim/Content/Check" );
				m_btnConfirm = UITool.FindComponent<UIButton>( this, "Anim/Content/btnConfirm" );
			
				m_PolicyService = UITool.FindComponent<UITextList>( this, "Anim/Content/Service/PolicyServiceTextList" );
				m_PolicyPrivacy = UITool.FindComponent<UITextList>( this, "Anim/Content/Privacy/PolicyPrivacyTextList" );

				// The toggle handler is added to its existing list, while the button's click list
				// is replaced.
				EventDelegate.Add( m_tglCheck.onChange, new EventDelegate( OnChangeCheck ) );
				EventDelegate.Set( m_btnConfirm.onClick, new EventDelegate( OnClickConfirm ) );

				TextAsset pServiceTable = null;
				TextAsset pPrivacyTable = null;

				// The patched copy is checked first, so a downloaded table overrides the built-in
				// one.
				if(PatchManager.Instance.isContainKey("Policy_Service_KR"))
				{
					pServiceTable = PatchManager.Instance.Load_File_Sync<TextAsset>("Policy_Service_KR");	
				}
				else
				{
					pServiceTable = Resources.Load("Table/Policy_Service_KR") as TextAsset;	
				}

				if(PatchManager.Instance.isContainKey("Policy_Privacy_KR"))
				{
					pPrivacyTable = PatchManager.Instance.Load_File_Sync<TextAsset>("Policy_Privacy_KR");	
				}
				else
				{
					pPrivacyTable = Resources.Load("Table/Policy_Privacy_KR") as TextAsset;
				}
				
				// Cleared first so repeated loads do not stack the text.
				m_PolicyService.Clear();
		        m_PolicyService.Add(pServiceTable.text);

				m_PolicyPrivacy.Clear();
				m_PolicyPrivacy.Add(pPrivacyTable.text);
			}
		}

		/// <summary>
		/// Does not show the panel: it closes at once and reports confirmation, so callers continue
		/// as if the terms were accepted.
		/// </summary>
		public override void Open(bool waitAnim = true)
		{
			Close();

			if( onDelConfirm != null )
			{
				onDelConfirm();
			}
		}
		
		protected override void PrevOpen()
		{
			base.PrevOpen();
			// Resets the toggle to its starting state on each open and syncs the button to it.
			m_tglCheck.Set(m_tglCheck.startsActive, true);
			UITool.SetButtonEnable( m_btnConfirm, m_tglCheck.value, true );
		}
		
		void OnChangeCheck()
		{
			UITool.SetButtonEnable( m_btnConfirm, m_tglCheck.value, true );
		}

		void OnClickConfirm()
		{
			// The check repeats the button's enable state, so a click that gets through while the
			// toggle is off is ignored.
			if(m_tglCheck.value)
			{
				Close();

				if( onDelConfirm != null )
				{
					onDelConfirm();
				}
			}			
		}

		
		public override void OnClickBack()
		{
			base.OnClickBack();

			Close();

			if( onDelCancel != null )
			{
				onDelCancel();
			}

		}

	}
}
