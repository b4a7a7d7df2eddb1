/*
 * Generic list controller plus the slot base class for its rows. The list owns a data list and a
 * CUIListView, feeds it item-count and item-update callbacks, and tracks one selected index that
 * the prev/next buttons and slot clicks move. For each row it draws, the list view calls back into
 * OnUpdateItem, which binds the row's UIListSlotBase to this controller, hands it its index and
 * data, and marks it selected or not. A slot click goes back through OnClick_Slot and Select to
 * ChangeSelectIndex, which pushes the new selection to SetSelectData, refreshes the list view and
 * scrolls to the index. Data given to SetData should be in place before the list opens, because
 * PostOpen runs Reset, which wires the callbacks and reads the item count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public abstract class UIListBase<T> : UIObjectBase
{
    [SerializeField]
    public CUIListView m_ListView;

    [SerializeField]
    public int baseSelectIndex = -1;
    protected int m_selectIndex = 0;

    /// <summary>
    /// 리스트의 전체 데이터 리스트
    /// </summary>
    private List<T> m_dataList = new List<T>();

    protected UIButton m_btnPrev;
    protected UIButton m_btnNext;

    protected override void Init()
    {
        if (false == IsInit)
        {
            base.Init();

            // Prev/next buttons are optional children; when they are missing, the null checks here
            // and in SetPrevNextButtonState skip them.
            m_btnPrev = UITool.FindComponent<UIButton>(transform.FindChild("btnPrev"));
            m_btnNext = UITool.FindComponent<UIButton>(transform.FindChild("btnNext"));
            
            if(m_btnPrev != null)
            {
                EventDelegate.Set(m_btnPrev.onClick, new EventDelegate(OnClick_Prev));
            }

            if(m_btnNext != null)
            {
                EventDelegate.Set(m_btnNext.onClick, new EventDelegate(OnClick_Next));
            }
        }
    }

    protected override void PostOpen()
    {
        base.PostOpen();

        Reset();
    }

    public override void Release() 
    {
        base.Release();

        m_ListView.Release();
    }

    /// <summary>
    /// Stores the caller's list by reference, so later changes the caller makes to it show up
    /// without another SetData. Passing null leaves a new empty list, so GetItemCount returns 0
    /// instead of failing, while passing the current list keeps it. The view is not refreshed here.
    /// </summary>
    public void SetData(List<T> data)
    {
        if(false == object.ReferenceEquals(DataList, data))
        {
            m_dataList = new List<T>();
        }
        
        if (null != data)
        {
            m_dataList = data;
        }
    }

    /// <summary>
    /// Inserts without refreshing or shifting m_selectIndex, so an insert at or before the
    /// selection makes the same index point at a different item until the caller adjusts it.
    /// </summary>
    public void InsertData(int idx, T data)
    {
        if (null != DataList)
        {
            DataList.Insert(idx, data);
        }
	}

    /// <summary>
    /// Removal uses T's equality, so only the first matching item goes, and the view is refreshed
    /// only when something was actually removed.
    /// </summary>
    public virtual void RemoveData(T data)
    {
        if(true == DataList.Contains(data))
        {
            DataList.Remove(data);

            Refresh();
        }
    }

    public virtual void Reset()
    {
        m_selectIndex = baseSelectIndex;
        // The callbacks are wired and the list view initialised only while either callback is
        // still unset, which is the first time; later Resets only reset the view.
        if (null == m_ListView.OnUpdateItem || null == m_ListView.OnGetItemCount) 
        {
            m_ListView.OnUpdateItem = OnUpdateItem;
			m_ListView.OnUpdateEmptyItem = OnUpdateEmptyItem;
            m_ListView.OnGetItemCount = GetItemCount;

            m_ListView.Init();
        }

		m_ListView.Reset();

        SetPrevNextButtonState();

        // The selected data is pushed only when the base index falls inside the data; for example,
        // base 0 with an empty list skips it.
        if(0 <= m_selectIndex && m_selectIndex < GetItemCount())
        {
            SetSelectData(GetData(m_selectIndex));
        }

        // During the tutorial, dragging is switched off again after every Reset and Refresh.
        if (GlobalFunction.IsTutorial) 
        {
			m_ListView.ScrollView.enabled = false;	
		}
    }

    public override void Refresh()
    {
        base.Refresh();

        if (gameObject.activeSelf) 
        {
			m_ListView.Refresh();
        }
        
        SetPrevNextButtonState();

		if (GlobalFunction.IsTutorial) 
        {
			m_ListView.ScrollView.enabled = false;	
		}
    }

    protected virtual void OnUpdateItem(int index, GameObject go)
    {
        // Every collider under the row, inactive ones included, gets a UIDragScrollView pointing
        // at this list's scroll view, so a drag that starts on a slot's buttons still scrolls the
        // list.
        Collider[] arrCol = go.GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < arrCol.Length; i++)
        {
            if (arrCol[i].GetComponent<UIDragScrollView>() == null)
            {
                arrCol[i].gameObject.AddComponent<UIDragScrollView>();
            }

            arrCol[i].GetComponent<UIDragScrollView>().scrollView = m_ListView.ScrollView;
        }
        
        var slot = go.GetComponent<UIListSlotBase<T>>();
        if (null != slot)
        {
            slot.SetController(this);
            slot.SetData(index, GetData(index));
            // Selection is by index, so only the row whose index equals m_selectIndex shows its
            // highlight; with -1, none does.
            slot.OnSlotSelect(m_selectIndex == index);
        }
    }

	/// <summary>
	/// Fills a placeholder row with the same drag wiring, then gives the slot index -1 and default
	/// data and never shows it as selected.
	/// </summary>
	protected virtual void OnUpdateEmptyItem(GameObject go)
	{
		Collider[] arrCol = go.GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < arrCol.Length; i++)
		{
			if (arrCol[i].GetComponent<UIDragScrollView>() == null)
			{
				arrCol[i].gameObject.AddComponent<UIDragScrollView>();
			}

			arrCol[i].GetComponent<UIDragScrollView>().scrollView = m_ListView.ScrollView;
		}
		
		var slot = go.GetComponent<UIListSlotBase<T>>();
        
        slot.SetController(this);
        slot.SetEmptyData();
        slot.OnSlotSelect(false);
	}

    void SetPrevNextButtonState()
    {
        if(m_btnPrev != null)
        {
            // Prev is enabled only above index 0 and next only below the last index; for example,
            // 3 items at index 2 disables next. Each sprite is grayed to match its button's
            // disabled state.
            UITool.SetButtonEnable(m_btnPrev, (m_selectIndex > 0), false);
            
            UISprite prevSprite = m_btnPrev.GetComponent<UISprite>();
            if(prevSprite != null)
            {
                prevSprite.GrayScale(m_btnPrev.state == UIButtonColor.State.Disabled);
            }
        }
        
        if(m_btnNext != null)
        {
            UITool.SetButtonEnable(m_btnNext, (m_selectIndex < GetItemCount() - 1), false);
            
            UISprite nextSprite = m_btnNext.GetComponent<UISprite>();
            if(nextSprite != null)
            {
                nextSprite.GrayScale(m_btnNext.state == UIButtonColor.State.Disabled);
            }
        }
    }

    public int SelectIndex 
    {
        get { return m_selectIndex; }
    }

    public T SelectData
    {
        get { return GetData(SelectIndex); }
    }
    
    protected void OnClick_Prev()
    {
        if(m_selectIndex > 0)
        {
            ChangeSelectIndex(m_selectIndex - 1);
        }
    }
    
    protected void OnClick_Next()
    {
        if(m_selectIndex < GetItemCount() - 1)
        {
            ChangeSelectIndex(m_selectIndex + 1);
        }
    }

    /// <summary>
    /// Overridable hook for slot clicks; by default it just selects the clicked slot by its stored
    /// index.
    /// </summary>
    public virtual void OnClick_Slot(T data, GameObject go)
    {
        Select(go);
    }
    
    public void Select(GameObject go)
    {
        ChangeSelectIndex(go.GetComponent<UIListSlotBase<T>>().Index);
    }
    
    /// <summary>
    /// Does nothing when the index is unchanged. An index outside the data, such as -1, passes
    /// default(T) to SetSelectData, so overrides must accept that. Focus is requested only for
    /// index 0 and up.
    /// </summary>
    public virtual void ChangeSelectIndex(int index)
    {
        if (m_selectIndex != index)
        {
            m_selectIndex = index;

            if(m_dataList.Count > m_selectIndex && 0 <= m_selectIndex)
            {
                SetSelectData(m_dataList[m_selectIndex]);
            }
            else
            {
                SetSelectData(default(T));
            }

            Refresh();

            if (-1 < m_selectIndex)
            {
                SetFocus(m_selectIndex);
            }
        }
    }

    /// <summary>
    /// Empty hook that subclasses override to react to the newly selected item.
    /// </summary>
    protected virtual void SetSelectData(T data)
    {
    }

    IEnumerator focusCoroutine;
    /// <summary>
    /// Stops any earlier focus coroutine first, so only the most recently requested index gets
    /// scrolled to.
    /// </summary>
    protected void SetFocus(int index, bool force = false)
    {
        if (null != focusCoroutine)
        {
            StopCoroutine(focusCoroutine);
        }

        focusCoroutine = WaitFocus(index, force);
        StartCoroutine(focusCoroutine);
    }

    /// <summary>
    /// Waits for the end of the frame so the refreshed rows exist, then retries every two frames
    /// for as long as the list view reports that focusing failed.
    /// </summary>
    IEnumerator WaitFocus(int index, bool force = false)
        {
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        while (m_ListView.SetFocus(index, force).Equals(false))
        {
            yield return YieldInsturctionCache.WaitForEndOfFrame;
            yield return YieldInsturctionCache.WaitForEndOfFrame;
        }
    }

    protected List<T> DataList
    {
        get { return m_dataList; }
    }

    /// <summary>
    /// Out-of-range indexes give default(T) instead of throwing; SelectData and OnUpdateItem rely
    /// on this when nothing is selected.
    /// </summary>
    protected T GetData(int index)
    {
        if (null != m_dataList && 0 <= index && m_dataList.Count > index)
        {
            return m_dataList[index];
        }
        
        return default(T);
    }

    public int GetItemCount()
    {
        return m_dataList.Count;
    }

    public GameObject GetSlotObject(int index)
    {
        if(m_ListView != null)
        {
            return m_ListView.GetItem(index);
        }

        return null;
    }
}

/// <summary>
/// Base for one row of a UIListBase: it holds the row's index and data, re-runs UpdateUI whenever
/// they change, and forwards its button click to the controller.
/// </summary>
public abstract class UIListSlotBase<T> : MonoBehaviour
{
    public GameObject m_select;

    protected UIListBase<T> m_controller;
    private int m_index;

    private T m_data;

    private bool m_isInit;


    /// <summary>
    /// Finds the highlight object lazily, first as a child named Select and then as imgSelect, and
    /// keeps it in m_select. When neither exists, the search repeats on each access and
    /// highlighting is skipped.
    /// </summary>
    protected GameObject ObjSelect
    {
        get
        {
            if (m_select == null)
            {
                m_select = UITool.FindGameObject(transform, "Select");
            }
            if (m_select == null)
            {
                m_select = UITool.FindGameObject(transform, "imgSelect");
            }

            return m_select;
        }
    }

    public int Index
    {
        get { return m_index; }
    }

    public T Data
    {
        get { return m_data; }
    }

    protected bool IsInit
    {
        get { return m_isInit; }
    }

    public bool IsSelect
    {
        get { return (ObjSelect != null) && ObjSelect.activeSelf; }
    }

    /// <summary>
    /// Besides storing the controller, makes the slot root draggable against the controller's
    /// scroll view; the controller's m_ListView must already be set.
    /// </summary>
    public void SetController(UIListBase<T> pController)
    {
        m_controller = pController;

        var dragScrollView = gameObject.GetComponent<UIDragScrollView>();
        if(dragScrollView == null)
        {
            dragScrollView = gameObject.AddComponent<UIDragScrollView>();
        }

        dragScrollView.scrollView = m_controller.m_ListView.ScrollView;
    }

    /// <summary>
    /// Wires the button and clears the highlight once; Release clears the flag so the next Refresh
    /// runs this again.
    /// </summary>
    public virtual void Init()
    {
        if (false == m_isInit)
        {
            var btn = GetComponent<UIButton>();
            if (btn != null)
            {
                EventDelegate.Set(btn.onClick, new EventDelegate(OnClickSlot));
            }
            OnSlotSelect(false);
            m_isInit = true;
        }
    }

    public virtual void Release()
    {
        m_isInit = false;
    }

    public void SetData(int index, T data)
    {
        m_index = index;
        m_data = data;
        Refresh();
    }

	public void SetEmptyData()
	{
		// With index -1, a click on an empty slot goes through Select to ChangeSelectIndex(-1),
		// which clears the list's selection.
		m_index = -1;
		m_data = default(T);
		Refresh();
	}

    /// <summary>
    /// Init runs first, so a slot nobody initialised still gets its click wired before UpdateUI
    /// draws it.
    /// </summary>
    public void Refresh()
    {
        Init();
        UpdateUI();
    }

    protected abstract void UpdateUI();

    protected virtual void OnClickSlot()
    {
        // Clicks the tutorial manager rejects are dropped before they reach the controller.
        if (false == UITutorialManager.ClickUIButton())
        {
            return;
        }
        
        if(m_controller != null)
        {
            m_controller.OnClick_Slot(Data, gameObject);
        }
    }

    public virtual void OnSlotSelect(bool isSelect)
    {
        if (ObjSelect != null)
        {
            ObjSelect.SetActive(isSelect);
        }
    }
}
