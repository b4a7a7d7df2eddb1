/*
 * Scrolling list of collection keys that also keeps pools of avatar and minion info widgets for
 * its slots. Slots get widgets from GetAvatarInfo or GetMinionInfo. These reuse a queued widget or
 * clone the matching template under the pool object. Slots return widgets through RecallUnitInfo,
 * which moves them back under the pool and queues them. Release destroys every widget waiting in
 * the pools, and onGetDesc passes description requests on to the viewer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UICard;
using System;

namespace UIArmy.UIUnitCollection
{
	public class UIUnitCollection_List : UIListBase<int>
	{
		public GameObject m_pool;
		public UIAvatarInfo m_avatarBase;
		public UIMinionInfo m_minionBase;

		Queue<UIAvatarInfo> m_poolAvatar;
		Queue<UIMinionInfo> m_poolMinion;

		public System.Func<Global.COLLECTIONTARGET, Global.COLLECTIONTYPE, float, string> onGetDesc;

		public string GetDesc(Global.COLLECTIONTARGET target, Global.COLLECTIONTYPE type, float value)
		{
			if(onGetDesc != null)
				return onGetDesc(target, type, value);

			return null;
		}

		protected override void Init()
		{
			if(IsInit.Equals(false))
            {
                base.Init();
				// The pool object is made inactive so that widgets parked under it are hidden.
				m_pool.SetActive(false);
            }
		}

		public override void Release()
		{
			base.Release();

			if(m_poolAvatar != null)
			{
				while(m_poolAvatar.Count > 0)
				{
					// Only widgets waiting in the queue are destroyed; widgets still under a
					// slot's grid are left alone.
					UIUnitInfo unitInfo = m_poolAvatar.Dequeue();
					if(unitInfo != null)
						Destroy(unitInfo.gameObject);
				}

				m_poolAvatar.Clear();
			}
			if(m_poolMinion != null)
			{
				while(m_poolMinion.Count > 0)
				{
					UIUnitInfo unitInfo = m_poolMinion.Dequeue();
					if(unitInfo != null)
						Destroy(unitInfo.gameObject);
				}

				m_poolMinion.Clear();
			}

			return;
		}

		public void SetDataList(List<int> dataList)
		{
			SetData(dataList);
			Reset();
		}

		public void RecallUnitInfo(UIUnitInfo unitInfo)
		{
			if(unitInfo != null)
			{
				unitInfo.transform.parent = m_pool.transform;
				// Only an object of exactly type UIAvatarInfo goes to the avatar queue; anything
				// else is cast to UIMinionInfo.
				if(unitInfo.GetType() == typeof(UIAvatarInfo))
				{
					m_poolAvatar.Enqueue((UIAvatarInfo)unitInfo);
				}
				else
				{
					m_poolMinion.Enqueue((UIMinionInfo)unitInfo);
				}
			}
			return;
		}
		public UIAvatarInfo GetAvatarInfo()
		{
			if(m_poolAvatar == null)
			{
				m_poolAvatar = new Queue<UIAvatarInfo>();
			}

			UIAvatarInfo info = null;
			if(m_poolAvatar.Count > 0)
			{
				info = m_poolAvatar.Dequeue();
			}
			else
			{
				// A new clone is made only when the queue is empty; it starts under the pool
				// object until a slot moves it.
				GameObject go = NGUITools.AddChild(m_pool, m_avatarBase.gameObject);
				info = go.GetComponent<UIAvatarInfo>();
			}

			return info;
		}

		public UIMinionInfo GetMinionInfo()
		{
			if(m_poolMinion == null)
			{
				m_poolMinion = new Queue<UIMinionInfo>();
			}
			
			UIMinionInfo info = null;
			// Null entries are discarded until a live widget is found; if there is none, a new
			// clone is made below.
			while(info == null && m_poolMinion.Count > 0)
			{
				info = m_poolMinion.Dequeue();
			}
			
			if(info == null)
			{
				GameObject go = NGUITools.AddChild(m_pool, m_minionBase.gameObject);
				info = go.GetComponent<UIMinionInfo>();
			}

			return info;
		}

		
	}
}
