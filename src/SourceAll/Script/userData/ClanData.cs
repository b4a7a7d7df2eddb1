/*
 * Holds the client-side copy of clan state parsed from server JSON: the player's membership, clan
 * info, buffs, attendance rewards and clan war data. ClanData.UpdateData is the entry point: it
 * checks which top-level keys are present and hands each sub-object to the matching class's
 * UpdateData, creating holders on first use. Sections guarded by key checks keep their earlier
 * values when the key is absent, while a few lists and maps are rebuilt, reset or dropped. Server
 * times arrive as integers and are stored as doubles. Buff and attendance entries are merged by
 * type rather than replaced as a whole.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;
using LitJson;
using Global;

namespace UsersClanData
{
	/// <summary>
	/// One attendance reward entry: an item type resolved from a string name through the
	/// define-constant table, plus a count.
	/// </summary>
	public class ClanAttendance
	{
		private Global.EDEF_ITEM_TYPE item_type;// 아이템종류
		private int item_cnt;// 개수
		
		/// <summary>
		/// Parses at once, so each instance holds the data of one JSON element.
		/// </summary>
		public ClanAttendance(JsonData jsonData)
		{
			UpdateData(jsonData);
		}

		#region 참조용
		public Global.EDEF_ITEM_TYPE ItemType { get { return item_type; } }
		public int ItemCount { get { return item_cnt; } }
		#endregion

		public void UpdateData(JsonData jsonData)
		{
			string tableName = string.Empty;
			// The JSON holds a name, not a number; TableDefineConst.GetValue turns it into the
			// value that is then cast to EDEF_ITEM_TYPE.
			ConvertJson.ToString(jsonData, "item_type", ref tableName );
			item_type = (EDEF_ITEM_TYPE)TableManager.Instance.Get<TableDefineConst>().GetValue(tableName);

			ConvertJson.ToInt32(jsonData, "item_cnt", ref item_cnt );
		}
	}

	/// <summary>
	/// Buff state used both by the player's clan buff map in ClanData and by the opponent buff map
	/// in ClanWar.
	/// </summary>
	public class ClanBuff
	{
		private int idx;// 인덱스
		private double end_time;// 버프 종료시간
		private string user_name;// 사용中 유저이름
		
		#region 참조용
		public int Idx { get { return idx; } }
		public double EndTime { get { return end_time; } }
		public string UserName { get { return user_name; } }
		#endregion

		public void UpdateData(JsonData jsonClanBuff)
		{
			ConvertJson.ToInt32(jsonClanBuff, "idx", ref idx );

			// end_time is overwritten only when sent, so an update without it keeps the previous
			// end time; the integer server time is widened to double, e.g. 1500 becomes 1500.0.
			if( jsonClanBuff.Keys.Contains("end_time") )
			{
				int serverTime = 0;
				ConvertJson.ToInt32(jsonClanBuff, "end_time", ref serverTime );
				end_time = (double)serverTime;
			}

			ConvertJson.ToString(jsonClanBuff, "user_name", ref user_name );
		}
	}

	/// <summary>
	/// Root clan container; each section stays null until its JSON key first appears, and Release
	/// drops them all.
	/// </summary>
	public class ClanData
	{
		public ClanUsers m_clanUsers;// 클랜 유저 데이터
		public ClanInfo m_clanInfo;// 클랜 정보
		public Dictionary<ECLAN_BUFF_TYPE, ClanBuff> m_clanBuff;// 클랜 버프 정보(크라운,하트 버프 존재)
		public List<ClanAttendance> m_clanAttendance;// 출석 아이템 정보
		private ClanWar m_clanWar; // 클랜 전쟁 정보

		#region 참조용
		/// <summary>
		/// Created on first access, so callers and UpdateData never get null here.
		/// </summary>
		public ClanWar ClanWar
		{
			get
			{
				if( m_clanWar == null )
					m_clanWar = new ClanWar();

				return m_clanWar;
			}
		}
		#endregion

		public void UpdateData(JsonData jsonClan)
		{
			// users and info are updated in place on the existing objects, so their key-guarded
			// fields keep earlier values when not sent.
			if( jsonClan.Keys.Contains("users") )
			{
				if( m_clanUsers == null )
					m_clanUsers = new ClanUsers();

				m_clanUsers.UpdateData(jsonClan["users"]);
			}

			if( jsonClan.Keys.Contains("info") )
			{
				if( m_clanInfo == null )
					m_clanInfo = new ClanInfo();

				m_clanInfo.UpdateData(jsonClan["info"]);
			}

			if( jsonClan.Keys.Contains ("buff") )
			{
				if( m_clanBuff == null )
					m_clanBuff = new Dictionary<ECLAN_BUFF_TYPE, ClanBuff>(2);

				TableConditionList tableConditionList = TableManager.Instance.Get<TableConditionList>();

				for( int i = 0; i < jsonClan["buff"].Count; ++i )
				{
					int idx = 0;
					ConvertJson.ToInt32( jsonClan["buff"][i], "idx", ref idx );
					
					// Each entry's table idx is mapped to a buff type; NONE and any type whose
					// enum value is 4 or more are skipped. Entries are keyed by type, so a later
					// array element of the same type updates the same ClanBuff instead of adding
					// another.
					ECLAN_BUFF_TYPE clanBuffType = Clan.ClanFunction.GetBuff_TypeByTable(idx);

					if( clanBuffType == ECLAN_BUFF_TYPE.NONE || (int)clanBuffType >= 4 )
						continue;

					// Existing ClanBuff objects are reused, and buff types missing from this array
					// stay in the dictionary with their old data.
					if( !m_clanBuff.ContainsKey(clanBuffType) )
						m_clanBuff.Add( clanBuffType, new ClanBuff() );

					m_clanBuff[clanBuffType].UpdateData( jsonClan["buff"][i] );
				}
			}
			

			if( jsonClan.Keys.Contains ("war") )
			{
				// Goes through the ClanWar property so the holder exists before the update.
				ClanWar.UpdateData( jsonClan["war"] );
			}
			
			if( jsonClan.Keys.Contains ("attendance") )
			{
				if( m_clanAttendance == null )
					m_clanAttendance = new List<ClanAttendance>();

				// Merge by item type: each incoming entry replaces every stored entry with the
				// same ItemType, or is appended if none matches. Example: stored [type A x1],
				// incoming [type A x3, type B x2] gives [type A x3, type B x2].
				bool isHasItemType = false;
				for( int i=0; i < jsonClan["attendance"].Count; ++i )
				{
					isHasItemType = false;
					ClanAttendance clanAttendance = new ClanAttendance(jsonClan["attendance"][i]);
					for( int j=0; j<m_clanAttendance.Count; ++j )
					{
						if( m_clanAttendance[j].ItemType == clanAttendance.ItemType )
						{
							m_clanAttendance[j] = clanAttendance;
							isHasItemType = true;
						}
					}
					
					if( isHasItemType.Equals(false) )
						m_clanAttendance.Add(clanAttendance);
				}
			}
		}

		/// <summary>
		/// 클랜 출석보상 확인
		/// </summary>
		public void CheckConfirmAttendance()
		{
			// Empties and drops the attendance list, so the next attendance key starts a new list
			// instead of merging into the old entries.
			if( m_clanAttendance != null )
				m_clanAttendance.Clear();
			m_clanAttendance = null;
		}

		/// <summary>
		/// Drops every section; ClanWar gets its own Release first so its opponent buff map is
		/// cleared. A later read of the ClanWar property creates a fresh empty instance.
		/// </summary>
		public void Release()
		{
			if( m_clanUsers != null )
				m_clanUsers = null;

			if( m_clanInfo != null )
				m_clanInfo = null;
			
			if( m_clanBuff != null )
			{
				m_clanBuff.Clear();
				m_clanBuff = null;
			}

			if( m_clanAttendance != null )
			{
				m_clanAttendance.Clear();
				m_clanAttendance = null;
			}

			if( m_clanWar != null )
			{
				m_clanWar.Release();
				m_clanWar = null;
			}
		}
	}

	/// <summary>
	/// 클랜 독점정보
	/// </summary>
	public class ClanDominate
	{
		private string clan_name;// 클랜 이름
		private double end_time;// 종료 시간
		
		#region 참조용
		public string ClanName { get { return clan_name; } }
		public double EndTime { get { return end_time; } }
		#endregion

		/// <summary>
		/// Both fields are overwritten on every call, with end_time read as an integer server time
		/// and stored as a double. ClanInfoBase creates a new instance for each array element when
		/// it rebuilds its dominate lists.
		/// </summary>
		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.ToString(jsonData, "clan_name", ref clan_name);
			
			int serverTime = 0;
			ConvertJson.ToInt32(jsonData, "end_time", ref serverTime);
			end_time = (double)serverTime;
		}
	}
	
	/// <summary>
	/// Adds the clan's levels, buff end times and counters on top of ClanInfoBase; UpdateData reads
	/// the base fields before these.
	/// </summary>
	public class ClanInfo : ClanInfoBase
	{
		private int cap;// 클랜 활동력
		private string notice;// 클랜 공지
		private int gold_level;// 금 활성 level
		private double gold_time;// 금 종료 시간
		private int lime_level;// 라임 활성 level
		private double lime_time;// 라임 종료 시간
		private int ruby_level;// 루비 활성 level
		private int ruby_cnt;// 루비 수량
		private int member_level;// 클랜 인원 level
		private int shop_level;// 클랜 상점 level
		private int join_request_cnt;// 클랜 가입신청 scroll view 갯수
		private double declare_cooltime;// 클랜 선포 쿨타임
		
		#region 참조용		
		public int ClanActionPoint { get { return cap; } }
		public string Notice { get { return notice; } }
		public int GoldLevel { get { return gold_level; } }
		public double GoldTime { get { return gold_time; } }
		public int LimeLevel { get { return lime_level; } }
		public double LimeTime { get { return lime_time; } }
		public int RubyLevel { get { return ruby_level; } }
		public int RubyCount { get { return ruby_cnt; } }
		public int MemberLevel { get { return member_level; } }
		public int ShopLevel { get { return shop_level; } }
		public double DeclareCooltime { get { return declare_cooltime; } }
		public int JoinRequestCount { get { return join_request_cnt; } }
		#endregion
		
		public override void UpdateData(JsonData jsonClanInfo)
		{
			// Base fields, including both dominate lists, are parsed before the derived ones.
			base.UpdateData(jsonClanInfo);
			
			ConvertJson.To(jsonClanInfo, "cap", ref cap);
			ConvertJson.To(jsonClanInfo, "notice", ref notice);
			ConvertJson.To(jsonClanInfo, "gold_level", ref gold_level);
			
			// One temporary is reused for every time key and reset to 0 before each read; a stored
			// time changes only when its key is present, so a payload without lime_time keeps the
			// previous lime_time.
			int serverTime = 0;
			if( jsonClanInfo.Keys.Contains("gold_time") )
			{
				serverTime = 0;
				ConvertJson.To(jsonClanInfo, "gold_time", ref serverTime);
				gold_time = (double)serverTime;
			}

			ConvertJson.To(jsonClanInfo, "lime_level", ref lime_level);
			if( jsonClanInfo.Keys.Contains("lime_time") )
			{
				serverTime = 0;
				ConvertJson.To(jsonClanInfo, "lime_time", ref serverTime);
				lime_time = (double)serverTime;
			}

			ConvertJson.To(jsonClanInfo, "ruby_level", ref ruby_level);
			ConvertJson.To(jsonClanInfo, "ruby_cnt", ref ruby_cnt);
			ConvertJson.To(jsonClanInfo, "member_level", ref member_level);
			ConvertJson.To(jsonClanInfo, "shop_level", ref shop_level);

			if( jsonClanInfo.Keys.Contains("declare_cooltime") )
			{
				serverTime = 0;
				ConvertJson.To(jsonClanInfo, "declare_cooltime", ref serverTime);
				declare_cooltime = (double)serverTime;
			}

			ConvertJson.To(jsonClanInfo, "join_request_cnt", ref join_request_cnt);
		}

		/// <summary>
		/// Lowers the pending join-request count by one locally and clamps it at zero: 3 becomes 2,
		/// while 0 goes to -1 and is reset to 0. The next UpdateData that carries join_request_cnt
		/// overwrites this value.
		/// </summary>
		public void MemberJoinRequestRemove()
		{
			join_request_cnt--;
			
			if( join_request_cnt < 0 )
				join_request_cnt = 0;
		}
	}
	
	/// <summary>
	/// Common clan fields plus two area-dominance lists; ClanInfo overrides UpdateData and calls
	/// this version first.
	/// </summary>
	public class ClanInfoBase
	{
		private int clan_idx;// 클랜 인덱스
		private int clan_mark;// 클랜 마크
		private string clan_name;// 클랜 이름
		private int clan_level;// 클랜 레벨
		private string master_name;// 클랜 마스터 이름
		private int member_cnt;// 클랜 멤버수
		private int member_cnt_max;// 클랜 맥스 멤버수
		private int condition_idx;// 조건 인덱스
		private bool auto_join_yn;// 클랜 자동 가입 여부
		private string introduce; // 클랜 소개
		private int win; // 승리
		private int lose; // 패배
		private int draw; // 무승부
		private int rank_point; // 랭킹점수
		private List<ClanDominate> dominate; // 클랜독점 정보
		private List<ClanDominate> p_dominate; // 프리미엄 구역 독점
		
		#region 참조용
		public int ClanIdx { get { return clan_idx; } }
		public string ClanName { get { return clan_name; } }
		public string MasterName { get { return master_name; } }
		public int ClanMark { get { return clan_mark; } }
		public int ClanLevel { get { return clan_level; } }
		public int MemberCount { get { return member_cnt; } }
		public int MemberCountMax { get { return member_cnt_max; } }
		public int ConditionIdx { get { return condition_idx; } }
		public bool AutoJoinYN { get { return auto_join_yn; } }
		public string Introduce { get { return introduce; } }
		public int Win { get { return win; } }
		public int Lose { get { return lose; } }
		public int Draw { get { return draw; } }
		public int RankPoint { get { return rank_point; } }
		// 일반 구역 독점 클랜 정보
		public List<ClanDominate> Dominate
		{
			// Created on first read, so callers get an empty list rather than null before any
			// dominate data arrives.
			get
			{
				if( dominate == null )
					dominate = new List<ClanDominate>();

				return dominate;
			}

		}
		// 프리미엄 구역 독점 클랜 정보
		public List<ClanDominate> P_Dominate
		{
			get
			{
				if( p_dominate == null )
					p_dominate = new List<ClanDominate>();
				
				return p_dominate;
			}
		}
		#endregion

		public virtual void UpdateData(JsonData jsonClanInfo)
		{
			ConvertJson.ToInt32(jsonClanInfo, "clan_idx", ref clan_idx);
			ConvertJson.ToString(jsonClanInfo, "clan_name", ref clan_name);

			// clan_mark takes priority over mark; if neither key is sent, the previous mark is
			// kept.
			if( jsonClanInfo.Keys.Contains("clan_mark") )
			{
				ConvertJson.ToInt32(jsonClanInfo, "clan_mark", ref clan_mark);
			}
			else if( jsonClanInfo.Keys.Contains("mark") )
			{
				ConvertJson.ToInt32(jsonClanInfo, "mark", ref clan_mark);
			}

			ConvertJson.ToString(jsonClanInfo, "master_name", ref master_name);
			ConvertJson.ToInt32(jsonClanInfo, "clan_level", ref clan_level);
			ConvertJson.ToInt32(jsonClanInfo, "member_cnt", ref member_cnt);
			ConvertJson.ToInt32(jsonClanInfo, "member_cnt_max", ref member_cnt_max);
			ConvertJson.ToInt32(jsonClanInfo, "condition_idx", ref condition_idx);

			// auto_join_yn arrives as a string: "Y" gives true, any other non-empty value such as
			// "N" gives false, and an empty or null result leaves the flag unchanged.
			string autoResult = string.Empty;

			ConvertJson.ToString(jsonClanInfo, "auto_join_yn", ref autoResult);
			
			if( !string.IsNullOrEmpty(autoResult) )
				auto_join_yn = autoResult == "Y";
			
			ConvertJson.ToString(jsonClanInfo, "introduce", ref introduce);
			ConvertJson.ToInt32(jsonClanInfo, "win", ref win);
			ConvertJson.ToInt32(jsonClanInfo, "lose", ref lose);
			ConvertJson.ToInt32(jsonClanInfo, "draw", ref draw);
			ConvertJson.ToInt32(jsonClanInfo, "rank_point", ref rank_point);

			// 일반 구역 독점 클랜 정보
			if( jsonClanInfo.Keys.Contains("dominate") )
			{
				// When dominate is sent, the list is cleared and rebuilt in array order, so list
				// index i matches JSON element i; when the key is absent, the old list stays.
				if( dominate == null )
					dominate = new List<ClanDominate>();

				dominate.Clear();

				for( int i = 0; i < jsonClanInfo["dominate"].Count; ++i )
				{
					dominate.Add( new ClanDominate() );
					dominate[i].UpdateData( jsonClanInfo["dominate"][i] );
				}
			}

			// 프리미엄 구역 독점 클랜 정보
			if(jsonClanInfo.Keys.Contains("p_dominate") )
			{
				// Same rebuild for the premium-area list, independent of whether dominate was
				// sent.
				if( p_dominate == null )
					p_dominate = new List<ClanDominate>();
				
				p_dominate.Clear();
				
				for( int i = 0; i < jsonClanInfo["p_dominate"].Count; ++i )
				{
					p_dominate.Add( new ClanDominate() );
					p_dominate[i].UpdateData( jsonClanInfo["p_dominate"][i] );
				}
			}
		}
	}
	
	/// <summary>
	/// One clan join application, with its end time and acceptance status.
	/// </summary>
	public class ClanJoin
	{
		private int clan_idx;// 클랜 idx
		private int clan_mark;// 클랜 마크
		private string clan_name;// 클랜 이름
		private string introduce;// 클랜 소개
		private double end_time ;// 가입 신청 종료시간 (생략 가능)
		private ECLAN_ACCEPT_TYPE status;// 클랜 가입 정보 > ECLAN_ACCEPT_TYPE
		
		#region 참조용
		public int ClanIdx { get { return clan_idx; } }
		public int ClanMark { get { return clan_mark; } }
		public string ClanName { get { return clan_name; } }
		public string Introduce { get { return introduce; } }
		public double EndTime { get { return end_time; } }
		public ECLAN_ACCEPT_TYPE Status { get { return status; } }
		#endregion

		public void UpdateData(JsonData jsonClanJoin)
		{
			ConvertJson.ToInt32(jsonClanJoin, "clan_idx", ref clan_idx);
			ConvertJson.ToInt32(jsonClanJoin, "clan_mark", ref clan_mark);
			ConvertJson.ToString(jsonClanJoin, "clan_name", ref clan_name);
			ConvertJson.ToString(jsonClanJoin, "introduce", ref introduce);
			
			int serverTime = 0;
			ConvertJson.ToInt32(jsonClanJoin, "end_time", ref serverTime);
			end_time = (double)serverTime;

			// The local status shadows the field, hence this.status in the assignment; an integer
			// not defined in ECLAN_ACCEPT_TYPE is stored as is, since C# enum casts do not check
			// range.
			int status = 0;
			ConvertJson.ToInt32(jsonClanJoin, "status", ref status);
			this.status = (ECLAN_ACCEPT_TYPE)status;
		}
	}
	
	/// <summary>
	/// The player's own standing in the clan: grade, contribution points, donations and personal
	/// buff end times.
	/// </summary>
	public class ClanUsers
	{
		private USER_CLAN_GRADE grade = USER_CLAN_GRADE.NONE;// 클랜 유저 등급
		private int ccp;// 클랜 기여할 포인트
		private int donation_cnt;// 기부 횟수
		private double gold_time;// 개인이 사용 중인 금 버프 종료 시간
		private double lime_time;// 개인이 사용 중인 라임 버프 종료 시간
		private double ruby_time;// 개인이 사용 중인 루비 버프 종료 시간
		
		#region 참조용
		public USER_CLAN_GRADE Grade { get { return grade; } }
		public int ClanContributePoint { get { return ccp; } }
		public int DonationCount { get { return donation_cnt; } }
		public double GoldTime { get { return gold_time; } }
		public double LimeTime { get { return lime_time; } }
		public double RubyTime { get { return ruby_time; } }
		#endregion

		public void UpdateData(JsonData jsonClanUsers)
		{
			if( jsonClanUsers.Keys.Contains("grade") )
			{
				// Seeded with the current grade and read only when grade is present, so a payload
				// without it keeps the grade, which starts as NONE.
				int tmpGrade = (int)grade;
				ConvertJson.ToInt32(jsonClanUsers, "grade", ref tmpGrade);
				grade = (USER_CLAN_GRADE)tmpGrade;
			}

			ConvertJson.ToInt32(jsonClanUsers, "ccp", ref ccp);
			ConvertJson.ToInt32(jsonClanUsers, "donation_cnt", ref donation_cnt);

			// Each personal buff time is replaced only when its key is sent; a payload with only
			// ruby_time leaves gold_time and lime_time as they were.
			if( jsonClanUsers.Keys.Contains("gold_time") )
			{
				int serverTime = 0;
				ConvertJson.ToInt32(jsonClanUsers, "gold_time", ref serverTime);
				gold_time = (double)serverTime;
			}

			if( jsonClanUsers.Keys.Contains("lime_time") )
			{
				int serverTime = 0;
				ConvertJson.ToInt32(jsonClanUsers, "lime_time", ref serverTime);
				lime_time = (double)serverTime;
			}

			if( jsonClanUsers.Keys.Contains("ruby_time") )
			{
				int serverTime = 0;
				ConvertJson.ToInt32(jsonClanUsers, "ruby_time", ref serverTime);
				ruby_time = (double)serverTime;
			}
		}
	}

	/// <summary>
	/// Clan war schedule, scores, opponent and opponent buffs; an empty war object resets
	/// everything through Clear.
	/// </summary>
	public class ClanWar
	{
		private bool m_isClanWarSchedule = false;// 클랜 전쟁 스케줄링 여부 true, false
		private double start_time;// 클랜 전쟁 시작일
		private double end_time;// 종료일
		private int total_score;// 클랜 총 점수
		private int target_clan_idx;// 상대 클랜 idx
		private string target_clan_name;// 상대 클랜 이름
		private int target_clan_mark;// 상대 클랜 마크
		private int target_clan_level;// 상대 클랜 레벨
		private int target_total_score;// 상대 클랜 총 점수
		private Dictionary<ECLAN_BUFF_TYPE, ClanBuff> m_clanTargetBuff;// 클랜 전쟁 상대 버프 정보
		private ClanWarUsers m_clanWarUsers;// 클랜 전쟁 유저 정보
		
		#region 참조용
		public bool IsClanWarSchedule { get { return m_isClanWarSchedule; } }
		public double StartTime { get { return start_time; } }
		public double EndTime { get { return end_time; } }
		public int TotalScore { get { return total_score; } }
		public int TargetClanIdx { get { return target_clan_idx; } }
		public string TargetClanName { get { return target_clan_name; } }
		public int TargetClanMark { get { return target_clan_mark; } }
		public int TargetClanLevel { get { return target_clan_level; } }
		public int TargetTotalScore { get { return target_total_score; } }
		public Dictionary<ECLAN_BUFF_TYPE, ClanBuff> TargetClanBuff
		{
			get
			{
				// Opponent buffs are keyed through a FastEnumIntEqualityComparer and are created
				// on first access, including from inside UpdateData.
				if( m_clanTargetBuff == null )
					m_clanTargetBuff = new Dictionary<ECLAN_BUFF_TYPE, ClanBuff>( new FastEnumIntEqualityComparer<ECLAN_BUFF_TYPE>() );
				
				return m_clanTargetBuff;
			}
		}
		public ClanWarUsers ClanWarUsers
		{
			get
			{
				if( m_clanWarUsers == null )
					m_clanWarUsers = new ClanWarUsers();
				
				return m_clanWarUsers;
			}
		}
		#endregion

		/// <summary>
		/// Resets to the no-war state; the opponent buff map and user data are dropped, and their
		/// getters create new empty ones on the next read.
		/// </summary>
		private void Clear()
		{
			m_isClanWarSchedule = false;
			start_time = 0;
			end_time = 0;
			total_score = 0;
			target_clan_idx = 0;
			target_clan_name = string.Empty;
			target_clan_mark = 0;
			target_clan_level = 0;
			target_total_score = 0;

			if( m_clanTargetBuff != null )
			{
				m_clanTargetBuff.Clear();
				m_clanTargetBuff = null;
			}

			m_clanWarUsers = null;
		}
		
		public void UpdateData(JsonData jsonData)
		{
			// An empty war object resets every field instead of updating part of them.
			if( jsonData.Keys.Count <= 0 )
			{
				Clear();
				return;
			}
			
			if( jsonData.Keys.Contains("start_time") )
			{
				// The schedule flag becomes true only when start_time is sent and is not set back
				// to false here; only Clear, reached through an empty payload, resets it.
				m_isClanWarSchedule = jsonData.Keys.Contains("start_time");
				
				int serverTime = 0;
				ConvertJson.To(jsonData, "start_time", ref serverTime );
				start_time = (double)serverTime;
			}
			
			if( jsonData.Keys.Contains("end_time") )
			{
				int serverTime = 0;
				ConvertJson.To(jsonData, "end_time", ref serverTime );
				end_time = (double)serverTime;
			}
			
			ConvertJson.To(jsonData, "total_score", ref total_score );
			ConvertJson.To(jsonData, "target_clan_idx", ref target_clan_idx );
			ConvertJson.To(jsonData, "target_clan_name", ref target_clan_name );
			ConvertJson.To(jsonData, "target_clan_mark", ref target_clan_mark );
			ConvertJson.To(jsonData, "target_clan_level", ref target_clan_level );
			ConvertJson.To(jsonData, "target_total_score", ref target_total_score );
			
			// Opponent buffs are filtered like ClanData's own buffs: NONE and enum values of 4 or
			// more are skipped, and entries are keyed by type.
			if( jsonData.Keys.Contains("target_buff") )
			{
				TableConditionList tableConditionList = TableManager.Instance.Get<TableConditionList>();

				for( int i = 0; i < jsonData["target_buff"].Count; ++i )
				{
					int idx = 0;
					ConvertJson.To(jsonData["target_buff"][i], "idx", ref idx );

					ECLAN_BUFF_TYPE clanBuffType = Clan.ClanFunction.GetBuff_TypeByTable(idx);

					if( clanBuffType == ECLAN_BUFF_TYPE.NONE || (int)clanBuffType >= 4 )
						continue;
					
					if( !TargetClanBuff.ContainsKey(clanBuffType) )
						TargetClanBuff.Add( clanBuffType, new ClanBuff() );
					
					TargetClanBuff[clanBuffType].UpdateData( jsonData["target_buff"][i] );
				}
			}
			else
				m_clanTargetBuff = null;
			
			// A missing users key likewise discards the war user data; the property creates an
			// empty ClanWarUsers on the next read.
			if( jsonData.Keys.Contains("users") )
				ClanWarUsers.UpdateData( jsonData["users"] );
			else
				m_clanWarUsers = null;
		}

		/// <summary>
		/// Clears and drops only the opponent buff map; the scalar war fields and the user data are
		/// left as they are.
		/// </summary>
		public void Release()
		{
			if( m_clanTargetBuff != null )
			{
				m_clanTargetBuff.Clear();
				m_clanTargetBuff = null;
			}
		}
	}
	
	/// <summary>
	/// Reward of a finished clan war, read from clan.war_reward inside a larger response rather
	/// than from the war object itself.
	/// </summary>
	public class ClanWarReward
	{
		#region 참조용
		public int reward_ruby;// 지급 루비
		public int reward_ccp;// 지급 받을 클랜 기여할 포인트
		public string target_clan_name;// 상대 클랜 이름
		public int target_clan_level;// 상대 클랜 레벨
		public UIClan.CLAN_WAR_STATUS status;// 클랜 전쟁 상태
		#endregion

		public void Reset()
		{
			reward_ruby = 0;
			reward_ccp = 0;
			target_clan_name = string.Empty;
			target_clan_level = 0;
			status = UIClan.CLAN_WAR_STATUS.NONE;
		}

		public void UpdateData(JsonData jsonData)
		{
			// If either clan or war_reward is missing, the reward is reset to zeros, an empty name
			// and status NONE, so no earlier reward values remain.
			if( !jsonData.Keys.Contains("clan") || !jsonData["clan"].Keys.Contains("war_reward") )
			{
				Reset();
				return;
			}

			JsonData jsonWarReward = jsonData["clan"]["war_reward"];
			ConvertJson.ToInt32(jsonWarReward, "reward_ruby", ref reward_ruby );
			ConvertJson.ToInt32(jsonWarReward, "reward_ccp", ref reward_ccp );
			ConvertJson.ToString(jsonWarReward, "target_clan_name", ref target_clan_name );
			ConvertJson.ToInt32(jsonWarReward, "target_clan_level", ref target_clan_level );

			// status is cast from the server integer into UIClan.CLAN_WAR_STATUS without a range
			// check.
			int tmpStatus = 0;
			ConvertJson.ToInt32(jsonWarReward, "status", ref tmpStatus );
			status = (UIClan.CLAN_WAR_STATUS)tmpStatus;
		}
	}
	
	/// <summary>
	/// The player's progress in the current clan war.
	/// </summary>
	public class ClanWarUsers
	{
		private int clear_stage;// 나(유저)의 현재 Stage
		private int max_stage;// 나(유저)의 진행된 최대 Stage
		private bool ing_yn = true;// 어택 진행 가능 여부 > 클랜 전쟁 시작시 true, 종료시 false > 보스 스테이지 해당 필드 (스킵 가능)
		
		#region 참조용
		public int ClearStage { get { return clear_stage; } }
		public int MaxStage { get { return max_stage; } }
		public bool IngYN { get { return ing_yn; } }
		#endregion
		
		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.ToInt32(jsonData, "clear_stage", ref clear_stage );
			ConvertJson.ToInt32(jsonData, "max_stage", ref max_stage );
			
			// ing_yn starts true and changes only when sent: "Y" keeps it true, and any other
			// value, including an empty string, makes it false, unlike auto_join_yn in
			// ClanInfoBase, where an empty value is ignored.
			if( jsonData.Keys.Contains("ing_yn") )
			{
				string result = string.Empty;
				ConvertJson.ToString(jsonData, "ing_yn", ref result);

				ing_yn = result == "Y";
			}
		}
	}
}
