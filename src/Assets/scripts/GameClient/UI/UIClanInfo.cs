/*
 * Fills a clan information panel from one clan record. Init looks up each child widget once by
 * path; for several labels it tries a name directly under the root and then a nested path. Widgets
 * that are never found stay null and are skipped from then on. SetData runs Init itself, so it can
 * be called before anything else touches the panel. Passing null blanks every widget. Otherwise
 * each field is written, and the Dominate and P_Dominate lists become newline-joined text: one
 * column of clan names and one column of end dates, in the same order.
 */
using UnityEngine;
using JalroRio;
using UICard;

namespace UIClan.Module {
	public class UIClanInfo : UIObjectBase {
		UIClanMarkSlot				m_clanMark;
		UILabel						m_lblClanName;
		UILabel						m_lblClanLevel;
		UILabel						m_lblMasterName;
		UILabel						m_lblMemberCount;
		UILabel						m_lblJoinCondition;
		UILabel						m_lblJoinAutoYN;
		UILabel						m_lblClanIntroduce;
		UILabel						m_lblClanBattleRecord;
		/// <summary>
		/// This is a UIItemInfo rather than a UILabel: it is cleared with SetDefault and filled
		/// with SetData_Price, never through text.
		/// </summary>
		UIItemInfo					m_lblRankPoint;
		UILabel						m_lblDominate;
		UILabel						m_lblDominateRemainTime;
		UILabel						m_lblP_Dominate;
		UILabel						m_lblP_DominateRemainTime;
		
		protected override void Init() {
			// The lookups sit behind the IsInit guard, so the extra Init call made at the start of
			// every SetData does not search the hierarchy again.
			if(IsInit.Equals(false)) {
				base.Init();
				
				Transform thisTransform = transform;
				
				m_clanMark					= UITool.FindComponent<UIClanMarkSlot>(thisTransform.FindChild("Mark"));
				if(m_clanMark != null) {
					// The mark is reset here so the panel shows the default mark until SetData
					// supplies a real one.
					m_clanMark.SetDefault();
				}
				
				m_lblClanName 				= UITool.FindComponent<UILabel>(thisTransform.FindChild("lblClanName"));
				m_lblClanLevel 				= UITool.FindComponent<UILabel>(thisTransform.FindChild("lblClanLevel"));
				m_lblMasterName 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("lblMasterName"));
				// The nested path is a fallback, so the same component works whether the label
				// sits directly under the root or inside a "Master" group; the member count and
				// record labels follow the same pattern.
				if(m_lblMasterName == null) {
					m_lblMasterName 		= UITool.FindComponent<UILabel>(thisTransform.FindChild("Master/lblMasterName"));
				}
				
				m_lblMemberCount 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("lblMemberCount"));
				if(m_lblMemberCount == null) {
					m_lblMemberCount 		= UITool.FindComponent<UILabel>(thisTransform.FindChild("MemberCount/lblMemberCount"));
				}
				
				m_lblClanBattleRecord 		= UITool.FindComponent<UILabel>(thisTransform.FindChild("lblRecord"));
				if(m_lblClanBattleRecord == null) {
					m_lblClanBattleRecord 	= UITool.FindComponent<UILabel>(thisTransform.FindChild("Record/lblRecord"));
				}
				
