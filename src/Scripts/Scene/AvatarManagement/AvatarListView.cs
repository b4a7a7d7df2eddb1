// The avatar list of the avatar management screen: one AvatarSlot per entry of AvatarManagement_Manager.AvatarList.
public class AvatarListView : UIListBase<int>
{
}
