/*
 * Base class for detail panel parts. Init(lobbyDetail) runs the one-time setup and then stores the
 * owning detail view that subclasses read in Set.
 */
using UnityEngine;

using JalroRio;

namespace LobbyDetail {
   public abstract class UILobbyDetail_PartBase : UIObjectBase {

      protected UILobbyDetail lobbyDetail;

      public void Init(UILobbyDetail plobbyDetail) {
         Init();
         lobbyDetail = plobbyDetail;
      }

      protected override void Init() {
         if (IsInit == true) {
            return;
         }
         base.Init();
      }

      public abstract void Set();
   } // end of class UILobbyDetail_PartBase
} // end of namespace LobbyDetail
