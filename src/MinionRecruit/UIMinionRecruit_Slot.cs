/*
 * Card slot UI component whose Init setup runs once, guarded by IsInit, finding its button, its
 * box collider and the UIMinionInfo under the Front child. SetData looks up the TableUnit row for
 * unit_idx and returns early when there is none.
 */
using UnityEngine;
using UICard;
using System;

namespace MinionRecruit
{
	public class UIMinionRecruit_Slot : JalroRio.UIObjectBase
	{
		public Func<int, Texture2D> getRarityTexture;

		private ResourceAttacher	m_fxRotation;
		private ResourceAttacher	m_fxHikari;
		private ResourceAttacher	m_fxBack;
		private ResourceAttacher	m_fxTail;

		[HideInInspector]
		public bool					isRot { get; set; }

		public bool isTouch { get; set; }


		private UIButton			m_btnCard;

		private BoxCollider			m_boxcollider;

		private UIMinionInfo	m_info;

		protected override void Init()
		{
			if(IsInit.Equals(false))
			{
				base.Init();
				 
				m_btnCard			 		= JalroRio.UITool.FindComponent<UIButton>(this);
				EventDelegate.Set(m_btnCard.onClick, new EventDelegate(OnClick_Card));
				// With no tween target, the button does not tint any widget on hover or press.
				m_btnCard.tweenTarget 		= null;
				
				m_boxcollider		 		= JalroRio.UITool.FindComponent<BoxCollider>(this);
				m_info			 			= JalroRio.UITool.FindComponent<UIMinionInfo>(this, "Front");
			}
		}
		
		void OnClick_Card()
		{
			
		}
		
		public void SetData(int unit_idx, int count, Action delRotateFinish, Action<UIGacha_Minion_Card> cardzoomin)
		{
			TableUnit.Data tblData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unit_idx);
			
			if(tblData == null) 
			{
				return;
			}
		}
	}
}
