/*
 * Hosts an in-game web page for payment. Load instantiates the WebView prefab under the UI root
 * and sets its bottom margin. LoadURL and LoadURLPayletter switch auto-logout to the payment
 * state, store the close callback and open the page. OnClick restores the normal state and either
 * hands this view to the callback or closes it.
 */
using System;
using UnityEngine;
using Jing.ULiteWebView;
using JalroRio;

public class WebView : MonoBehaviour
{
	private Action<WebView> callback;
    private Action<WebView, int, string> onError;

	public static WebView Load()
	{
		GameObject gobj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "WebView");
		gobj.transform.parent = UIManager.Instance.transform;
		gobj.transform.localPosition = Vector3.zero;
		gobj.transform.localScale = Vector3.one;

		WebView wv = gobj.GetComponent<WebView>();

		// Scales the 60-pixel bottom margin by screen height over 720, so a 1080-pixel screen
		// gives a rate of 1.5 and a margin of 90.
		float rate = Screen.height / 720f;
		
		ULiteWebView lite = gobj.GetComponent<ULiteWebView>();
		lite.Init();

		lite.bottom = (int)(60f * rate);

		return wv;
	}

	public void LoadURL(string url, Action<WebView> _callback)
	{
        AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.PAYMENT);

		this.callback = _callback;
		
		ULiteWebView lite = gameObject.GetComponent<ULiteWebView>();

		lite.Show();
		lite.LoadUrl(url);
	}

	public void LoadURLPayletter(string url, Action<WebView> _callback)
	{
        AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.PAYMENT);
		
		this.callback = _callback;

		ULiteWebView lite = gameObject.GetComponent<ULiteWebView>();

		string _url = string.Format("{0}?sitecode=2&gameCode=CNC&gameUserKey={1}", url, UserDataManager.Instance.User_IDX);
		lite.Show();
		lite.LoadUrl(_url);
	}

	public void OnClick()
	{
        AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NORMAL);
		if (this.callback != null)
		{
			this.callback.Invoke(this);
		}
		else
		{
			Close();
		}
	}

	public void Close()
	{
		ULiteWebView lite = gameObject.GetComponent<ULiteWebView>();
		lite.Close();

		Destroy(gameObject);
	}
}
