/*
 * Holds the starting setup for a record: a version string, a token, and an offensive and a
 * defensive UnitBuilding reached through lazily created properties. A UnitBuilding is filled
 * either from a JSON object through UpdateData, where each nested class parses its own sub-object
 * and keeps 0 or null for absent keys, or piece by piece through the Add_ setters. Lookups scan
 * the minion array, and the search-type lookup falls back to the unit and AI tables. OnRelease
 * walks down the tree, releasing nested objects and nulling arrays.
 */
using System;
using System.Collections.Generic;
using Global;
using LitJson;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RecordHeader
{
	public string version;
		
	public int token;
		
	RecordHeader.UnitBuilding offensive;
		
	RecordHeader.UnitBuilding defensive;


	/// <summary>
	/// Assigns through the properties. A null argument is stored as null and replaced by a new
	/// empty UnitBuilding on first read.
	/// </summary>
	public RecordHeader(string version,RecordHeader.UnitBuilding offensive, RecordHeader.UnitBuilding defensive)
	{
		this.version = version;
		Offensive = offensive;
		Defensive = defensive;
	}

	public RecordHeader ()
	{

	}

	/// <summary>
	/// Never returns null. A missing snapshot is created and kept, so reading this after OnRelease
	/// gives a fresh, empty UnitBuilding.
	/// </summary>
	public RecordHeader.UnitBuilding Offensive
	{
		get
		{
			if (offensive == null)
			{
				offensive = new RecordHeader.UnitBuilding();
			}
			return offensive;
		}
		set
		{
			offensive = value;
		}
	}
	

	public RecordHeader.UnitBuilding Defensive
	{
		get
		{
			if (defensive == null)
			{
				defensive = new RecordHeader.UnitBuilding();
			}
			return defensive;
		}
		set
		{
			defensive = value;
		}
	}

	/// <summary>
	/// Releases each snapshot that exists, then nulls both fields. version and token are left
	/// unchanged.
	/// </summary>
	public void OnRelease()
	{
		if(offensive != null)
		{
			offensive.OnRelease();
		}
		if(defensive != null)
		{
			defensive.OnRelease();
		}

		offensive = null;
		defensive = null;
	}

	[System.Serializable]
	public class UnitBuilding
	{
		public string uidx;

		public RecordHeader.UnitBuilding.MinionInfo[] minions;

		public RecordHeader.UnitBuilding.AvatarInfo avatar;

		public RecordHeader.UnitBuilding.BarrackInfo[] barracks;

		/// <summary>
		/// Keyed by unit_idx and filled only by Add_Barrack. It stays null until a barrack with a
		/// non-null attr_1 is added.
		/// </summary>
		public Dictionary<int,int[]> dicbarracksAttr;

		public int summonEnergy;

		public BldgInfo[] Bldgs;

		public int mapLevel;

		public int[] CollectionList;

		/// <summary>
		/// Marked NonSerialized, so it is not part of the serialized form. Only UpdateData builds
		/// it, and only when the JSON has a CollectionList key.
		/// </summary>
		[NonSerialized]
		public Dictionary<COLLECTIONTYPE,int> dicAvatarCollectionData;

		[NonSerialized]
		public Dictionary<COLLECTIONTYPE,int> dicMinionCollectionData;

		public UnitBuilding()
		{

		}



		/// <summary>
		/// Copies only the keys present in json. Absent keys leave the current field values
		/// untouched, so calling this on an already filled snapshot updates it rather than
		/// resetting it. Key checks go through the IDictionary view of JsonData.
		/// </summary>
		public void UpdateData(JsonData json)
		{
			IDictionary dic = json;

			if (dic.Contains("uidx"))
			{
				this.uidx = json["uidx"].ToString();
			}


			if (dic.Contains("minions"))
			{
				JsonData jsonArrayMinion = json["minions"];
				if (jsonArrayMinion != null)
				{
					// Replaces the whole array. Each element is parsed by the MinionInfo JSON
					// constructor.
					int Count = json["minions"].Count;
					this.minions = new RecordHeader.UnitBuilding.MinionInfo[Count];
	                for (int i = 0; i < Count; i++)
	                {
	                    this.minions[i] = new RecordHeader.UnitBuilding.MinionInfo(json["minions"][i]);
	                }

				}
			}


			if (dic.Contains("avatar"))
			{
				if (json["avatar"] != null)
				{
					this.avatar = new RecordHeader.UnitBuilding.AvatarInfo(json["avatar"]);
				}
			}
			

			if(dic.Contains("summonEnergy"))
			{
				// A direct cast from JsonData, unlike mapLevel below, which goes through text.
				this.summonEnergy = (int)json["summonEnergy"];
			}
			

			if (dic.Contains("Bldgs"))
			{
				JsonData jsonArray = json["Bldgs"];
				if (jsonArray != null)
				{
					int Count = json["Bldgs"].Count;
					this.Bldgs = new RecordHeader.UnitBuilding.BldgInfo[Count];
	                for (int i = 0; i < Count; i++)
	                {
	                    this.Bldgs[i] = new RecordHeader.UnitBuilding.BldgInfo(json["Bldgs"][i]);
	                }

				}
			}

			if (dic.Contains("mapLevel"))
			{
				// Parsed from its text form, so both the JSON number 7 and the string "7" give 7.
				this.mapLevel = int.Parse(json["mapLevel"].ToString());
			}


			if (dic.Contains("barracks"))			
			{				
				JsonData jsonArray = json["barracks"];				
				if (jsonArray != null)				
				{					
					int Count = json["barracks"].Count;					
					this.barracks = new RecordHeader.UnitBuilding.BarrackInfo[Count];				
	                for (int i = 0; i < Count; i++)				
	                {					
	                    this.barracks[i] = new RecordHeader.UnitBuilding.BarrackInfo(json["barracks"][i]);					
	                }				
				}			
			}		


			if (dic.Contains("CollectionList"))			
			{				
				JsonData jsonArray = json["CollectionList"];				
				if (jsonArray != null)				
				{					
					int Count = json["CollectionList"].Count;					
					this.CollectionList = new int[Count];				
	                for (int i = 0; i < Count; i++)				
	                {					
	                    this.CollectionList[i] = int.Parse(json["CollectionList"][i].ToString());					
	                }				
				}


				// Both dictionaries are recreated with the same eleven buff keys at 0 before
				// summing, so totals never carry over from an earlier call. Every collection row's
				// buff_type must be one of these keys, or the += below throws
				// KeyNotFoundException.
				this.dicAvatarCollectionData = new Dictionary<COLLECTIONTYPE, int>(new FastEnumIntEqualityComparer<COLLECTIONTYPE>());
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_Atk, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_AtkPct, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_AtkSpd, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_AtkSpdPct, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_HP, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_HPPct, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_Move, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_MovePct, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_AtkRanPct, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_Heal, 0);
				this.dicAvatarCollectionData.Add(COLLECTIONTYPE.UCol_HealPct, 0);

				this.dicMinionCollectionData = new Dictionary<COLLECTIONTYPE, int>(new FastEnumIntEqualityComparer<COLLECTIONTYPE>());
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_Atk, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_AtkPct, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_AtkSpd, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_AtkSpdPct, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_HP, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_HPPct, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_Move, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_MovePct, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_AtkRanPct, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_Heal, 0);
				this.dicMinionCollectionData.Add(COLLECTIONTYPE.UCol_HealPct, 0);

				if(this.CollectionList != null)
				{
					for (int i = 0; i < this.CollectionList.Length; i++)
					{
						TableCollection.Data collectionData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableCollection> ().GetData (CollectionList[i]);
						Dictionary<COLLECTIONTYPE,int> targetDicData;

						
						// A percentage buff is recognised by its enum name containing "Pct" and
						// summed from value_pct; others are summed from value, each truncated to
						// int. Rows aimed at any other target are skipped. Example: two avatar
						// UCol_Atk rows with value 5 and 3 leave dicAvatarCollectionData[UCol_Atk]
						// at 8.
						if(collectionData.buff_type.ToString().Contains("Pct") == true)
						{
							if(collectionData.buff_target == COLLECTIONTARGET.UCOL_BUFF_TARGET_AVATAR)
							{
								targetDicData = this.dicAvatarCollectionData;
								targetDicData [collectionData.buff_type] += (int) collectionData.value_pct;
							}
							else if(collectionData.buff_target == COLLECTIONTARGET.UCOL_BUFF_TARGET_MINION)
							{
								targetDicData = this.dicMinionCollectionData;
								targetDicData [collectionData.buff_type] += (int) collectionData.value_pct;
							}
						}
						else
						{
							if(collectionData.buff_target == COLLECTIONTARGET.UCOL_BUFF_TARGET_AVATAR)
							{
								targetDicData = this.dicAvatarCollectionData;
								targetDicData [collectionData.buff_type] += (int) collectionData.value;
							}
							else if(collectionData.buff_target == COLLECTIONTARGET.UCOL_BUFF_TARGET_MINION)
							{
								targetDicData = this.dicMinionCollectionData;
								targetDicData [collectionData.buff_type] += (int) collectionData.value;
							}
						}
					}
				}		
			}		
		}

		public void Add_MapLevel(int level)
		{			
			this.mapLevel = level;	
		}
	

		public void Add_uIdx(string uidx)
		{
			this.uidx = uidx;
		}

		public void Add_Minions(UnitBuilding.MinionInfo[] minions)
		{
			this.minions = minions;
		}

		public void Add_Avatar(UnitBuilding.AvatarInfo avatar)
		{
			this.avatar = avatar;
		}

		public void Add_Collection(int[] collectionlist)
		{
			this.CollectionList = collectionlist;
		}

		public void Add_Map(BldgInfo[] mapdata)
		{
			this.Bldgs = mapdata;
		}


		/// <summary>
		/// The only setter here that reaches outside this object: it also passes the value to
		/// UnitManager's rMemo through Set_Cost.
		/// </summary>
		public void Add_SummonEnergy(int summonenergy)
		{
		
			this.summonEnergy = summonenergy;
			JalroRio.SingletonBase<UnitManager>.Instance.rMemo.Set_Cost(summonEnergy);
		
		}


		/// <summary>
		/// barracks must be non-null. The first barrack seen for a unit_idx supplies its attr_1,
		/// and later duplicates are ignored. The dictionary is never cleared here, so entries from
		/// earlier calls remain. Example: two barracks for unit 12 with arrays A and then B keep A.
		/// </summary>
		public void Add_Barrack(UnitBuilding.BarrackInfo[] barracks)
		{
			this.barracks = barracks;
		
			for(int i = 0; i < barracks.Length; i++)
			{
				if(barracks[i].attr_1 != null)
				{
					if(this.dicbarracksAttr == null)
					{
						this.dicbarracksAttr = new Dictionary<int,int[]>();
					}
					
					if(!this.dicbarracksAttr.ContainsKey(barracks[i].unit_idx))
					{
						this.dicbarracksAttr.Add(barracks[i].unit_idx,barracks[i].attr_1);
					}
				}
			}
		}			

		/// <summary>
		/// Linear scan that returns the first minion whose idx matches, or null. minions must
		/// already be set.
		/// </summary>
		public UnitBuilding.MinionInfo GetMinion (int unitindex)
		{
		
			for(int i =0; i < this.minions.Length; i++)
			{
				if(minions[i].idx == unitindex)
				{
					return minions[i];
				}
			}
			
			
			return null;
			
		}

		/// <summary>
		/// Same scan as GetMinion, but returns level 1 when no minion matches.
		/// </summary>
		public int GetMinionLv (int unitindex)
		{

			for(int i =0; i < this.minions.Length; i++)
			{
				if(minions[i].idx == unitindex)
				{
					return minions[i].level;
				}
			}
			
			
			return 1;
			
		}

		/// <summary>
		/// The scan does not stop at a match, so if idx values repeat, the last match's searchList
		/// is used. If there is no match or its list is null, the method falls back to the unit
		/// row's ai_idx and that AI row's search_1. It returns null when either row is missing.
		/// </summary>
		public SearchType[] GetMinionSearchType (int unitindex)
		{		
			SearchType[] search = null;
			
			for(int i =0; i < this.minions.Length; i++)
			{
				if(minions[i].idx == unitindex)
				{
					search = minions[i].searchList;
				}
			}
			
			if(search == null)
			{
				TableUnit.Data unit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData (unitindex);
				if(unit != null)
				{
					TableAI.Data ai = JalroRio.SingletonBase<TableManager>.Instance.Get<TableAI>().GetData(unit.ai_idx);
					if(ai != null)
					{
						search = ai.search_1;
					}
				}
			}
			
			return search;
			
		}
		

		
		/// <summary>
		/// Releases minions and barracks element by element and the avatar, then nulls those arrays
		/// and Bldgs. uidx, summonEnergy, mapLevel, CollectionList and all three dictionaries are
		/// left as they are.
		/// </summary>
		public void OnRelease()
		{
			if(this.minions != null)
			{
				for(int i = 0; i < this.minions.Length; i++)
				{
					minions[i].OnRelease();
					minions[i] = null;
				}
			}
			this.minions = null;
			
			if(this.avatar != null)
			{
				this.avatar.OnRelease();
			}

			this.avatar = null;
			
			if(this.barracks != null)
			{
				for(int i = 0; i < this.barracks.Length; i++)
				{
					barracks[i].OnRelease();
					barracks[i] = null;
				}
			}

			this.barracks = null;

	


			this.Bldgs = null;



		}



		[System.Serializable]
	    public class MinionInfo
	    {
	        public int idx;

		    public int level;

	        public int num;

			public List<RecordHeader.UnitBuilding.ExpertData> expertdata;

			public SearchType[] searchList;

			/// <summary>
			/// Leaves expertdata and searchList null.
			/// </summary>
			public MinionInfo(int idx, int level, int num)
			{
				this.idx = idx;
				this.level = level;
				this.num = num;
			}

	       
		    public MinionInfo(JsonData json)
		    {
				// Starts every number at 0, so a missing key reads as 0.
				idx = level = num = 0;

				IDictionary dic = json;

	            if (dic.Contains("idx"))
	            {
	                this.idx = (int)json["idx"];
	            }
	            if (dic.Contains("level"))
	            {
	                this.level = (int)json["level"];
	            }


				if (dic.Contains("num"))
	            {
	                this.num = (int)json["num"];
	            }

				if (dic.Contains("expertdata"))
				{
					if (json["expertdata"] != null)
					{
						// Writes the sub-tree back to JSON text and maps it into a list with
						// JsonMapper. This relies on ExpertData's parameterless constructor and
						// public fields.
						this.expertdata =  JsonMapper.ToObject<List<UnitBuilding.ExpertData>>(json["expertdata"].ToJson());
					}
				}
			if(dic.Contains("s_1"))
			{
				if(json["s_1"] != null)
				{
					int[] value = null;
					// searchList is built only when the helper hands back an array. Each int is
					// cast directly to SearchType.
					ConvertJson.To(json,"s_1",ref value);
					if(value != null)
					{
						this.searchList = new SearchType[value.Length];
						for(int i =0; i < value.Length; i++)
						{
							this.searchList[i] = (SearchType)value[i];
						}
					}
			}
		}
		}



			/// <summary>
			/// Adds an entry only when the list is empty. The first call's values therefore stick,
			/// later calls change nothing, and a list already loaded from JSON is kept as is.
			/// </summary>
			public void Set_ExpertSkill(int idx, int value1, int value2)
			{

				if(this.expertdata == null)
				{
					this.expertdata = new List<UnitBuilding.ExpertData>();
				}
				
				if(this.expertdata.Count == 0)
				{
					this.expertdata.Add (new UnitBuilding.ExpertData(idx, value1, value2));
				}


			}


			/// <summary>
			/// Clears the list and then drops it. idx, level, num and searchList remain.
			/// </summary>
			public void OnRelease()
			{
				if(this.expertdata != null)
				{
					this.expertdata.Clear();
				}

				this.expertdata = null;
			}


	    }
		
		

		[System.Serializable]
	    public class AvatarInfo
	    {
	        public int idx;

		    public int level;

	        public int decreasehp;

			public int[] skill_Idx;

			public int[] skill_Lv;

			public SearchType[] searchList;

			public AvatarInfo (int idx, int level, int decreasehp, int [] skillIdx, int [] skillLv)
			{
				this.idx = idx;
				this.level = level;
				this.decreasehp = decreasehp;
				this.skill_Idx = skillIdx;
				this.skill_Lv = skillLv;
			}




			public AvatarInfo(JsonData json)
		    {

				// If idx is 0, the method returns immediately, so level, decreasehp and both skill
				// arrays stay at 0 or null.
				idx = level = decreasehp = 0;
				skill_Idx = skill_Lv = null;

				IDictionary dic = json;

	            if (dic.Contains("idx"))
	            {
	                this.idx = (int)json["idx"];

					if(this.idx == 0)
					{
						return;
					}
	            }

	            if (dic.Contains("level"))
	            {
	                this.level = (int)json["level"];
	            }


				if (dic.Contains("decreasehp"))
	            {
	                this.decreasehp = (int)json["decreasehp"];
				}


				if (dic.Contains("skill_Idx"))
				{
					// skill_Idx and skill_Lv are each sized from their own JSON array, so their
					// lengths need not match.
					int iCount = json["skill_Idx"].Count;					
					this.skill_Idx = new int[iCount];

					for(int i =0; i < iCount; i++)
					{
						this.skill_Idx[i] = (int)json["skill_Idx"][i];
					}
				}

				if (dic.Contains("skill_Lv"))
				{
					int iCount = json["skill_Lv"].Count;					
					this.skill_Lv = new int[iCount];

					for(int i =0; i < iCount; i++)
					{
						this.skill_Lv[i] = (int)json["skill_Lv"][i];
					}
				}

				if(dic.Contains("s_1"))
				{
					if(json["s_1"] != null)
					{
						int[] value = null;
						ConvertJson.To(json,"s_1",ref value);
						if(value != null)
						{
							this.searchList = new SearchType[value.Length];
							for(int i =0; i < value.Length; i++)
							{
								this.searchList[i] = (SearchType)value[i];
							}
						}
					}
				}


			}




			/// <summary>
			/// Drops only the two skill arrays. The numbers and searchList stay.
			/// </summary>
			public void OnRelease()
			{

				skill_Idx = null;
				skill_Lv = null;
			}
	    }

		[System.Serializable]
		public class BarrackInfo
		{
			public int pos;
			public int unit_idx;
			public int unit_level;
			public int[] attr_1;
			public BarrackInfo (int pos, int unit_idx, int unit_level)
			{
				this.pos = pos;
				this.unit_idx = unit_idx;
				this.unit_level = unit_level;
			}
			/// <summary>
			/// Missing keys leave pos, unit_idx and unit_level at 0 and attr_1 null. attr_1 is the
			/// array Add_Barrack copies into dicbarracksAttr.
			/// </summary>
			public BarrackInfo (JsonData jsonTargetBarrack)
			{
				pos = 0;
				unit_idx = 0;
				unit_level = 0;
				IDictionary dic = jsonTargetBarrack;
				if(dic.Contains("pos"))
				{
					pos = (int)jsonTargetBarrack["pos"];
				}
				if(dic.Contains("unit_idx"))
				{
					unit_idx = (int)jsonTargetBarrack["unit_idx"];
				}
				if(dic.Contains("unit_level"))
				{
					unit_level = (int)jsonTargetBarrack["unit_level"];
				}

				if(dic.Contains("attr_1"))
				{
					if(jsonTargetBarrack["attr_1"] != null)
					{
						ConvertJson.To(jsonTargetBarrack,"attr_1",ref attr_1);
					}
				}

			}
			public void OnRelease()
			{
				if(this.attr_1 != null)
				{					
					this.attr_1 = null;
				}
			}
		}


		
		public class BldgInfo
		{
			public int bldg_idx;
			public int bldg_level;
			public DEF_BLDG_STATUS status;
			public int pos;
			public int scale;
			public int[] bldgBuff;
			public BldgInfo (int bldgIdx, int bldgLevel, DEF_BLDG_STATUS status, int pos)
			{
				this.bldg_idx = bldgIdx;
				this.bldg_level = bldgLevel;
				this.status = status;
				this.pos = pos;
				scale = 1;
			}

			/// <summary>
			/// status defaults to idle. scale is always 1 here and is not read from JSON.
			/// </summary>
			public BldgInfo (JsonData jsonTargetBldg)
			{
				bldg_idx = 0;
				bldg_level = 0;
				status = DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE;
				pos = 0;				
				scale = 1;
				IDictionary dic = jsonTargetBldg;
				if(dic.Contains("bldg_idx"))
				{
					bldg_idx = (int)jsonTargetBldg["bldg_idx"];
				}
				if(dic.Contains("bldg_level"))
				{
					bldg_level = (int)jsonTargetBldg["bldg_level"];
				}
				if(dic.Contains("status"))
				{
					// The value is narrowed to byte before the enum cast, so only its low 8 bits
					// survive: 3 stays 3, and 259 also becomes 3.
					status = (DEF_BLDG_STATUS)(byte)(int)jsonTargetBldg["status"];
				}
				if(dic.Contains("pos"))
				{
					pos = (int)jsonTargetBldg["pos"];
				}
			}			
		}

		[System.Serializable]
		public class ExpertData
		{
			public int idx;

			public int value1;

			public int value2;

			/// <summary>
			/// Used by JsonMapper when MinionInfo maps expertdata.
			/// </summary>
			public ExpertData()
			{
				
			}
			
			public ExpertData(int idx, int value1, int value2)
			{
				this.idx = idx;
				this.value1 = value1;
				this.value2 = value2;
			}

			/// <summary>
			/// Parses each present key from its text form, so numbers and numeric strings both
			/// work. Absent keys stay 0.
			/// </summary>
			public ExpertData(JsonData json)
			{
				IDictionary dic = json;

				if (dic.Contains("idx"))
				{
					this.idx = int.Parse(json["idx"].ToString());
				}
			
				if (dic.Contains("value1"))
				{
					this.value1 = int.Parse(json["value1"].ToString());
				}
			
				if (dic.Contains("value2"))
				{
					this.value2 = int.Parse(json["value2"].ToString());
				}
			}
		}
	}
}
