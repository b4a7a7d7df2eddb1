/*
 * Base class for clan pages. A page never switches, refreshes or closes itself; it raises
 * delegates that its owner assigns, and it reports its own page type when loading ends. Subclasses
 * set m_pageType, m_titleIdx, m_backType and m_sound in Init. PrevOpen then pushes these settings
 * out through the layer and background delegates and starts the background music. AddClanComponent
 * instantiates a prefab from the Clan UI folder and attaches it, closed, under a given parent.
 */
using JalroRio;
using LitJson;
using System;
using static UICommonLayer;
using UIClan;
using UnityEngine;

namespace UIClan
{
	public abstract class UIClanBase : UIObjectBase
	{
		public Action onRefresh;
		public Action<ECLAN_PAGE> onClosePopup;
		public Action<ECLAN_PAGE, object[]> onChangePage;
		public Action<ECLAN_PAGE> onEndPageLoad;
		public Action<Layer_Type, int> onChangeLayerType;
		public Action<UIBackgroundControl.EBackground_Type> onChangeBackground;
		/// <summary>
		/// Supplies the previous page on request; PrevPageType returns NONE when nothing is
		/// assigned.
		/// </summary>
		public Func<ECLAN_PAGE> getPrevPage;

		protected ECLAN_PAGE m_pageType;
		public ECLAN_PAGE PageType
		{
			get
			{
				return m_pageType;
			}
		}

		protected ECLAN_PAGE PrevPageType
		{
			get
			{
				if (getPrevPage != null)
					return getPrevPage ();
				return ECLAN_PAGE.NONE;
			}
		}

		protected Layer_Type m_layerType = Layer_Type.POPUP_LAYER;

		protected UIBackgroundControl.EBackground_Type m_backType = UIBackgroundControl.EBackground_Type.UNKNOWN;
		protected string m_sound = string.Empty;
		protected int m_titleIdx = 0;

		public abstract void SetData(params object[] args);

		protected void RefreshPage()
		{
			if (onRefresh != null)
				onRefresh ();
		}

		protected void ClosePopup(ECLAN_PAGE pageType)
		{
			if (onClosePopup != null)
				onClosePopup (pageType);
		}

		protected void ChangePage(ECLAN_PAGE pageType, params object[] args)
		{
			if (onChangePage != null)
				onChangePage (pageType, args);
		}

		protected void EndPageLoad()
		{
			if (onEndPageLoad != null)
				onEndPageLoad (this.PageType);
		}

		protected override void PrevOpen ()
		{
			base.PrevOpen ();

			// A zero title index means no layer change is requested. When the index is non-zero,
			// onChangeLayerType is invoked without a null check, so the owner must assign it
			// first; the same holds for onChangeBackground below.
			if (m_titleIdx != 0)
			{
				onChangeLayerType (m_layerType, m_titleIdx);
			}

			if (m_backType != UIBackgroundControl.EBackground_Type.UNKNOWN)
			{
				onChangeBackground (m_backType);
			}

			// m_sound must be the exact name of a Global.SOUND_BGM member, because Enum.Parse
			// throws on any other text; subclasses fill it from ToString of such a member.
			if (string.IsNullOrEmpty(m_sound).Equals(false))
			{
				SoundManager.PlayBGM ((Global.SOUND_BGM)Enum.Parse (typeof(Global.SOUND_BGM), m_sound));
			}
		}
			
		protected T AddClanComponent<T>(Transform tranParent, string prefabName) where T : UIObjectBase
		{
			GameObject obj = ResourceLoader.GetInstance (ResourceLoader.DATA.UI, string.Format("Clan/{0}", prefabName));

			if (obj != null)
			{
				T component = obj.GetComponent<T> ();
				// A prefab without the requested component is destroyed and default (null) is
				// returned, so callers must check the result.
				if (component != null)
				{
					// Resets the local transform so the child sits at the parent's origin
					// unrotated and unscaled; it then starts closed until opened.
					obj.transform.parent = tranParent;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localRotation = Quaternion.identity;
					obj.transform.localScale = Vector3.one;

					component.Close (false);

					return component;
				}
				else
				{
					UnityEngine.Object.Destroy (obj);
				}
			}

			return default(T);
		}
	}
}
