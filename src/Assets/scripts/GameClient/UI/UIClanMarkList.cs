/*
 * Lists the clan mark choices of one kind, either patterns or symbols, selected by m_dataType.
 * Each open rebuilds the entries: one per index up to the count UIClanMarkInfo gives for that
 * kind. Selecting an entry sends its pattern or symbol byte through onChangeData. Each slot draws
 * its mark in the current shield, pattern and symbol colours, which it reads through the list's
 * three Func callbacks.
 */
using UnityEngine;
using JalroRio;
using UICard;
using System.Collections.Generic;

namespace UIClan.Module {
	public class ClanMarkData {
		/// <summary>
		/// 0xff stays in whichever field an entry does not vary; pattern entries keep it in
		/// m_symbol and symbol entries keep it in m_pattern.
		/// </summary>
		public byte m_pattern = 0xff;
		public byte m_symbol = 0xff;
	}
	
	public class UIClanMarkList : UIListBase<ClanMarkData> {
        public System.Action<byte> onChangeData;
        public System.Func<byte> onGetShieldColor;
        public System.Func<byte> onGetPatternColor;
        public System.Func<byte> onGetSymbolColor;

		public bool						m_viewFrame						= false;
		public TableClanMark.EMarkDataType m_dataType					= TableClanMark.EMarkDataType.pattern;

		protected override void PrevOpen() {
			base.PrevOpen();
			
			// The data is rebuilt on every open, so a change to m_dataType takes effect the next
			// time the list opens.
			DataUpdate();
		}
		
		protected override void PostOpen() {
			base.PostOpen();
			
			SetFocus(baseSelectIndex, true);
		}

		void DataUpdate() {
			List<ClanMarkData>	markdatalist		= new List<ClanMarkData>();
			
			if(m_dataType == TableClanMark.EMarkDataType.pattern) {
				byte			newdata_count		= UIClanMarkInfo.PatternDataCount;
				
				for(byte count = 0 ; count < newdata_count ; ++count) {
					ClanMarkData		newdata			= new ClanMarkData();
					newdata.m_pattern					= count;
					newdata.m_symbol					= 0xff;
					
					markdatalist.Add(newdata);
				}
			} else if(m_dataType == TableClanMark.EMarkDataType.symbol) {
				byte			newdata_count		= UIClanMarkInfo.SymbolDataCount;
				
				for(byte count = 0 ; count < newdata_count ; ++count) {
					ClanMarkData		newdata			= new ClanMarkData();
					newdata.m_pattern					= 0xff;
					newdata.m_symbol					= count;
					
					markdatalist.Add(newdata);
				}
			}
			
			SetData(markdatalist);
		}
		
		public override void ChangeSelectIndex(int index) {
			base.ChangeSelectIndex(index);

			if(onChangeData != null) {
				ClanMarkData	data		= GetData(index);
				
				// The byte sent depends on the list type: m_pattern for pattern lists, m_symbol
				// for symbol lists, and nothing for any other type.
				if(m_dataType == TableClanMark.EMarkDataType.pattern) {
					onChangeData(data.m_pattern);
				} else if(m_dataType == TableClanMark.EMarkDataType.symbol) {
					onChangeData(data.m_symbol);
				}
			}
		}
	}

	public class UIClanMarkListSlot : UIListSlotBase<ClanMarkData> {
		UIClanMarkSlot 					m_markSlot;
		
		public override void Init() {
			if(IsInit.Equals(false)) {
				base.Init();
				
				m_markSlot				= transform.FindChild("Mark").GetComponent<UIClanMarkSlot>();
				// m_viewFrame is copied from the list once, at init; changing the list's flag
				// later does not reach slots already initialised.
				m_markSlot.m_viewFrame	= ((UIClanMarkList)m_controller).m_viewFrame;
				m_markSlot.SetDefault();
			}
		}
		
		protected override void UpdateUI()
        {
			Init();

            UIClanMarkList controller = (UIClanMarkList)m_controller;

			// All three colour callbacks are invoked directly, so they must be assigned on the
			// list before any slot updates.
			m_markSlot.SetData(	Data.m_pattern, controller.onGetShieldColor(), controller.onGetPatternColor(),
								Data.m_symbol, controller.onGetSymbolColor());
		}
	}
}
