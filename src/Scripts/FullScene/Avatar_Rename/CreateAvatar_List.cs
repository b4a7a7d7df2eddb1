using UnityEngine;

/// <summary>
/// 아바타 생성 화면 오른쪽의 아바타 목록 (CreateAvatar_Slot).
/// 열릴 때 createAvatar 테이블의 아바타를 채우고, 슬롯을 고르면 그 아바타를 보여준다.
/// </summary>
public class CreateAvatar_List : UIListBase<CreateAvatarTable>
{
	CreateAvatar_Manager GetManager { get { return CreateAvatar_Manager.instance; } }

	protected override void PrevOpen()
	{
		base.PrevOpen();

		SetData(GetManager.TableData.Data);
		baseSelectIndex = DataList.IndexOf(GetManager.SelectedAvatarData);
	}

	protected override void SetSelectData(CreateAvatarTable data)
	{
		if (data == null || object.ReferenceEquals(data, GetManager.SelectedAvatarData))
		{
			return;
		}

		GetManager.SelectedAvatarData = data;
		GetManager.Event_Push(CreateAvatar_Manager.EventArg.AvatarClicked);
	}
}
