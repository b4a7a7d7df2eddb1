/*
 * Viewer of the collection screen. It opens the buff summary and the collection list, and both use
 * its GetDesc to format text. The list is filled with the TableCollection keys, filtered by the
 * model's view type. PostOpen clears the user's new-collection flag, updates the lobby's new mark,
 * fills the list and then calls Controller.RemoveEvent so the controller can run its next event.
 * Refresh fills the list again, and PostClose releases both children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using System;
using System.Text;

namespace UIArmy.UIUnitCollection
{
	public class UIUnitCollectionViewer : UIObjectBase, IViewer
	{
		/// <summary>
		/// UIUnitCollection.Viewer sets this. Every list fill and button handler reaches the model
		/// through it.
		/// </summary>
		private IController m_controller;		protected IController Controller	{	get{	return m_controller;	}	}
		public	void SetController(IController controller)			{	m_controller	= controller;	}

		// ViewType
		public  UIButton m_btnViewType;
		private UILabel m_lblViewType;
		public UIUnitCollection_ActivateBuff m_activeBuff;
		public UIUnitCollection_List m_dataList;

		/// <summary>
		/// This one builder is reused by every GetDesc call; each call clears it, so each result
		/// must be turned into a string before the next use.
		/// </summary>
		private StringBuilder m_builder = new StringBuilder();
		public StringBuilder Builder
		{
			get 
			{
				if(m_builder == null)
					m_builder = new StringBuilder();
				return m_builder;
			}
		}

		protected override void Init()
		{
            if(IsInit.Equals(false))
            {
                base.Init();

				// Points both children at this viewer's formatter, so their buff and slot
				// descriptions use the same format.
				m_activeBuff.onGetDesc = GetDesc;
				m_dataList.onGetDesc = GetDesc;

				m_lblViewType = UITool.FindComponent<UILabel>((Component)m_btnViewType, "lblViewType");
            }
		}

        protected override void PrevOpen()
        {
            base.PrevOpen();

            m_activeBuff.Open(true);
            m_dataList.Open(true);
        }

        protected override void PostOpen()
        {
            base.PostOpen();

			GlobalBase<UserDataManager>.Instance.users.NewCollection = false;

			UILobby lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
			if(lobby.IsActivate)
				lobby.UpdateNewMark();

			SetListData();
			// Dequeues the controller's Open event and clears its isProcessing flag; until this
			// runs, the controller dispatches no further event.
			Controller.RemoveEvent();
        }

        protected override void PostClose()
        {
            base.PostClose();

			Release();
        }
	

		/* REFRESH */
		public override void Refresh()
		{
			base.Refresh();

			SetListData();
		}


		public override void Release()
		{
			m_activeBuff.Release();
			m_dataList.Release();

			return;
		}
		
		
		void SetListData()
		{
			m_lblViewType.text = ((UIUnitCollectionModel)Controller.Model()).GetSelectViewTypeString();

	        // Unity cannot start a coroutine on an inactive object, so when inactive the list is
	        // filled at once; when active it is filled at the end of the frame.
	        if (IsActive == true)
	            StartCoroutine(Coroutine_SetList());
	        else
	        {
				List<int> dataList = SortFilterViewType(SingletonBase<TableManager>.Instance.Get<TableCollection>().GetDataKeys());
	            m_dataList.SetDataList(dataList);
	        }
		}
		
		/* Couroutine_SetSlot */
		IEnumerator Coroutine_SetList()
		{
			yield return YieldInsturctionCache.WaitForEndOfFrame;

			m_lblViewType.text = ((UIUnitCollectionModel)Controller.Model()).GetSelectViewTypeString();
			List<int> dataList = SortFilterViewType(SingletonBase<TableManager>.Instance.Get<TableCollection>().GetDataKeys());
			m_dataList.SetDataList(dataList);
		}
		/* ~Couroutine_SetSlot */

		private List<int> SortFilterViewType(List<int> baseDataList)
		{
			// The capacity of 2 is only a starting size; the list grows as keys are added.
			List<int> listData = new List<int>(2);

			UIUnitCollectionModel model = (UIUnitCollectionModel)Controller.Model();

			for(int i = 0; i < baseDataList.Count; i++)
			{
				// The view type is checked for each key. A view type with no case adds no keys.
				switch(model.SelectViewType)
				{
				case eViewType.ALL:
					listData.Add(baseDataList[i]);
				break;

				case eViewType.HAVE:
					if(GlobalBase<UserDataManager>.Instance.IsGetCollection(baseDataList[i]))
						listData.Add(baseDataList[i]);
				break;

				case eViewType.HAVENT:
					if(GlobalBase<UserDataManager>.Instance.IsGetCollection(baseDataList[i]) == false)
						listData.Add(baseDataList[i]);
				break;
				}
			}

			return listData;
		}

		public string GetDesc(Global.COLLECTIONTARGET target, Global.COLLECTIONTYPE type, float value)
        {
			// Buff types whose enum name contains "Pct" are stored in hundredths. For example, 250
			// becomes 2.5 and is formatted with "0.###" as "2.5", while a non-percentage value of
			// 12000 is formatted with "#,0" as "12,000".
			if(type.ToString().Contains("Pct"))
			{
				value *= 0.01f;
				Builder.Remove(0,Builder.Length);
				Builder.AppendFormat(GlobalFunction.GetConstDesc(type.ToString()), value.ToString("0.###"));
			}
			else
			{
				Builder.Remove(0,Builder.Length);
				Builder.AppendFormat(GlobalFunction.GetConstDesc(type.ToString()), value.ToString("#,0"));
			}

			string value_str = Builder.ToString();
			// The type's text goes inside the target's text: the first formatted string becomes
			// argument {0} of the target's description.
			Builder.Remove(0,Builder.Length);
			Builder.AppendFormat(GlobalFunction.GetConstDesc(target.ToString()),value_str);
			
			return Builder.ToString();
        }

		/* BACK BUTTON */
		public override void OnClickBack()
		{
			// Does nothing here; the controller's back handling queues the Close event.
			return;
		}
		/* ~BACK BUTTON */


		/* Button */
		public void OnClickMinionShop()
		{
			// Stops here when the tutorial rejects the click.
			if (UITutorialManager.ClickUIButton() == false)
				return;

			SingletonBase<TouchProcessor>.Instance.Selected(null, Vector3.zero);
			GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.GACHA_SHOP);
		}

		public void OnClickTip()
		{
			PopupManager.instance.AddPopup(100005043, 100005044, PopupManager.POPUPTYPE.OK, null);
		}

		public void OnClickViewType()
		{
			((UIUnitCollectionModel)Controller.Model()).PopupSort();
		}
		/* ~Button */
	}
}
