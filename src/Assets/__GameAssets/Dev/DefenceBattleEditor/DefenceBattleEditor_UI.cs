/*
 * DefObject is the clickable note icon on the time line, and DefenceBattleEditor_UI builds those
 * icons and holds the editor's selection fields. A note is placed at screenEndPos minus
 * secondDistance times its spawn time, so EditorCall_ScrollBarSetting has to set secondDistance
 * first. Clicking a note makes it the only selected one and copies its cell, level, spawn time and
 * list index into the UI fields. Clicking it again clears the selection.
 */
using UnityEngine;
using  JalroRio;
using Vectrosity;
using Newtonsoft.Json;
using System.Text;

public class DefObject : MonoBehaviour
{
	public DefenceBattle_Info info;
	public UISprite image;
	public UILabel label;
		public UIButton button;
		public UILabel lblCount;
		public UISprite rarity;

		/// <summary>
		/// Keeps the entry and fills the icon's sprite, time and count labels. A rarity of 0 to 3
		/// picks a board background, and -1 leaves the background as it is. The click list is
		/// cleared before onClicked is added, so calling Init again on a reused object does not
		/// stack handlers.
		/// </summary>
		public void Init(ref DefenceBattle_Info ninfo, string sprname, string spawntim, int nrarity =-1, int count = 1)
		{
			info = ninfo;
		image = UITool.FindComponent<UISprite> (transform, "image");
			image.spriteName = sprname;
		label = UITool.FindComponent<UILabel> (transform, "lblTime");
			label.text = string.Format (GlobalFunction.GetString (10000088), spawntim);

		lblCount = UITool.FindComponent<UILabel> (transform, "lblCount");
		if (lblCount != null)
			lblCount.text = string.Format (GlobalFunction.GetString (10000089), count.ToString("#,0"));

		if (nrarity > -1) {
			rarity = UITool.FindComponent<UISprite> (image, "back");

			switch (nrarity)
			{
			case 0:
					rarity.spriteName = "Bg_Minian_board01";
				break;
			case 1:
					rarity.spriteName = "Bg_Minian_board02";
					break;
			case 2:
					rarity.spriteName = "Bg_Minian_board03";
					break;
			case 3:
					rarity.spriteName = "Bg_Minian_board04";
				break;
			}
				
		}
		button = image.GetComponent<UIButton> ();
		button.tweenTarget = null;
		button.onClick.Clear ();
		button.onClick.Add (new EventDelegate (onClicked));
	}

		/// <summary>
		/// A second click on the selected note deselects it; otherwise the previous note is
		/// unselected first, so at most one note is red. For units, the cell is recomputed from the
		/// stored spawn x and z. The list index is found by name, so when two entries share a name
		/// the first one is chosen.
		/// </summary>
		public void onClicked()
		{
			if(ReferenceEquals(SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect , this))
			{
				UnSelect ();
				SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect = null;
				return;
			}
			if (SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect != null)
				SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect.UnSelect ();
		image.color = Color.red; 
			SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect = this;
			SingletonBase<DefenceBattleEditor>.Instance.UI.selectType = info.SummonType;
			switch (info.SummonType) {
		case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
		case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
			int[] cb = CellManager.Instance.GetCellPosXZ (VVector3.GetVec3(info.SpawnX,0f,info.SpawnZ));
			Vector2 cellPos = VVector2.GetVec2 (cb [0], cb [1]);
			SingletonBase<DefenceBattleEditor>.Instance.UI.Cell = CellManager.Instance.GetConvertPos ((int)cellPos.x, (int)cellPos.y).ToString ();
				SingletonBase<DefenceBattleEditor>.Instance.UI.Level = info.Value;

				string uname = TableManager.Instance.Get<TableUnit> ().GetData(int.Parse(info.Idx)).name;
				for (int i=0;i<SingletonBase<DefenceBattleEditor>.Instance.UI.unitlist.Length;i++)
				{
					if (uname == SingletonBase<DefenceBattleEditor>.Instance.UI.unitlist [i]) {
						SingletonBase<DefenceBattleEditor>.Instance.UI.unitarrayIndex = i;
						break;
					}
				}
				break;
			case Global.DEFENCEBATTLE_SUMMONTYPE.ITEM:
				string iname = TableManager.Instance.Get<TableItem> ().GetData(int.Parse(info.Idx)).name;
				for (int i=0;i<SingletonBase<DefenceBattleEditor>.Instance.UI.itemlist.Length;i++)
				{
					if (iname == SingletonBase<DefenceBattleEditor>.Instance.UI.itemlist [i]) {
						SingletonBase<DefenceBattleEditor>.Instance.UI.itemarrayIndex = i;
						break;
					}
				}
				break;
			}
		SingletonBase<DefenceBattleEditor>.Instance.UI.SpawnTimer = info.SpawnTime;
		}

