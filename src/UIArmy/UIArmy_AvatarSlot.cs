/*
 * Base slot for an avatar in army lists, which the attack avatar slot extends. Init finds the
 * avatar widgets and the four view-type buttons, and each button forwards its click to the owning
 * list through IUIArmyList. UpdateUI fills the widgets from the user's avatar when owned and from
 * the unit table otherwise, sets which view-type object is visible, and clears the skill and
 * attribute area. A subclass then adds skill indexes with AddSkillIdx and calls UpdateUIFinish,
 * which builds icons from a reusable pool. HP recovery completions from the widgets reach the list
 * as onAvatarHPRecovery.
 */
using UnityEngine;

using System.Collections.Generic;

using JalroRio;
using LitJson;

using UICard;

namespace UIArmy
{
	public class UIArmy_AvatarSlot : UIListSlotBase<int>
	{
		
		UIAvatarInfo		m_avatarInfo;
		UIAvatarSlot		m_avatarSlot;
		
		UILabel				m_lblEmptySkill;
		
		GameObject			m_objUse;
		GameObject			m_objSelect;
		GameObject			m_objBuy;
		GameObject			m_objLock;
		
		public System.Action	onAvatarHPRecovery;
		

		UIGrid				m_gridSkill;
		/// <summary>
		/// Serves both as the attribute icon and as the template cloned for each skill icon.
		/// </summary>
		GameObject			m_objAttr;
		/// <summary>
		/// Pool of skill icon objects; it only grows, and unused entries stay hidden.
		/// </summary>
		List<GameObject>	m_lstSkillObj;
		/// <summary>
		/// Skill indexes gathered during one update, cleared at the start of UpdateUI.
		/// </summary>
		List<int>			m_lstSkillIdx;


		/// <summary>
		/// Offset passed to both tooltip calls, 50 on the y axis.
		/// </summary>
		readonly Vector3	kToolTipAddPos	= new Vector3( 0f , 50f , 0f );
		
