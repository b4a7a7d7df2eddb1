using UnityEngine;
using Xunit;

// The framework rule the jobs rest on: UIManager opening and closing a screen through the UIBase sequence.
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
		// IsInit still holds after the close and reopen, so closing does not undo the screen's
		// initialisation.
		Assert.True(login.IsInit);
	}
}
