/*
 * Cycles through a fixed set of key-to-text entries with previous and next buttons, shows the
 * current entry's text in a label and exposes its key as Value. Init finds the child controls and
 * binds the buttons, and must run before SetData. SetData copies the dictionary's keys in
 * enumeration order and starts at the position of baseSelectKey, or at the first key when none
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

// 정적인 데이터를 filter 형태로 셀렉트만 있는 버튼
public class UISelectList
{
    UIButton m_btnPrev;
    UIButton m_btnNext;
    UILabel m_lblDesc;

    Dictionary<int, string> m_dictSelect = null;
    List<int> m_listKeys;


    int m_selectIndex = 0;

    /// <summary>
    /// Returns 0 when the index is out of range or the key is missing, so 0 also stands for no
    /// selection.
    /// </summary>
    public int Value
    {
        get
        {
            if( (m_selectIndex >= 0 && m_selectIndex < m_listKeys.Count) &&
                m_dictSelect.ContainsKey(m_listKeys[m_selectIndex]) )
            {
                return m_listKeys[m_selectIndex];
            }
            return 0;
        }
    }

    public void Init( Transform targetTrans )
    {
        m_btnPrev = JalroRio.UITool.FindComponent<UIButton>(targetTrans.FindChild("btnPrev"));
        m_btnNext = JalroRio.UITool.FindComponent<UIButton>(targetTrans.FindChild("btnNext"));
        m_lblDesc = JalroRio.UITool.FindComponent<UILabel>(targetTrans.FindChild("lblDesc"));
        // Set replaces any handlers already on the buttons rather than adding to them.
        EventDelegate.Set(m_btnPrev.onClick, new EventDelegate(OnClickPrev));
        EventDelegate.Set(m_btnNext.onClick, new EventDelegate(OnClickNext));
    }

    /// <summary>
    /// 기본 선택값을 넘겨주면 해당 선택값으로 최초 셀렉트
    /// </summary>
    /// <param name="dicList">셀렉트 리스트</param>
    /// <param name="baseSelectKey">셀렉트 리스트의 키값</param>
    public void SetData( Dictionary<int, string> dicList, int baseSelectKey = 0 )
    {
        m_dictSelect = dicList;
        if( m_listKeys == null )
            m_listKeys = new List<int>(m_dictSelect.Keys);
        else
        {
            m_listKeys.Clear();
            m_listKeys.AddRange(m_dictSelect.Keys);
        }
        m_selectIndex = 0;
        // Dictionary keys are unique, so at most one position matches.
        for( int i = 0; i < m_listKeys.Count; i++)
        {
            if( m_listKeys[i] == baseSelectKey )
            {
                m_selectIndex = i;
            }
        }
        UpdateUI();
    }

    void UpdateUI()
    {
        // Shows empty text when Value's key is not in the dictionary, as with an empty list.
        if (m_dictSelect.ContainsKey(Value))
        {
            m_lblDesc.text = m_dictSelect[Value];
        }
        else
            m_lblDesc.text = string.Empty;
    }

    void OnClickPrev()
    {
        // Wraps around: with three keys, Prev from 0 goes to 2, and Next from 2 goes back to 0.
        m_selectIndex--;

        if (m_selectIndex < 0)
            m_selectIndex = m_listKeys.Count - 1;

        UpdateUI();
    }

    void OnClickNext()
    {
        m_selectIndex++;

        if (m_selectIndex >= m_listKeys.Count)
            m_selectIndex = 0;

        UpdateUI();
    }
}
