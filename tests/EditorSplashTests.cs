using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The splash scenes, and the map and defence-battle editors (dev scenes), each started
// from its scene in host/settings.json as the host starts it.
public class EditorSplashTests : GameTest
{
	[Fact]
	public void SplashFadesBothLogosThenLoadsTheGameSceneThatGoesOnToTheLogin()
	{
		// The host's first scene: the two logos (fade in 1 s, out 0.5 s), the loading gauge.
		Harness.StartGame();
		// The splash object exists only once the first frame has loaded the scene, so it is looked
		// up after one frame.
		Harness.RunFrames(1);
		Splash_Other splash = Object.FindObjectOfType<Splash_Other>();
		// The first logo must reach its state within 60 frames, and the loading gauge stays hidden
		// while it shows.
		Assert.True(Harness.RunUntil(() => splash.OTHER_CI.isState, 60));
		Assert.False(splash.loadingImg.activeSelf);
		// The second logo follows within 120 frames, and by then the first has left its state.
		Assert.True(Harness.RunUntil(() => splash.JALRORIO_CI.isState, 120));
		Assert.False(splash.OTHER_CI.isState);

		// The Game scene loads beside it; the game's version check unloads the splash, and the game goes on.
		Assert.True(Harness.RunUntil(() => splash.lblProgress.text == "100" && Object.FindObjectOfType<GameMain>() != null, 120));
		// Confirms the popup that comes before the login scene; without the click the game does
		// not reach the login.
		Harness.Click("btnYes");
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOGIN)));
		Assert.Null(GameObject.Find("Splash_Other"));
	}

	[Fact]
	public void LogoAndCIScenesHandOnToTheGameScene()
	{
		// The logo holds the loaded Game scene back until its clip (the scene's 2 s fade, shown after 0.5 s) has called
		// RunCI again; the CI scene plays its movie (not shown) and loads it after 2.8 s.
		foreach (string scene in new[] { "Logo", "CI" })
		{
			Harness.StartGame(scene: scene);
			Harness.RunFrames(1);
			// Unity's overloaded == makes this reference compare equal to null once the scene
			// object is destroyed, which is what the wait relies on.
			GameObject splash = GameObject.Find(scene);
			float shown = Time.time;
			Assert.True(Harness.RunUntil(() => splash == null && Object.FindObjectOfType<GameMain>() != null, 120));
			// Both hand-offs take at least 2.5 s from the first frame: the logo's 0.5 s delay plus
			// its 2 s fade, and the CI scene's 2.8 s.
			Assert.True(Time.time - shown >= 2.5f);
		}
	}

	// A dev scene reads its tables from Resources/Table: the game's resources with the test's own tables
	// (tests/data/editor/tables) encoded beside them with the game scene's keys, as the patch is.
	static void StartDevScene(string scene)
	{
		Harness.StartGame(scene: scene);
		string resources = Resources.Folder;
		// A fresh temp folder per run, so the game's own resources are never written to and runs
		// never share a folder.
		string folder = Path.Combine(Path.GetTempPath(), "devres-" + System.Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(folder, Path.GetRelativePath(resources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		Newtonsoft.Json.Linq.JToken client = Harness.Client();
		foreach (string csv in Directory.GetFiles(Path.Combine(Harness.Root, "tests", "data", "editor", "tables")))
		{
			// Each CSV becomes Table/<name>.txt, replacing a copied game table of the same name,
			// encoded with the client's rKey and rIV.
			File.WriteAllText(Path.Combine(folder, "Table", Path.GetFileNameWithoutExtension(csv) + ".txt"), CryptoHandle.Encode(File.ReadAllText(csv), (string)client["rKey"], (string)client["rIV"]));
		}
		// Switched before any frame runs, so the scene's first loading reads the test tables.
		Resources.Folder = folder;
		Harness.RunFrames(1);
	}

	[Fact]
	public void MapEditorSavesTheEditedGridAndAiZoneAndLoadsItBack()
	{
		StartDevScene("MapEditor");
		MapEditorMain editor = Object.FindObjectOfType<MapEditorMain>();
		MapEditorUI ui = Object.FindObjectOfType<MapEditorUI>();
		// The disabled Building tab is the sign that the editor has finished loading; up to 300
		// frames.
		Assert.True(Harness.RunUntil(() => !GameObject.Find("TabGrid/Building").GetComponent<UIButton>().isEnabled, 300));

		// The inspector's grid size and AI zone, its "reset cell"; then the mode button to the AI zones.
		editor.size_x = 10;
		editor.size_z = 8;
		editor.length = 1f;
		editor.entry_zone_depth = 2;
		// The cells are rebuilt from the size fields, so those must be set before the reset.
		editor.ResetCell();
		editor.aiZoneDataList = new List<AIZoneData> { new AIZoneData { position = new Vector2(2, 3), size = new Vector2(4, 2) } };
		ui.OnEditModeButton();
		Assert.Equal("AIZoneMode\n(Tab)", ui.EditModeLabel.text);

		string saved = editor.GetJson();
		LitJson.JsonData json = LitJson.JsonMapper.ToObject(saved);
		Assert.Equal(10, (int)json["size_x"]);
		Assert.Equal(2, (int)json["entry_zone_depth"]);
		Assert.Single(json["ai_zone"]);
		LitJson.JsonData zone = json["ai_zone"][0];
		// The zone's p0 and p2 span its size: position (2, 3) and size (4, 2) give an x span of 4
		// and a z span of 2.
		Assert.Equal(4.0, (double)zone["p2"]["x"] - (double)zone["p0"]["x"]);
		Assert.Equal(2.0, (double)zone["p2"]["z"] - (double)zone["p0"]["z"]);

		// Cleared so the assertions below can only pass if LoadData refills the list.
		editor.aiZoneDataList.Clear();
		editor.LoadData(json);
		Assert.Equal(new Vector2(2, 3), editor.aiZoneDataList[0].position);
		Assert.Equal(new Vector2(4, 2), editor.aiZoneDataList[0].size);
	}

	[Fact]
	public void DefenceBattleEditorSetsAnItemNoteOnTheTimeLineAndSelectsIt()
	{
		StartDevScene("DefenceBattleEditor");
		DefenceBattleEditor editor = Object.FindObjectOfType<DefenceBattleEditor>();
		DefenceBattleEditor_UI ui = editor.UI;
		Assert.True(Harness.RunUntil(() => ui.defecneFileName.Length > 0, 300));
		// The item list comes from the test tables, which hold only the bomb.
		Assert.Equal(new[] { "Bomb" }, ui.itemlist);
		// The scene's GameMain is there for what the editor reads of it; it does not start: no request went out.
		Assert.Empty(Harness.Requests());

		// The editor window's steps: defence mode, the time line's scale, an item at 1.5 s.
		editor.editMode = DefenceBattleEditor.EDITMODE.DEFENCE;
		Assert.False(ui.trsTutorialBattle.gameObject.activeSelf);
		// Sets the time line's scale before anything is placed on it.
		editor.Model.EditorCall_ScrollBarSetting();
		editor.Model.EditorCall_AddItem(5001, 1.5f);

		DefenceBattle_Info note = Assert.Single(editor.listDefenceNote);
		Assert.Equal(Global.DEFENCEBATTLE_SUMMONTYPE.ITEM, note.SummonType);
		Assert.Same(ui.trsNoteList, note.Defobject.transform.parent);
		Assert.Equal(0f, note.Defobject.transform.localPosition.x, 3);
		Assert.Equal("icon_bomb", note.Defobject.image.spriteName);
		Assert.Equal("1.5 s", note.Defobject.label.text);

		// Zeroed so that reading 1.5 afterwards proves the click on the note set it.
		ui.SpawnTimer = 0f;
		Harness.Click(note.Defobject.image.gameObject);
		Assert.Same(note.Defobject, ui.defObjSelect);
		Assert.Equal(1.5f, ui.SpawnTimer);
	}
}