		/// <summary>
		/// Restores the white color and clears the shared selection.
		/// </summary>
		public void UnSelect()
		{
			image.color = Color.white;
			SingletonBase<DefenceBattleEditor>.Instance.UI.defObjSelect = null;
		}

}

/// <summary>
/// The defence-battle editor's screen: the lists the editor picks from, the selected cell and note,
/// and the time line where each spawn note stands (same scale as BattleModule_DefenceNote's).
/// </summary>
public class DefenceBattleEditor_UI : MonoBehaviour
{
	public Transform trsTutorialBattle;
	public Transform trsDefenceBattle;
	public Transform trsNoteList;
	public Transform avatarIcon;
	public Transform minionIcon;
	public Transform itemIcon;

	public string[] unitlist;
	public string[] itemlist;
	public string[] defecneFileName;
	public TableItem.Data[] tableitemDataList;

	public int unitarrayIndex = 0;
	public int itemarrayIndex = 0;
	public string Cell = string.Empty;
	public Vector3 CellPosition;
	public string Level = "1";
	public float SpawnTimer = 0f;
	public Global.DEFENCEBATTLE_SUMMONTYPE selectType = Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR;
	public DefObject defObjSelect = null;

	public float PlayTime = 180f;
	public float screenviewSecond = 3.0f;
	public float screenStartPos = -490.0f;
	public float screenEndPos = 490.0f;
	public float startendDistance = 0f;
	public float scrollPercentMovePoint = 0f;
	public float fullDistance = 0f;
	public float secondDistance = 0f;

	/// <summary>
	/// Avatars pass rarity -1 and so get no rarity board; the entry is appended to the note list
	/// only when arrayindex is -1.
	/// </summary>
	public void Add_AvatarObject(ref DefenceBattle_Info info, int unitidx, float spawntime, int arrayindex)
	{
		TableUnit.Data data = TableManager.Instance.Get<TableUnit>().GetData(unitidx);
		SetNote(ref info, avatarIcon, data.sprite_name, spawntime, -1, arrayindex);
		if (arrayindex == -1)
		{
			SingletonBase<DefenceBattleEditor>.Instance.listDefenceNote.Add(info);
		}
	}

	/// <summary>
	/// Minions pass the table's rarity, which chooses the board background.
	/// </summary>
	public void Add_MinionObject(ref DefenceBattle_Info info, int unitidx, float spawntime, int arrayindex)
	{
		TableUnit.Data data = TableManager.Instance.Get<TableUnit>().GetData(unitidx);
		SetNote(ref info, minionIcon, data.sprite_name, spawntime, data.rarity, arrayindex);
		if (arrayindex == -1)
		{
			SingletonBase<DefenceBattleEditor>.Instance.listDefenceNote.Add(info);
		}
	}

	/// <summary>
	/// Unlike the unit versions, this never appends to the list; EditorCall_AddItem does that.
	/// </summary>
	public void Add_ItemObject(ref DefenceBattle_Info info, int itemidx, float spawntime, int arrayindex)
	{
		TableItem.Data data = TableManager.Instance.Get<TableItem>().GetData(itemidx);
		SetNote(ref info, itemIcon, data.sprite_name, spawntime, -1, arrayindex);
	}

	// A new note is a copy of its icon under the time line; a changed one keeps its object.
	void SetNote(ref DefenceBattle_Info info, Transform icon, string sprite, float spawntime, int rarity, int arrayindex)
	{
		// A changed entry whose object is missing also gets a new copy.
		if (arrayindex == -1 || info.Defobject == null)
		{
			GameObject go = Instantiate(icon.gameObject);
			go.transform.parent = trsNoteList;
			go.transform.localScale = Vector3.one;
			go.SetActive(true);
			info.Defobject = go.GetComponent<DefObject>() ?? go.AddComponent<DefObject>();
		}
		// With secondDistance 326.67, a note at 3 s sits at 490 - 980 = -490, the screen's left
		// end; a note at 0 s sits at 490.
		info.Defobject.transform.localPosition = VVector3.GetVec3(screenEndPos - (secondDistance * spawntime), 0f, 0f);
		info.Defobject.Init(ref info, sprite, spawntime.ToString(), rarity, 1);
	}
}
