/*
 * Holds one clan war participant's name, highest stage, retry count and wing usage. UpdateData
 * reads each field from the JSON key of the same name.
 */
namespace UIClan
{
	using JalroRio;
	using LitJson;
	using UIComponent;
	using UICard;
	using UnityEngine;

	public class ClanWarUsersData
	{
		public string		user_name;

		public int			max_stage;
		public int			retry_cnt;
		public int			use_wing;

		public ClanWarUsersData()
		{
		}

		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.To(jsonData, "user_name", ref this.user_name);
			ConvertJson.To(jsonData, "max_stage", ref this.max_stage);
			ConvertJson.To(jsonData, "retry_cnt", ref this.retry_cnt);
			ConvertJson.To(jsonData, "use_wing", ref this.use_wing);
		}
	}
}
