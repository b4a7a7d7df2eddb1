using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Tutorial and guides, the map and defence-battle editors, the splash.
public class TutorialTests : GameTest
{
	// A new guest whose login says tutorial step 1: the player's steps of host/settings.json, ending in the tutorial.
	static void LoginIntoTutorial()
	{
		Harness.ReachLogin("tutorial");
		string[] steps = JObject.Parse(File.ReadAllText(Path.Combine(Harness.Root, "host", "settings.json")))["input"].ToObject<string[]>();
		foreach (string step in steps.Skip(1))
		{
			if (step.StartsWith("type:"))
			{
				// The text after the five-letter prefix "type:" names the input, so "type:Input"
				// fills Input with Tester.
				Harness.Type(step.Substring(5), "Tester");
			}
			else
			{
				Harness.Click(step);
			}
		}
	}

	[Fact]
	public void TutorialStepsAdvanceOnTheirEventsThenTheNextGuideIsChosen()
	{
		LoginIntoTutorial();
		UITutorialManager tutorial = UIManager.Instance.Get<UITutorialManager>();
		UILabel explain = null;
		// The label may not exist yet, and matching its full text also waits until the typing has
		// finished.
		Assert.True(Harness.RunUntil(() => (explain = GameObject.Find("lblExplain")?.GetComponent<UILabel>()) != null && explain.text == "Welcome commander"));
		Assert.True(tutorial.IsActivate);

		// The text has typed out in full: the click ends the explanation and the step.
		Harness.Click("Explain");

		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOBBY)));
		Assert.Equal("2", Harness.Requests("/user/tutorial/update").Single().Params["tutorial_idx"].ToString());
		Assert.Equal(2, UserDataManager.Instance.tutorial_step);
		Assert.False(tutorial.IsActivate);
		// The next guide is kept per user index, here 1001, so a later login resumes at guide 2.
		Assert.Equal(2, PlayerPrefs.GetInt("guide_1001"));
		Assert.Equal("Open the quests", GuideManager.Instance.GetGuideDescript());
	}

	// Once the last guide (its group_next 0) has ended, the 0 it stored means no guide: the lobby opens without one.
	[Fact]
	public void AfterTheLastGuideTheLobbyShowsNoGuide()
	{
		PlayerPrefs.SetInt("guide_1001", 0);
		Harness.LoginAsGuest();
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOBBY)));
		Assert.Equal(string.Empty, GuideManager.Instance.GetGuideDescript());
	}
}