		public override void Init()
		{
			if( IsInit.Equals( false ) )
			{
				base.Init();
				
				Transform t = transform;
				
				m_avatarInfo = GetComponent<UIAvatarInfo>();
				
				if( m_avatarInfo != null )
				{
					// Both the info and slot widgets report HP recovery completion to
					// AvatarHPRecovery, which raises onAvatarHPRecovery.
					m_avatarInfo.delAvatarHPRecoveryEnd = AvatarHPRecovery;
				}
				
				m_avatarSlot = GetComponent< UIAvatarSlot >();
				// Falls back to a child when the slot widget is not on this object.
				if( m_avatarSlot == null ) m_avatarSlot = GetComponentInChildren<UIAvatarSlot>();
				if( m_avatarSlot != null )
				{
					m_avatarSlot.Init();
					m_avatarSlot.SetOnDelAvatarHPRecoveryEnd( AvatarHPRecovery );
				}
				
				m_lblEmptySkill = JalroRio.UITool.FindComponent<UILabel>( t , "lblEmptySkill" );

				m_lstSkillObj	= new List< GameObject >( 2 );

				m_gridSkill		= JalroRio.UITool.FindComponent<UIGrid>( t , "Skill" );	
				// The Slot object under the Skill grid; SetAttrData and UpdateUIFinish depend on
				// it.
				m_objAttr		= JalroRio.UITool.FindGameObject( m_gridSkill , "Slot" );

				Transform trView	= base.transform.FindChild( "ViewType" );
				
				if( trView != null )
				{
					Transform tr;
					
					// Each of the four children is optional; a missing one stays null and
					// SetViewType skips it.
					tr	= trView.FindChild( "Use" );
					if( tr != null )
					{
						m_objUse = tr.gameObject;
						
						UIButton btn = tr.GetComponentInChildren<UIButton>(true);
						
						if( btn != null )
						{
							EventDelegate.Set( btn.onClick , new EventDelegate( OnClick_Use ) );
						}
					}
					
					tr	= trView.FindChild( "Select" );
					if( tr != null )
					{
						m_objSelect = tr.gameObject;
						
						UIButton btn = tr.GetComponentInChildren<UIButton>(true);
						
						if( btn != null )
						{
							EventDelegate.Set( btn.onClick , new EventDelegate( OnClick_Select ) );
						}
					}
					
					tr	= trView.FindChild( "Buy" );
					if( tr != null )
					{
						m_objBuy = tr.gameObject;
						
						UIButton btn = tr.GetComponentInChildren<UIButton>(true);
						
						if( btn != null )
						{
							EventDelegate.Set( btn.onClick , new EventDelegate( OnClick_Buy ) );
						}
					}
					
					tr	= trView.FindChild( "Lock" );
					if( tr != null )
					{
						m_objLock = tr.gameObject;
						
						UIButton btn = tr.GetComponentInChildren<UIButton>(true);
						
						if( btn != null )
						{
							EventDelegate.Set( btn.onClick , new EventDelegate( OnClick_Lock ) );
						}
					}
				}
			}
		}
		protected override void UpdateUI()
		{
			Init();
			
			if( JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey( Data ) )
			{
				UserDataManager.Users_Avatar unit_data = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[ Data ];

				if( m_avatarInfo != null )
				{
					m_avatarInfo.SetData( unit_data.Unit_IDX , unit_data.Costume_Idx , true );
				}
				
				if( m_avatarSlot != null )
				{
					m_avatarSlot.SetData( unit_data );
				}
			}
			else
			{
				TableUnit			table_unit		= JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnit >();
				TableUnit.Data		unit_data		= table_unit.GetData( Data );

				if( m_avatarInfo != null )
				{
					m_avatarInfo.SetData( unit_data , false );
				}
				
				if( m_avatarSlot != null )
				{
					m_avatarSlot.SetData( unit_data , null , false );
				}
			}
			
			SetViewType();
			
			if( m_lstSkillIdx == null )
			{
				m_lstSkillIdx = new List< int >( 2 );
			}

			m_lstSkillIdx.Clear();

			// Hides the attribute icon; a subclass shows it again before UpdateUIFinish when
			// needed.
			SetAttrData( false );

			// Hides every pooled icon so only those re-activated in UpdateUIFinish stay visible:
			// after 3 icons and now 1 skill, icon 0 is shown and icons 1 and 2 stay hidden.
			for( int i = 0; i < m_lstSkillObj.Count; ++i )
			{
				m_lstSkillObj[ i ].SetActive( false );
			}
		}
		/// <summary>
		/// Must follow UpdateUI and any AddSkillIdx calls, since it reads m_lstSkillIdx as built
		/// since the last reset.
		/// </summary>
		protected void UpdateUIFinish()
		{
			TableUnitSkill table_skill = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
			
			for( int i = 0; i < m_lstSkillIdx.Count; ++i )
			{
				if( m_lstSkillObj.Count <= i )
				{
					// Grows the pool by cloning m_objAttr under the grid when there are more
					// skills than icons.
					m_lstSkillObj.Add( NGUITools.AddChild( m_gridSkill.gameObject , m_objAttr ) );
				}

				TableUnitSkill.Data table_data = table_skill.GetData( m_lstSkillIdx[ i ] );

				UIButton btn = JalroRio.UITool.FindComponent<UIButton>( m_lstSkillObj[ i ] );
				
				// EventDelegate binds the handler by method name, so renaming OnClick_Skill breaks
				// the click; parameters 0 and 1 fill its GameObject and int arguments.
				EventDelegate ed = new EventDelegate( this , "OnClick_Skill" );
				ed.parameters[ 0 ] = new EventDelegate.Parameter( m_lstSkillObj[ i ] );
				ed.parameters[ 1 ] = new EventDelegate.Parameter( table_data.idx );
				
				EventDelegate.Set( btn.onClick , ed );

				UISprite icon = JalroRio.UITool.FindComponent< UISprite >( m_lstSkillObj[ i ] );

				// Looks on the object itself first, then at an imgIcon child.
				if( icon == null )
				{
					icon = JalroRio.UITool.FindComponent< UISprite >( m_lstSkillObj[ i ] , "imgIcon" );
				}
				
				icon.spriteName = table_data.sprite_name;

				m_lstSkillObj[ i ].SetActive( true );
			}
			
			m_gridSkill.enabled = true;
			// Re-enabling the grid and calling Reposition lays out the icons just activated.
			m_gridSkill.Reposition();


			// The empty-skill label shows only when neither the attribute icon nor any skill icon
			// is visible.
			if( m_objAttr.activeSelf == false && m_lstSkillIdx.Count == 0 )
			{
				m_lblEmptySkill.enabled = true;
			}
			else
			{
				m_lblEmptySkill.enabled = false;
			}
		}

