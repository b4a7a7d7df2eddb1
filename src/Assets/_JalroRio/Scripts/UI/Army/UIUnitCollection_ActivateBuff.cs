/*
 * Shows one text line per active collection buff: every avatar or minion collection type whose
 * stored count is above zero gets a line. The line text comes from the onGetDesc callback, which
 * the collection viewer sets. The list is cleared and rebuilt each time the panel opens and each
 * time it refreshes. Release clears it again.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

namespace UIArmy.UIUnitCollection{
	public class UIUnitCollection_ActivateBuff : UIObjectBase
	{
		/// <summary>
		/// The owning viewer sets this. While it is null, GetDesc returns null for every buff line.
		/// </summary>
		public System.Func<Global.COLLECTIONTARGET, Global.COLLECTIONTYPE, float, string> onGetDesc;

		private UITextList m_textList;

		protected override void Init()
		{
            if(IsInit.Equals(false))
            {
				base.Init();

				m_textList = UITool.FindComponent<UITextList>(this, "CollectionList");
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

		public override void Release()
		{
			base.Release();

			if(m_textList != null)
				m_textList.Clear();
		}

		public void SetData()
		{
			// Clearing first stops repeated Refresh calls from adding the same lines twice.
			m_textList.Clear();

			int[] data = JalroRio.GlobalBase<UserDataManager>.Instance.Get_Collection();
			float buff_value = 0;

			System.Collections.Generic.Dictionary<Global.COLLECTIONTYPE, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>.Enumerator avatarEnumerator = JalroRio.GlobalBase<UserDataManager>.Instance.dicAvatarCollectionData.GetEnumerator();
			System.Collections.Generic.Dictionary<Global.COLLECTIONTYPE, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>.Enumerator minionEnumerator = JalroRio.GlobalBase<UserDataManager>.Instance.dicMinionCollectionData.GetEnumerator();
			// Avatar lines come first, then minion lines, each in dictionary enumeration order.
			while (avatarEnumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<Global.COLLECTIONTYPE, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> item = avatarEnumerator.Current;
				// Entries with a zero or negative count are skipped. The obscured count is cast to
				// int and passed on as the float value, so a count of 3 reaches GetDesc as 3.0.
				if ((int)item.Value > 0)
				{
					m_textList.Add(GetDesc(Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_AVATAR, avatarEnumerator.Current.Key, (int)avatarEnumerator.Current.Value));
				}
			}
			while (minionEnumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<Global.COLLECTIONTYPE, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> item2 = minionEnumerator.Current;
				if ((int)item2.Value > 0)
				{
					m_textList.Add(GetDesc(Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_MINION, minionEnumerator.Current.Key, (int)minionEnumerator.Current.Value));
				}
			}

			// Rebuild runs once, after every line has been added.
			m_textList.Rebuild();
			return;
		}

		public string GetDesc(Global.COLLECTIONTARGET target, Global.COLLECTIONTYPE type, float value)
		{
			if(onGetDesc != null)
				return onGetDesc(target, type, value);

			return null;
		}

		protected class DicData
		{
			public float value;
			public int desc_idx;

			public DicData(float _value, int _desc_idx)
			{
				value = _value;
				desc_idx = _desc_idx;
			}
		}
	}
}
