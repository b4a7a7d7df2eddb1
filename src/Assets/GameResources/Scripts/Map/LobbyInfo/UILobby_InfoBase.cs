/*
 * Base for clickable lobby info widgets. On first Init the widget's own button is wired to
 * OnClickInfo, and subclasses reload their content through SetData both before opening and on
 * every Refresh.
 */
using UnityEngine;
using JalroRio;

namespace UI_Lobby.LobbyInfo
{
    public abstract class UILobby_InfoBase : UIObjectBase
    {
        protected override void Init()
        {
            if (false == IsInit)
            {
                base.Init();

                UIButton button = UITool.FindComponent<UIButton>(this);
                if (null != button)
                {
                    EventDelegate.Set(button.onClick, new EventDelegate(OnClickInfo));
                }
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            SetData();
        }


        public override void Refresh()
        {
            base.Refresh();

            SetData();
        }


        protected abstract void SetData();
        protected abstract void OnClickInfo();
        public abstract bool IsViewNew();

    }
}
