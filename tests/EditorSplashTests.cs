using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 31 and 32 of JOBS.md: the map and defence-battle editors (dev scenes) and the splash scenes.
// Each test makes the objects its scene holds, as Unity would load them, and drives them.
public class EditorSplashTests : GameTest
{
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void SplashFadesBothLogosThenLoadsTheGameSceneAndItsStrings()
	{
		// The Splash_Other scene: the two logos (fade in 1 s, out 0.5 s), the loading gauge.
		GameObject splash = new GameObject("Splash_Other");
		splash.SetActive(false);
		NguiAnim[] logos = new NguiAnim[2];
		string[] names = { "Other", "Jalrorio" };
		for (int i = 0; i < 2; i++)
		{
			logos[i] = Child(splash, names[i]).AddComponent<NguiAnim>();
			JsonUtility.FromJsonOverwrite("{\"nGUIFadeIn\":{\"Enable\":true,\"Time\":1,\"Alpha\":1},\"nGUIFadeOut\":{\"Enable\":true,\"Time\":0.5}}", logos[i]);
		}
		GameObject loading = Child(splash, "Loading");
		UILabel progress = Child(Child(loading, "Anchor"), "ProgressLabel").AddComponent<UILabel>();
		splash.AddComponent<Splash_Other>();
		splash.SetActive(true);

		Assert.True(Harness.RunUntil(() => logos[0].isState, 60));
		Assert.False(loading.activeSelf);
		Assert.True(Harness.RunUntil(() => logos[1].isState, 120));
		Assert.False(logos[0].isState);
		Assert.True(Harness.RunUntil(() => SceneManager.GetSceneByName("Game").isLoaded, 120));
		Assert.True(loading.activeSelf);

		// The Game scene is the host's first scene: its objects wake as the scene loads.
		Harness.StartGame();
		Assert.True(Harness.RunUntil(() => progress.text == "100" && TableManager.Instance.IsLoaded<TableDefineStringLocal>(), 60));
		Assert.NotNull(Object.FindObjectOfType<GameMain>());
	}

	[Fact]
	public void LogoSplashHandsOnToTheGameSceneAsItsLoadIsNeverHeld()
	{
		// The logo scene: its controller with the two logo textures. Nothing holds the Game scene's activation,
		// so it replaces the splash as soon as it loads (the logo clip's event that calls RunCI again is not needed).
		GameObject splash = new GameObject("Splash");
		splash.SetActive(false);
		SplashSceneController controller = splash.AddComponent<SplashSceneController>();
		controller.m_ciJalrorio = Child(splash, "Jalrorio").AddComponent<UITexture>();
		controller.m_ciDorviren = Child(splash, "Dorviren").AddComponent<UITexture>();
		splash.SetActive(true);

		Assert.False(controller.m_ciJalrorio.gameObject.activeSelf);
		Assert.True(Harness.RunUntil(() => SceneManager.GetSceneByName("Game").isLoaded, 30));
		Assert.Null(GameObject.Find("Splash"));
	}

