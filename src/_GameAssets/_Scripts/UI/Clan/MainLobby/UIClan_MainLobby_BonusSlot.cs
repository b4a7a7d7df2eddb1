/*
 * Lobby slot for one clan research bonus, showing its icon, level and either a reward amount or a
 * cooldown. GOLD_BONUS and LIME_BONUS also show a lock until the matching bless runs. SetData
 * stores the research type and calls UpdateUI, which draws the fixed parts and then calls
 * SetRemainTime. FixedUpdate keeps calling SetRemainTime while a bless runs or a cooldown is
 * active. The Lock, Common and bless time children may be absent, so each is null-checked before
 * use.
 */
using System;
using UnityEngine;
using JalroRio;
using LitJson;

namespace UIClan.MainLobby
{
	public class UIClan_MainLobby_BonusSlot : MonoBehaviour
	{
		UISprite				m_imgIcon			= null;

		UILabel					m_lblLevel			= null;
		UILabel					m_lblReward			= null;

		UILabel					m_lblGetRemainTime	= null;
		UILabel					m_lblBlessRemainTime= null;

		GameObject				m_objGetCoolTime	= null;
		UISprite				m_imgRewardCool		= null;

		GameObject				m_objCommon			= null;
		GameObject				m_objLock			= null;

		/// <summary>
		/// Own init flag, because this is a plain MonoBehaviour that does its child lookups on the
		/// first UpdateUI.
		/// </summary>
		bool					m_isInit			= false;
		bool					m_isUsing			= false;

		bool					m_isGet				= false;
		Clan.EResearch_Type		m_research_type;

		private void Init()
		{
			if (m_isInit.Equals(false))
			{
				m_isInit		= true;

				Transform tfRoot				= transform;

				m_imgIcon						= UITool.FindComponent<UISprite>(tfRoot.FindChild("imgIcon"));

				m_lblLevel						= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblLevel"));
				m_lblReward						= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblReward"));
				m_lblBlessRemainTime			= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblRemainTime"));

				
				m_objGetCoolTime				= UITool.FindGameObject(tfRoot, "GetCoolTime");
				m_imgRewardCool					= UITool.FindComponent<UISprite>(m_objGetCoolTime, "imgRewardCool");
				m_lblGetRemainTime				= UITool.FindComponent<UILabel>(m_objGetCoolTime, "lblRemainTime");


                
				// 로비에서 2개 쓰임
				m_objLock						= UITool.FindGameObject(tfRoot.FindChild("Lock"));
				m_objCommon						= UITool.FindGameObject(tfRoot.FindChild("Common"));

				if (m_objCommon != null)
				{
					// When Common exists, its reward label replaces the root one found above.
					m_lblReward					= UITool.FindComponent<UILabel>(m_objCommon, "lblReward");
				}

			}
		}

		public void SetData(Clan.EResearch_Type research_type)
		{
			m_research_type				= research_type;

			UpdateUI();
		}

		public void UpdateUI()
		{
			Init();



			//------------------------------------------------------------------
			// 여러유니티파일에서 찾는다
			string atlasName		= string.Empty;
			string spriteName		= Clan.ClanFunction.GetResearch_SpriteName(m_research_type, ref atlasName);

			m_imgIcon.atlas			= SingletonBase<AtlasManager>.Instance.GetAtlas(atlasName);
			m_imgIcon.spriteName	= spriteName;
			//------------------------------------------------------------------

			m_lblLevel.text			= UITool.GetLevelString(Clan.ClanFunction.GetResearch_Level(m_research_type));
			// Reset before SetRemainTime; a locked slot with no cooldown keeps showing 0.
			m_lblReward.text		= "0";

			SetRemainTime();
		}

		
		private void FixedUpdate()
		{
			// The refresh stops once neither flag is set; a later SetData or UpdateUI call reruns
			// SetRemainTime and can start it again.
			if(m_isUsing ||
				m_isGet)
			{
				SetRemainTime();
			}
		}

		private void SetRemainTime()
		{
			// 잠겼는지 풀렸는지 보기(연구로 알아본다.)
			bool isLock = true;
			switch (m_research_type)
			{
				case Clan.EResearch_Type.GOLD_BONUS:
				case Clan.EResearch_Type.LIME_BONUS:
					// ConvertType maps the research type to its bless type; these bonuses are
					// unlocked only while that bless is running.
					m_isUsing				= Clan.ClanFunction.GetBless_IsUsing(Clan.ClanFunction.ConvertType(m_research_type));
					isLock				= (!m_isUsing);
					break;
				default:
					// Other research types are never locked and never show a bless countdown.
					m_isUsing				= false;
					isLock				= false;
					break;
			}

			if (m_lblBlessRemainTime != null)
			{
				m_lblBlessRemainTime.text = (!m_isUsing) ? string.Empty : 
					UITool.ConvertTimeText((int)(Clan.ClanFunction.GetBless_GoalTime(Clan.ClanFunction.ConvertType(m_research_type)) - GlobalBase<TimeManager>.Instance.ServerTime), false);
			}

			if(m_objLock != null)
				m_objLock.SetActive(isLock);


			// 지금 얻을 수 있는지 확인(지금 얻을수 있다라는건 버튼이 켜질때만 얻을 수 있다.)
			float cool				= Clan.ClanFunction.GetResearch_CoolAmount(m_research_type);
			// A positive cool amount puts the slot in its cooldown face, and the same value sets
			// the fill of the cooldown sprite.
			m_isGet					= cool > 0f;

			if(m_objCommon != null)
				m_objCommon.SetActive(!m_isGet);

			// 현재 리워드를 받았으면 남은시간을 보여주고 그게 아니면 리워드를 보여준다.
			if (m_isGet)
			{
				m_objGetCoolTime.SetActive(m_isGet);

				UITool.SetValue(m_imgRewardCool, cool);


				if (m_lblGetRemainTime != null)
				{
					m_lblGetRemainTime.text = UITool.ConvertTimeText(
						(int)Clan.ClanFunction.GetResearch_MyRemainTime(m_research_type),
						false);
				}
			}
			else
			{
				// With no cooldown, the cooldown object is reused as a lock cover with an empty
				// fill.
				m_objGetCoolTime.SetActive(isLock);


				UITool.SetValue(m_imgRewardCool, 0f);

				if (isLock == false)
				{
					int reward = Clan.ClanFunction.GetResearch_Reward(m_research_type);

					// Amounts above 10000 are shown in floored thousands: 25400 becomes 25.4, then
					// 25, shown as 25K, while exactly 10000 stays 10,000 with a group separator.
					if (reward > 10000)
					{
						reward = (int)Math.Floor(reward / 1000f);
						m_lblReward.text = string.Format("{0}K", reward.ToString("#,0"));
					}
					else
					{
						m_lblReward.text = string.Format("{0}", reward.ToString("#,0"));
					}
				}
			}
		}
	}
}
