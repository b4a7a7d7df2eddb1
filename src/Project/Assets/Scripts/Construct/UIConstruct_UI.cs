/*
 * Drives the build shop screen: it finds its child widgets by path, wires the category tabs and
 * the list view, and turns clicks into events for UIConstruct_Manager. The list view reads its
 * rows and row count from UIConstruct_Model.m_itemList, so the model must fill that list before
 * ResetList or RefreshList. During the tutorial, list scrolling is turned off again after each
 * init, reset and refresh.
 */
using JalroRio;
using UnityEngine;

public class UIConstruct_UI : UIObjectBase
{
	public UILabel buyableCountLabel;
	public UILabel categoryDescLabel;

	public UIToggle[] tabs;
	public GameObject[] objTabsCnt;
	public UILabel[] lblTabsCnt;

	public CUIListView m_ListView;
	public UIBackgroundControl backgroundControl;

	[HideInInspector]
	public UIConstruct_Info info;

	#region Accessor

	public UIConstruct_Model Model
	{
		get { return UIConstruct_Manager.instance.Model; }
	}

	public UIConstruct_Manager Manager
	{
		get { return UIConstruct_Manager.instance; }
	}

	#endregion Accessor

	#region Logic

	/// <summary>
	/// Runs once; list view callbacks are assigned before m_ListView.Init so the list can query
	/// items.
	/// </summary>
	protected override void Init()
	{
		if (IsInit == false)
		{
			base.Init();
			m_ListView.OnUpdateItem = OnUpdateItem;
			m_ListView.OnGetItemCount = OnGetItemCount;
			m_ListView.Init();

			if(GlobalFunction.IsTutorial) {
				m_ListView.ScrollView.enabled = false;
			}

			Transform t = transform;
			backgroundControl = t.FindChild("Background").GetComponent<UIBackgroundControl>();

			buyableCountLabel = t.FindChild("Anim/Content/Desc/BuyableCountLabel").GetComponent<UILabel>();
			categoryDescLabel = t.FindChild("Anim/Content/Desc/CategoryDescLabel").GetComponent<UILabel>();

			Transform tabT = t.FindChild("Anim/Content/Top/Tab");
			tabs = tabT.GetComponentsInChildren<UIToggle>();
			objTabsCnt = new GameObject[tabs.Length];
			lblTabsCnt = new UILabel[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				// Each tab sends its own toggle and the event Tab_0 + i, so the child order of the
				// tabs must match the order of the tab events.
				EventDelegate myDelegate = new EventDelegate(this, "OnClickTab");
				myDelegate.parameters[0] = new EventDelegate.Parameter(tabs[i]);
				myDelegate.parameters[1] = new EventDelegate.Parameter((UIConstruct_Manager.EVENT_TYPE)((int)UIConstruct_Manager.EVENT_TYPE.Tab_0 + i));
				tabs[i].onChange.Add(myDelegate);
				objTabsCnt[i] = tabs[i].transform.FindChild("Count").gameObject;
				lblTabsCnt[i] = tabs[i].transform.FindChild("Count/lblCnt").GetComponent<UILabel>();
			}

			info = t.FindChild("Info").GetComponent<UIConstruct_Info>();
			// The info panel starts closed; OnClickBack uses its active state.
			info.Close(false);
		}
	}

	public override void Open(bool waitAnim = true)
	{
		base.Open(true);
		backgroundControl.SetBackground(UIBackgroundControl.EBackground_Type.SHOP , false);
		backgroundControl.SetOnClick(OnClickBack);
	}

	/// <summary>
	/// Clears the list and releases the background after the close finishes.
	/// </summary>
	protected override void PostClose()
	{
		base.PostClose();

        ResetList();
		backgroundControl.Release();
	}

	#endregion Logic

	#region UI Methods

	public void SetCategoryDesc(string desc)
	{
		categoryDescLabel.text = desc;
	}

	/// <summary>
	/// Indexes beyond the tab labels are ignored; the count badge shows only for positive values.
	/// </summary>
	public void SetCategoryCount(int idx, int value)
	{
		if (idx >= lblTabsCnt.Length)
		{
			return;
		}
		
		lblTabsCnt[idx].text = value.ToString();
		if (value > 0)
		{
			objTabsCnt[idx].SetActive(true);
		}
		else
		{
			objTabsCnt[idx].SetActive(false);
		}
	}

	public void SetBuyableCount(int nowCnt, int maxCnt)
	{
		buyableCountLabel.text = string.Format(GlobalFunction.GetString(10060024), nowCnt, maxCnt);
	}

	public void ShowInfo(ConstructItemData constructItemData)
	{
		info.SetData(constructItemData);
	}
	#endregion UI Methods

	#region UIListView

	public void ResetList()
	{
		m_ListView.Reset();

		if(GlobalFunction.IsTutorial) {
			m_ListView.ScrollView.enabled = false;
		}
	}

	public void RefreshList()
	{
		m_ListView.Refresh();

		if(GlobalFunction.IsTutorial) {
			m_ListView.ScrollView.enabled = false;
		}
	}

	public void OnUpdateItem(int index, GameObject go)
	{
		UIConstruct_BuildingItem itemComp = go.GetComponent<UIConstruct_BuildingItem>();
		itemComp.gameObject.SetActive(true);

		itemComp.OnUpdate(Model.m_itemList[index], false);
	}
	
	public int OnGetItemCount()
	{
		return Model.m_itemList.Count;
	}
	#endregion UIListView

	#region UI Events

	/// <summary>
	/// Toggle change events fire for both on and off; only the tab being switched on queues an
	/// event.
	/// </summary>
	void OnClickTab(UIToggle obj, UIConstruct_Manager.EVENT_TYPE eventType)
	{
		if (obj.value)
		{
			Manager.AddEvent(new UIConstruct_Manager.EventData(eventType));
		}
	}

	/// <summary>
	/// The back button closes the info panel first if it is open, and closes the shop otherwise.
	/// </summary>
	public override void OnClickBack()
	{
		if(info.gameObject.activeSelf) {
			info.OnClickBack();
		} else {
			Manager.AddEvent(new UIConstruct_Manager.EventData(UIConstruct_Manager.EVENT_TYPE.Close));
		}
	}
	#endregion UI Events
}