	// A dev scene reads its tables from Resources/Table: the game's resources with the shipped tables laid beside them
	// and the test's own (tests/data/editor/tables, encoded as the patch is), decoded with the host's keys as AppInitializer sets them.
	static void DevSceneResources()
	{
		var client = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Harness.Root, "host", "settings.json"))).SelectToken("$..versionDict.list[0].Value");
		string key = (string)client["rKey"], iv = (string)client["rIV"];
		string folder = Path.Combine(Path.GetTempPath(), "devres-" + System.Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(Path.Combine(Harness.Root, "host", "resources"), "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(folder, Path.GetRelativePath(Path.Combine(Harness.Root, "host", "resources"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		foreach (string file in Directory.GetFiles(Path.Combine(Harness.Root, "stubs", "GameServer", "data", "patch", "1.0.0", "table")))
		{
			File.Copy(file, Path.Combine(folder, "Table", Path.GetFileNameWithoutExtension(file) + ".txt"), true);
		}
		foreach (string csv in Directory.GetFiles(Path.Combine(Harness.Root, "tests", "data", "editor", "tables")))
		{
			File.WriteAllText(Path.Combine(folder, "Table", Path.GetFileNameWithoutExtension(csv) + ".txt"), CryptoHandle.Encode(File.ReadAllText(csv), key, iv));
		}
		Resources.Folder = folder;
		TableManager.Instance.EncodeKey = key;
		TableManager.Instance.EncodeIV = iv;
	}

	[Fact]
	public void MapEditorSavesTheEditedGridAndAiZoneAndLoadsItBack()
	{
		DevSceneResources();
		// The editor scene: camera, the editor, its UI with the palette tabs.
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraMove>();
		// The scene's cell manager holds a material per cell type: none, base, two kinds of ground, blocks 1 to 4.
		CellManager.Instance.cellMaterials = new Material[8];
		MapEditorUI ui = ((GameObject)Object.Instantiate(Resources.Load("MapEditorUI"))).AddComponent<MapEditorUI>();
		UIButton tab = Child(new GameObject("TabGrid"), "Building").AddComponent<UIButton>();
		MapEditorMain editor = ((GameObject)Object.Instantiate(Resources.Load("MapEditor"))).AddComponent<MapEditorMain>();
		ui.mapEditorMain = editor;
		Assert.True(Harness.RunUntil(() => !tab.isEnabled, 300));

		// The inspector's grid size and AI zone, its "reset cell"; then the mode button to the AI zones.
		editor.size_x = 10;
		editor.size_z = 8;
		editor.length = 1f;
		editor.entry_zone_depth = 2;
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
		Assert.Equal(4.0, (double)zone["p2"]["x"] - (double)zone["p0"]["x"]);
		Assert.Equal(2.0, (double)zone["p2"]["z"] - (double)zone["p0"]["z"]);

		editor.aiZoneDataList.Clear();
		editor.LoadData(json);
		Assert.Equal(new Vector2(2, 3), editor.aiZoneDataList[0].position);
		Assert.Equal(new Vector2(4, 2), editor.aiZoneDataList[0].size);
	}

	[Fact]
	public void DefenceBattleEditorSetsAnItemNoteOnTheTimeLineAndSelectsIt()
	{
		DevSceneResources();
		// The town map prefab holds the spawn area the editor marks.
		Transform map = ((GameObject)Resources.Load("Map/Map_Town")).transform;
		map.Find("SpawnArea").GetComponent<BoxCollider>();
		map.Find("InvasionPosition");
		map.Find("SpawnAreaEffect");
		DefenceBattleEditor editor = ((GameObject)Object.Instantiate(Resources.Load("DefenceBattleEditor"))).AddComponent<DefenceBattleEditor>();
		// The editor screen's parts, as its scene references them (the stand-in would point Transform fields at the parent).
		DefenceBattleEditor_UI ui = editor.UI;
		ui.trsTutorialBattle = Child(ui.gameObject, "TutorialBattle").transform;
		ui.trsDefenceBattle = Child(ui.gameObject, "DefenceBattle").transform;
		ui.trsNoteList = Child(ui.gameObject, "NoteList").transform;
		ui.itemIcon = Child(ui.gameObject, "ItemIcon").transform;
		Assert.True(Harness.RunUntil(() => ui.defecneFileName.Length > 0, 300));
		Assert.Equal(new[] { "Bomb" }, ui.itemlist);

		// The editor window's steps: defence mode, the time line's scale, an item at 1.5 s.
		editor.editMode = DefenceBattleEditor.EDITMODE.DEFENCE;
		Assert.False(ui.trsTutorialBattle.gameObject.activeSelf);
		editor.Model.EditorCall_ScrollBarSetting();
		editor.Model.EditorCall_AddItem(5001, 1.5f);

		DefenceBattle_Info note = Assert.Single(editor.listDefenceNote);
		Assert.Equal(Global.DEFENCEBATTLE_SUMMONTYPE.ITEM, note.SummonType);
		Assert.Same(ui.trsNoteList, note.Defobject.transform.parent);
		Assert.Equal(0f, note.Defobject.transform.localPosition.x, 3);
		Assert.Equal("icon_bomb", note.Defobject.image.spriteName);
		Assert.Equal("1.5 s", note.Defobject.label.text);

		ui.SpawnTimer = 0f;
		Harness.Click(note.Defobject.image.gameObject);
		Assert.Same(note.Defobject, ui.defObjSelect);
		Assert.Equal(1.5f, ui.SpawnTimer);
	}
}
