/*
 * Shows a tab bar for the deck manager's pages, listing six pages in a fixed order and forwarding
 * tab clicks to the deck manager. The deck manager is looked up from UIManager on first use and
 * then cached. SetPage hides the bar for the EDIT page and otherwise opens it with the matching
 * tab selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UIArmy
{
  public class UIArmy_Tab : UIListBase<UIDeckManager.DeckPage>
  {
    private UIDeckManager _deckManager = null;
    public UIDeckManager DeckManager
    {
      get
      {
        if (_deckManager == null)
        {
          _deckManager = UIManager.Instance.Get<UIDeckManager>();
        }
        return _deckManager;
      }
    }

    protected override void Init()
    {
      if (IsInit.Equals(false) == true)
      {
        base.Init();

        // The order of this list sets each tab's position, which SetPage looks up through IndexOf.
        List<UIDeckManager.DeckPage> dataList = new List<UIDeckManager.DeckPage>();
        dataList.Add(UIDeckManager.DeckPage.HOME);
        dataList.Add(UIDeckManager.DeckPage.EDIT);
        dataList.Add(UIDeckManager.DeckPage.COMPOSE);
        dataList.Add(UIDeckManager.DeckPage.COMPOSE_RANDOM);
        dataList.Add(UIDeckManager.DeckPage.UNIT_LAB_ATTR);
        dataList.Add(UIDeckManager.DeckPage.ATTACK_SEQUENCE);

        this.SetData(dataList);
      }
    }

    protected override void PrevOpen()
    {
      base.PrevOpen();

      this.Reset();
    }

    public void SetPage(UIDeckManager.DeckPage deck_page)
    {
      this.Init();

      if (UIDeckManager.DeckPage.EDIT == deck_page)
      {
        this.Close(true);
      }
      else
      {
        this.Open(true);

        // A page that is not in the list gives IndexOf a result of -1.
        this.ChangeSelectIndex(DataList.IndexOf(deck_page));
      }
    }


    public void OnClick_Tab( UIDeckManager.DeckPage deck_page )
    {
      DeckManager.ChangePage( deck_page , true);
    }

  }

}
