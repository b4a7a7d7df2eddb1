/*
 * Lists each research type plus a trailing NONE entry, which the slot draws as locked, and passes
 * each clicked type to whoever set OnClickSlot.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIClan.Lab
{
	public class UIClan_Lab_ResearchList : UIListBase<Clan.EResearch_Type>
	{
		public	Action						OnDelRefresh	= null;
		public	Action<Clan.EResearch_Type>	OnClickSlot	= null;

		public UIClan_Lab_ResearchList()
			: base()
		{ 
		}


		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();


				// 2 is only the starting capacity; the list grows to hold NUM + 1 entries.
				List<Clan.EResearch_Type> list = new List<Clan.EResearch_Type>(2);

				for (byte i=0; i<(byte)Clan.EResearch_Type.NUM; ++i)
					list.Add((Clan.EResearch_Type)i);

				list.Add(Clan.EResearch_Type.NONE);



				SetData(list);
			}
		}


		public override void OnClick_Slot(Clan.EResearch_Type data, GameObject go)
		{
			base.OnClick_Slot(data, go);

			if (OnClickSlot != null)
				OnClickSlot(data);
		}
	}
}
