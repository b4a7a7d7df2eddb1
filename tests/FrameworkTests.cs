using JalroRio;
using UnityEngine;
using Xunit;

// The framework rules the jobs rest on: UIManager opening and closing a screen through the UIBase
// sequence, and UITool's path lookups.
public class FrameworkTests : GameTest
{
	[Fact]
	public void UIManagerClosesAndReopensALoadedScreen()
	{
		Harness.ReachLogin();
		UILogin login = UIManager.Instance.Get<UILogin>();

		UIManager.Instance.Deactivate<UILogin>();
		Assert.False(login.IsActivate);
		Assert.False(login.gameObject.activeSelf);

		UIManager.Instance.Activate<UILogin>();
		Assert.True(login.IsActivate);
		Assert.True(login.gameObject.activeSelf);
		Assert.True(login.IsInit);
	}

	[Fact]
	public void UIToolFindsComponentsByPathAndMakesNothingUp()
	{
		GameObject root = new GameObject("Root");
		GameObject label = new GameObject("Label", typeof(UILabel));
		label.transform.parent = new GameObject("Panel").transform;
		label.transform.parent.parent = root.transform;

		Assert.Same(label.GetComponent<UILabel>(), root.transform.FindComponent<UILabel>("Panel/Label"));
		Assert.Same(label, root.FindGameObject("Panel/Label"));
		Assert.Null(root.transform.FindComponent<UILabel>("Panel/Missing"));
		Assert.Null(root.transform.Find("Panel/Missing"));
	}
}