		protected void SetAttrData( bool set )
		{
			if( set )
			{
				TableUnit.Data unitData = JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnit >().GetData( Data );


				UIButton button = JalroRio.UITool.FindComponent<UIButton>( m_objAttr );
				
				// Bound by method name, as in UpdateUIFinish.
				EventDelegate ed = new EventDelegate( this , "OnClick_Attribute" );
				
				EventDelegate.Set( button.onClick , ed );

				UISprite icon = JalroRio.UITool.FindComponent< UISprite >( m_objAttr );

				if( icon == null )
				{
					icon = JalroRio.UITool.FindComponent< UISprite >( m_objAttr , "imgIcon" );
				}

				icon.atlas		= JalroRio.SingletonBase< AtlasManager >.Instance.GetAtlas( unitData.attr_atlas );
				icon.spriteName	= unitData.attr_sprite_name;
				
				m_objAttr.SetActive( true );
			}
			else
			{
				m_objAttr.SetActive( false );
			}
		}

		protected void AddSkillIdx( int skill_idx )
		{
			m_lstSkillIdx.Add( skill_idx );
		}


		void SetViewType()
		{
			EViewType viewType = EViewType.None;

			// viewType stays None when there is no controller, which hides all four objects.
			IUIArmyList		armyList	= (IUIArmyList)m_controller;
			
			if( armyList != null )
			{
				viewType = armyList.GetViewType( Data );
			}
			
			if( m_objUse != null ) m_objUse.SetActive( viewType == EViewType.Use );
			if( m_objSelect != null ) m_objSelect.SetActive( viewType == EViewType.Select );
			if( m_objBuy != null ) m_objBuy.SetActive( viewType == EViewType.Buy  );
			if( m_objLock != null ) m_objLock.SetActive( viewType == EViewType.Lock  );
		}
		

		public void AvatarHPRecovery( JsonData jData , int errorCode )
		{
			if( onAvatarHPRecovery != null )
			{
				onAvatarHPRecovery();
			}
		}


		protected override void OnClickSlot()
		{
			// A tap on the already selected slot asks the list to use that avatar; otherwise the
			// base selection handling runs.
			if( IsSelect )
			{
				IUIArmyList		armyList	= (IUIArmyList)m_controller;

				if( armyList != null )
				{
					armyList.OnClick_AvatarUse( Data );
				}
			}
			else
			{
				base.OnClickSlot();
			}
		}

		void OnClick_Attribute()
		{
			GlobalFunction.ShowToolTip_Attribute( UIWidget.Pivot.Bottom , m_objAttr , kToolTipAddPos , Data );
		}

		void OnClick_Skill( GameObject obj , int skill_idx )
		{
			GlobalFunction.ShowToolTip_Skill( UIWidget.Pivot.Bottom , obj , kToolTipAddPos , skill_idx );
		}

		void OnClick_Use()
		{
			// Ignored when the tutorial manager refuses the button click.
			if( !UITutorialManager.ClickUIButton() ) return;

			IUIArmyList		armyList	= (IUIArmyList)m_controller;
			
			if( armyList != null )
			{
				armyList.OnClick_Use( Data );
			}
		}
		void OnClick_Select()
		{
			IUIArmyList		armyList	= (IUIArmyList)m_controller;
			
			if( armyList != null )
			{
				armyList.OnClick_Select( Data );
			}
		}
		void OnClick_Buy()
		{
			IUIArmyList		armyList	= (IUIArmyList)m_controller;
			
			if( armyList != null )
			{
				armyList.OnClick_Buy( Data );
			}
		}
		void OnClick_Lock()
		{
			IUIArmyList		armyList	= (IUIArmyList)m_controller;
			
			if( armyList != null )
			{
				armyList.OnClick_Lock( Data );
			}
		}
	}
}