				m_lblRankPoint 				= UITool.FindComponent<UIItemInfo>(thisTransform.FindChild("RankPoint"));
				m_lblJoinCondition 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("Join/lblJoinCondition"));
				m_lblJoinAutoYN 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("Join/lblJoinType"));
				m_lblClanIntroduce 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("Introduce/lblIntroduce"));
				m_lblDominate 				= UITool.FindComponent<UILabel>(thisTransform.FindChild("Dominate/lblClanList"));
				m_lblDominateRemainTime 	= UITool.FindComponent<UILabel>(thisTransform.FindChild("Dominate/lblRemainTimeList"));
				m_lblP_Dominate 			= UITool.FindComponent<UILabel>(thisTransform.FindChild("P_Dominate/lblClanList"));
				m_lblP_DominateRemainTime 	= UITool.FindComponent<UILabel>(thisTransform.FindChild("P_Dominate/lblRemainTimeList"));
			}
		}
		
		public void SetData(UsersClanData.ClanInfoBase clanInfo) {
			Init();

			// The null branch clears every widget, so a panel reused for a different clan never
			// keeps the previous clan's values.
			if(clanInfo == null) {
				if(m_clanMark != null) {
					m_clanMark.SetDefault();
				}

				if(m_lblClanName != null) {
					m_lblClanName.text = string.Empty;
				}

				if(m_lblClanLevel != null) {
					m_lblClanLevel.text = string.Empty;
				}
				if(m_lblMasterName != null) {
					m_lblMasterName.text = string.Empty;
				}
				
				if(m_lblMemberCount != null) {
					m_lblMemberCount.text = string.Empty;
				}
				
				if(m_lblClanBattleRecord != null) {
					m_lblClanBattleRecord.text = string.Empty;
				}
				
				if(m_lblRankPoint != null) {
					m_lblRankPoint.SetDefault();
				}
				
				if(m_lblJoinCondition != null) {
					m_lblJoinCondition.text = string.Empty;
				}
				
				if(m_lblJoinAutoYN != null) {
					m_lblJoinAutoYN.text = string.Empty;
				}
				
				if(m_lblClanIntroduce != null) {
					m_lblClanIntroduce.text = string.Empty;
				}
				
				if(m_lblDominate != null) {
					m_lblDominate.text = string.Empty;
				}
				
				if(m_lblDominateRemainTime != null) {
					m_lblDominateRemainTime.text = string.Empty;
				}
				
				if(m_lblP_Dominate != null) {
					m_lblP_Dominate.text = string.Empty;
				}
				
				if(m_lblP_DominateRemainTime != null) {
					m_lblP_DominateRemainTime.text = string.Empty;
				}
			} else {
				if(m_clanMark != null) {
					m_clanMark.SetData(clanInfo.ClanMark);
				}

				if(m_lblClanName != null) {
					m_lblClanName.text = clanInfo.ClanName;
				}
				
				if(m_lblClanLevel != null) {
					m_lblClanLevel.text = UITool.GetLevelString(clanInfo.ClanLevel);
				}
				if(m_lblMasterName != null) {
					m_lblMasterName.text = clanInfo.MasterName;
				}
				
				if(m_lblMemberCount != null) {
					// MemberCount and MemberCountMax go in as format arguments 0 and 1; for
					// example, 12 and 30 are passed in that order.
					m_lblMemberCount.text = string.Format(GlobalFunction.GetString(10040110), clanInfo.MemberCount, clanInfo.MemberCountMax);
				}
				
				if(m_lblClanBattleRecord != null) {
					// The total is computed here and passed as argument 0, followed by Win, Lose
					// and Draw as arguments 1 to 3; for example, 5 wins, 3 losses and 2 draws pass
					// 10, 5, 3, 2.
					m_lblClanBattleRecord.text = string.Format(GlobalFunction.GetString(10080028),
					                                           clanInfo.Win + clanInfo.Lose + clanInfo.Draw, 
					                                             clanInfo.Win, clanInfo.Lose, clanInfo.Draw);
				}
				
				if(m_lblRankPoint != null) {
					m_lblRankPoint.SetData_Price(Global.EDEF_ITEM_TYPE.CLAN_RANK_POINT,
					                             clanInfo.RankPoint	);
				}
				
				if(m_lblJoinCondition != null) {
					// The join condition is looked up in the condition table by ConditionIdx; an
					// index with no row leaves the label empty instead of failing.
					TableClanJoinCondition.Data condition = SingletonBase<TableManager>.Instance.Get<TableClanJoinCondition>().GetData(clanInfo.ConditionIdx);
					
					if(condition != null) {
						m_lblJoinCondition.text = condition.Desc;
					} else {
						m_lblJoinCondition.text = string.Empty;
					}
				}
				
				if(m_lblJoinAutoYN != null) {
					// The label text depends only on AutoJoinYN: false selects one fixed string
					// and true selects another.
					m_lblJoinAutoYN.text = (clanInfo.AutoJoinYN == false) ? GlobalFunction.GetString(10050094) : GlobalFunction.GetString(10050093);
				}
				
				if(m_lblClanIntroduce != null) {
					m_lblClanIntroduce.text = clanInfo.Introduce;
				}
				
				if(m_lblDominate != null) {
					string clanName = string.Empty;
					
					// The first name is assigned directly so the text has no leading newline; for
					// example, ["A", "B"] gives "A\nB", and an empty list leaves the label empty.
					for(int index = 0; index < clanInfo.Dominate.Count; ++index) {
						if(index == 0) {
							clanName = clanInfo.Dominate[index].ClanName;
						} else {
							clanName = string.Format("{0}\n{1}", clanName, clanInfo.Dominate[index].ClanName);
						}
					}
					
					m_lblDominate.text = clanName;
				}
				
				if(m_lblDominateRemainTime != null) {
					string remainTime = string.Empty;
					// The format string is fetched once, before the loop. Each EndTime is turned
					// into a DateTime by TimeManager and formatted with its month and day as
					// arguments 0 and 1. Each line matches the name on the same line of
					// m_lblDominate because both loops walk the same list in the same order.
					string formatString = GlobalFunction.GetString(10050051);
					
					for(int index = 0; index < clanInfo.Dominate.Count; ++index) {
						System.DateTime date = TimeManager.Instance.GetDateTime(clanInfo.Dominate[index].EndTime);
						
						if(index == 0) {
							remainTime = string.Format(formatString, date.Month, date.Day);
						} else {
							remainTime = string.Format("{0}\n{1}", remainTime, string.Format(formatString, date.Month, date.Day));
						}
					}
					
					m_lblDominateRemainTime.text = remainTime;
				}
				
				if(m_lblP_Dominate != null) {
					string clanName = string.Empty;
					
					// This joins names exactly like the Dominate loop, but reads from the
					// P_Dominate list.
					for(int index = 0; index < clanInfo.P_Dominate.Count; ++index) {
						if(index == 0) {
							clanName = clanInfo.P_Dominate[index].ClanName;
						} else {
							clanName = string.Format("{0}\n{1}", clanName, clanInfo.P_Dominate[index].ClanName);
						}
					}
					
					m_lblP_Dominate.text = clanName;
				}
				
				if(m_lblP_DominateRemainTime != null) {
					string remainTime = string.Empty;
					string formatString = GlobalFunction.GetString(10050051);
					
					// This builds the date lines exactly like the Dominate loop, so each line
					// matches the P_Dominate name on the same line.
					for(int index = 0; index < clanInfo.P_Dominate.Count; ++index) {
						System.DateTime date = TimeManager.Instance.GetDateTime(clanInfo.P_Dominate[index].EndTime);
						
						if(index == 0) {
							remainTime = string.Format(formatString, date.Month, date.Day);
						} else {
							remainTime = string.Format("{0}\n{1}", remainTime, string.Format(formatString, date.Month, date.Day));
						}
					}
					
					m_lblP_DominateRemainTime.text = remainTime;
				}
			}
		}
	}
}
