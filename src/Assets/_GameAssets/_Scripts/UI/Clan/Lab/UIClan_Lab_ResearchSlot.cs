/*
 * Draws one research slot in the lab list. NONE or out-of-range types get a locked face; others
 * show the research level, name and icon. The slot's UIButton is enabled only for real research
 * types.
 */
using JalroRio;
using LitJson;
using System;
using UnityEngine;

namespace UIClan.Lab
{
	public class UIClan_Lab_ResearchSlot : UIListSlotBase<Clan.EResearch_Type>
	{
		GameObject	m_objLock				= null;
		GameObject	m_objUnLock				= null;

		UILabel		m_lblResearchLevel		= null;
		UILabel		m_lblResearchName		= null;
		UISprite	m_imgResearchIcon		= null;
		/// <summary>
		/// The atlas the icon had when Init ran, kept as a fallback for when AtlasManager finds no
		/// atlas by the looked-up name.
		/// </summary>
		UIAtlas		m_atlas					= null;

		public UIClan_Lab_ResearchSlot()
			: base()
		{ 
		}

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				Transform tfRoot		= transform;

				m_objLock				= tfRoot.FindChild("Lock").gameObject;
				m_objUnLock				= tfRoot.FindChild("UnLock").gameObject;

				tfRoot					= m_objUnLock.transform;
				m_lblResearchLevel		= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblResearchLevel"));
				m_lblResearchName		= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblResearchName"));

				m_imgResearchIcon		= UITool.FindComponent<UISprite>(tfRoot.FindChild("imgIcon"));
				m_atlas					= m_imgResearchIcon.atlas;
			}
		}

		protected override void UpdateUI()
		{
			Init();


			bool isEnable = false;
			if (Data.Equals(Clan.EResearch_Type.NONE) || 
				(int)Data >= (int)Clan.EResearch_Type.NUM)
			{
				m_objLock.SetActive(true);
				m_objUnLock.SetActive(false);
			}
			else
			{
				m_objLock.SetActive(false);
				m_objUnLock.SetActive(true);


				int level				= Clan.ClanFunction.GetResearch_Level(Data);
				m_lblResearchLevel.text	= UITool.GetLevelString(level);
				m_lblResearchName.text	= Clan.ClanFunction.GetResearch_Name(Data);



				//------------------------------------------------------------------
				// 여러유니티파일에서 찾는다
				string atlasName		= string.Empty;
				// GetResearch_SpriteName returns the sprite name and writes the atlas name through
				// the ref argument.
				string spriteName		= Clan.ClanFunction.GetResearch_SpriteName(Data, ref atlasName);

				UIAtlas atlas			= SingletonBase<AtlasManager>.Instance.GetAtlas(atlasName);
				// Without this branch, a failed lookup would assign a null atlas to the icon.
				if (atlas == null)
				{
					m_imgResearchIcon.atlas	= m_atlas;
				}
				else
				{
					m_imgResearchIcon.atlas	= atlas;
				}

				m_imgResearchIcon.spriteName	= spriteName;
				//------------------------------------------------------------------


				isEnable = true;
			}


			UIButton button = GetComponent<UIButton>();
			UITool.SetButtonEnable(button, isEnable);
		}
	}
}
