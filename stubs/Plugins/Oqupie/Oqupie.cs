// Plain stand-in for the Oqupie help desk: it logs, and no help-desk page ever opens.
using UnityEngine;

namespace Oqupie
{
	public class AppInfo
	{
		public string userName;
	}

	public class OqupieManager
	{
		private static readonly OqupieManager s_instance = new OqupieManager();

		public static OqupieManager Instance
		{
			get { return s_instance; }
		}

		public void OpenWebView(string url, AppInfo appInfo, bool showTitle, string title, Color32 titleColor)
		{
			Debug.Log("[Oqupie stand-in] OpenWebView " + url + ": failed, no web view");
		}
	}
}
