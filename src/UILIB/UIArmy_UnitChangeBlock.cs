/*
 * Shows the details of one minion. SetUnitIndex must be called before opening, since each open
 * passes that index to the MinionInfo child. Going back closes the panel and clears the index to
 * 0.
 */
using UnityEngine;
using JalroRio;

namespace UIArmy.UnitChange
{
  public class UIArmy_UnitChangeBlock : UIObjectBase
  {
    private UICard.UIMinionInfo m_minionInfo;
    private int m_unitIndex;

    public void SetUnitIndex(int unitIndex)
    {
      m_unitIndex = unitIndex;
    }

    public int UnitIndex { get { return m_unitIndex; } }

    protected override void Init()
    {
      if (m_minionInfo == null)
      { // 초기화
        base.Init();

        m_minionInfo = transform.FindChild("MinionInfo").GetComponent<UICard.UIMinionInfo>() ;
      }
    }

    protected override void PrevOpen()
    {
      base.PrevOpen();

      m_minionInfo.SetData(UnitIndex, true);
    }

    public override void OnClickBack()
    {
      base.OnClickBack();

      this.Close();

      this.m_unitIndex = 0;
    }
  }
}
