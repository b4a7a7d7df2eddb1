/*
 * Edits the current clan's introduction text, join condition and join type, and sends them to the
 * server. PrevOpen fills the three controls from the clan info cached in UserDataManager.
 * OnClick_Apply checks the length limit and then calls Request_ClanInfoEdit, which filters the
 * text and posts it with both selected values. On success the response updates UserDataManager and
 * calls UpdateUI again, so the controls show what the server stored.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UIClan
{
	public class UIClanMemberManage : UIObjectBase
	{
		#region Members

		UIInput m_clanIntroduce = null;
		UISelectList m_selectJoinCondition = null;
		UISelectList m_selectJoinType = null;

		#endregion

		#region Functions_Init

		/// <summary>
		/// IsInit guards the lookups so that repeated Init calls do not rebuild the select lists.
		/// </summary>
		protected override void Init()
		{
			if (IsInit == false)
			{
				base.Init();

				m_clanIntroduce = UITool.FindComponent<UIInput>( transform.FindChild("ClanIntroduce/Input") );
				// The placeholder text is formatted with the numbers 30 and 60, and the character
				// limit uses the same 60 that OnClick_Apply checks through
				// StringHandle.ByteLength.
				m_clanIntroduce.defaultText = string.Format(GlobalFunction.GetString(10000025), 30, 60);
				m_clanIntroduce.characterLimit = 60;

				Transform joinConditionSelect = transform.FindChild("JoinCondition/SelectList");
				m_selectJoinCondition = new UISelectList();
				m_selectJoinCondition.Init(joinConditionSelect);

				Transform joinTypeSelect = transform.FindChild("JoinType/SelectList");
				m_selectJoinType = new UISelectList();
				m_selectJoinType.Init(joinTypeSelect);
			}
		}

		#endregion

		#region Functions_UI_Object

		protected override void PrevOpen()
		{
			base.PrevOpen();

			UpdateUI();
		}

		void UpdateUI()
		{
			// The three values come from the cached clan info, so the form shows the state from
			// the last server update.
			int condition = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.ConditionIdx;
			bool autoJoinYN = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.AutoJoinYN;
			string introduce = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.Introduce;

			m_selectJoinCondition.SetData( GetSelectString_JoinCondition(), condition );
			// AutoJoinYN is turned into key 1 for true and 0 for false, the two keys that
			// GetSelectString_JoinType defines.
			m_selectJoinType.SetData( GetSelectString_JoinType(), autoJoinYN == true ? 1 : 0 );
			m_clanIntroduce.value = introduce;
		}

		Dictionary<int, string> GetSelectString_JoinCondition()
		{
			Dictionary<int, string> selectDesc = new Dictionary<int, string>();

			List<TableClanJoinCondition.Data> dataList = SingletonBase<TableManager>.Instance.Get<TableClanJoinCondition>().GetDataList();
			for ( int i = 0; i < dataList.Count; ++i )
			{
				// Each table Idx becomes a selectable key; a repeated Idx would make
				// Dictionary.Add throw.
				selectDesc.Add( dataList[i].Idx, dataList[i].Desc );
			}

			return selectDesc;
		}
		
		Dictionary<int, string> GetSelectString_JoinType()
		{
			Dictionary<int, string> selectDesc = new Dictionary<int, string>();
			selectDesc.Add( 1, GlobalFunction.GetString(10050093) );
			selectDesc.Add( 0, GlobalFunction.GetString(10050094) );

			return selectDesc;
		}

		public void OnClick_Apply()
		{ 
			string introduce = StringHandle.Trim( m_clanIntroduce.value );
			
			// A trimmed text over 60 by ByteLength shows a message and stops, so no request is
			// sent.
			if( StringHandle.ByteLength( introduce ) > 60)
			{
				string message = string.Format( GlobalFunction.GetString(10000026), 30, 60, GlobalFunction.GetString(10050024));

				UISystemMessage.ShowText( message );

				return;
			}

			// The trimmed text is written back to the input because Request_ClanInfoEdit reads the
			// value from the input, not from the local variable.
			m_clanIntroduce.value = introduce;

			Request_ClanInfoEdit();
		}

		void OnSubmit_Introduce()
		{	
			// Cuts the text to 60 by StringHandle.CutByte when input is submitted, before Apply
			// runs its own check.
			m_clanIntroduce.value = StringHandle.CutByte( m_clanIntroduce.value, 60, string.Empty );
		}

		#endregion

		void Request_ClanInfoEdit()
		{
			// The filtered text replaces the input value first, so the request sends the filtered
			// text and the user sees it too.
			m_clanIntroduce.value = Filter.StringFilter.Instance.Filter( m_clanIntroduce.value.Trim(), '*', false);
			
			string introduce = m_clanIntroduce.value;
			int condition = m_selectJoinCondition.Value;
			int autoJoinYN = m_selectJoinType.Value;

			Dictionary<string, object> info = GlobalFunction.GetBasePackget();
			info.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
			info.Add( "introduce", m_clanIntroduce.value );
			info.Add( "condition", m_selectJoinCondition.Value );
			// The join type key is sent as "Y" for 1 and "N" for 0.
			info.Add( "auto_join_yn", m_selectJoinType.Value == 1 ? "Y" : "N" );

			SingletonBase<RequestHandler>.Instance.Request("/clan/join/edit", info, OnResponse_ClanInfoEdit, true);
		}

		void OnResponse_ClanInfoEdit(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
			{
				// UpdateData runs before UpdateUI so that the controls refill from the data the
				// server returned.
				GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

				UpdateUI();

				UISystemMessage.ShowText(GlobalFunction.GetString(10050062));
			}
		}
	}
}
