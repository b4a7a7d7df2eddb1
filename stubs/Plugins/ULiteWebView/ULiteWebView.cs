// Plain stand-in for Jing's ULiteWebView: it logs, and no page ever loads.
namespace Jing.ULiteWebView
{
	public class ULiteWebView : UnityEngine.MonoBehaviour
	{
		public int bottom;

		public void Init()
		{
		}

		public void Show()
		{
		}

		public void LoadUrl(string url)
		{
			UnityEngine.Debug.Log("[ULiteWebView stand-in] LoadUrl " + url + ": failed, no web view");
		}

		public void Close()
		{
		}
	}
}
