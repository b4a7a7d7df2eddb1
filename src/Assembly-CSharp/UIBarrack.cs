/*
 * Popup for choosing which minion a barrack building holds. Activate takes the user building
 * index, reads the building's current minion into the selection, keeps a backup, and opens the
 * minion list. Picking a slot writes the choice into local building data at once. On back, the
 * choice is sent to the server unless nothing changed; a failed reply restores the backup, then
 * the building effect is updated and the popup closes.
 */
using System.Collections.Generic;

using JalroRio;

public class UIBarrack : JalroRio.UIBase
{
	private UIBarrack_ListMinion m_listMinion;  //병영 참여 부대 리스트 

	public int backupUnitIndex;
	public int _selectUnitIndex;
	private List<UserDataManager.Users_Bldg> _userBarracks; 
	
	private int userBldgIndex;

	public int SelectUnitIndex
	{ 
		get { return _selectUnitIndex; }
	}

	/// <summary>
	/// Cached barrack list, cleared on close so the next opening reads fresh data.
	/// </summary>
	private List<UserDataManager.Users_Bldg> userBarracks
	{
		get
		{
			if(_userBarracks == null)
			{
				_userBarracks = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK);
			}
			return _userBarracks;
		}
	}

	protected override void Init()
	{
		if(!IsInit)
		{
			base.Init();
			
			m_listMinion = JalroRio.UITool.FindComponent<UIBarrack_ListMinion>(transform, "Anim/Content/ListMinion");

		}
	}
	
	internal override void Activate(params object [] args)
	{
		base.Activate(args);
		// args[0] must be present, and its string form is parsed as the building index. If that
		// index is not in users_bldgs, the previous selection is kept and becomes the backup.
		userBldgIndex = int.Parse(args[0].ToString());

		if(GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(userBldgIndex))
		{
			_selectUnitIndex = GlobalBase<UserDataManager>.Instance.users_bldgs[userBldgIndex].Save_Data;

		}
		backupUnitIndex = SelectUnitIndex;
		m_listMinion.Open(true);
		PlayAnim(true, true);
	}

	protected override void CloseAction()
	{
		_userBarracks = null;
		base.CloseAction();
	}

	public override void OnClickBack()
	{
		base.OnClickBack();

		Request_BLDGMinionSet();
	}

	//해당 유닛이 다른 병영에 추가되어있는지 체크하여 lock 표시, tweenColorvalue 처리
	public bool CheckOtherBarrackEquip(int unitIndex)
	{
		// Index 0 or below means no minion. Otherwise returns true when a barrack other than the
		// current one holds this minion: with barracks 11 and 12 holding 7 and 9 and the popup
		// open on 11, 9 gives true and 7 gives false.
		if(unitIndex <= 0)
		{
			return false;
		}
		for(int i = 0; i < userBarracks.Count; i++)
		{
			if(userBarracks[i].Users_Bldg_IDX != userBldgIndex && userBarracks[i].Save_Data == unitIndex)
			{
				return true;
			}
		}
		return false;
	}

	public void OnClickSlot(int unitIndex)
	{
		_selectUnitIndex = unitIndex;
		GlobalBase<UserDataManager>.Instance.users_bldgs[userBldgIndex].Save_Data = SelectUnitIndex;

		//UI갱신
		JalroRio.SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().Refresh();
		m_listMinion.Refresh();
	}

	#region API
	private void Request_BLDGMinionSet()
	{
		// No request is sent when no minion is selected or the choice equals the one held on
		// opening; the popup just closes.
		if(SelectUnitIndex == 0 || SelectUnitIndex == backupUnitIndex)
		{
			this.Close<UIBarrack>();
			return;
		}

		Dictionary<string , object> packet = GlobalFunction.GetBasePackget();

		packet.Add("users_bldg_idx", userBldgIndex);
		packet.Add("minion_idx", SelectUnitIndex);
		JalroRio.SingletonBase<RequestHandler>.Instance.Request("/bldg/minion/set", packet, OnResponse_BLDGMinionSet, true);
		
	}
	
	private void OnResponse_BLDGMinionSet(LitJson.JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, JalroRio.RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
		}
		else
		{
			//실패했으면 이전 sava값으로 되돌려놓기
			GlobalBase<UserDataManager>.Instance.users_bldgs[userBldgIndex].Save_Data = backupUnitIndex;
			//UI갱신
			JalroRio.SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().Refresh();
		}
		//[20.10.20] 돼지머리 이펙트를 위해 세이브 데이터가 변경될 경우 오브젝트 컨트롤 
		ObjectBuilding bldg = ObjectManager.Instance.GetObjectBuilding(userBldgIndex);
		if(bldg != null)
		{
			if(GlobalBase<UserDataManager>.Instance.users_bldgs[userBldgIndex].Save_Data > 0)
			{
				bldg.SetCustomEffect(false); //[20.11.05] 기존/변경 이펙트는 위치값차이가 있어오브젝트에서 직접 처리함
			}
			else
			{
				bldg.SetCustomEffect(true);
			}
		}
		this.Close<UIBarrack>();
	}
	#endregion API
}
