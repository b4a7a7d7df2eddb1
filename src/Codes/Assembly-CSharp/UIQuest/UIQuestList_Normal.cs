namespace UIQuest
{
	/// <summary>
	/// This uses the base list behaviour unchanged, with no top goal slot and no countdown.
	/// </summary>
	public class UIQuestList_Normal : UIQuestListBase
	{
	} // class UIQuestList_Normal
} // namespace UIQuest
