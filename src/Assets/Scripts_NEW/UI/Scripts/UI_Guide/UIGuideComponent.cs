/*
 * Marks a UI spot for the guide system. While enabled, it registers itself with GuideManager,
 * which can then switch its tap-effect mark on or off through SetActive. The mark is built on
 * first use from an effect prefab and made to draw in the UI's depth order. When a BLDG-type mark
 * is switched on, the component follows the building whose index equals mark_value through a
 * FollowTarget, and hides itself if no such building exists.
 */
using UnityEngine;
using JalroRio;

namespace UI_Guide
{
	public class UIGuideComponent : MonoBehaviour, IGuide
	{
		public TableGuide.MarkData.EMark_Type	mark_type;
		public int								mark_value;

		GameObject		m_mark;
		public int		baseDepth	= 500;

		// ---------
		FollowTarget	m_followTarget;

		public TableGuide.MarkData.EMark_Type GetMarkType ()
		{
			return mark_type;
		}
		public void SetMarkValue(int value)
		{
			mark_value	= value;
		}
		public int GetMarkValue()
		{
			return mark_value;
		}

		GameObject Mark
		{
			get {
				// Built lazily: any read, including the one in SetActive(false), instantiates the
				// effect once.
				if (m_mark == null)
				{
					GameObject asset_prefab	= ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, "FX_UI_Point_Tap") as GameObject;

					m_mark = Instantiate<GameObject>(asset_prefab);
					m_mark.transform.parent		= transform;
					m_mark.transform.localPosition	= VVector3.GetVec3(0f, 0f, 0f);
					m_mark.transform.localScale		= VVector3.GetVec3(1f, 1f, 1f);

					ParticleSystem[]		p_list	= m_mark.GetComponentsInChildren<ParticleSystem>();
					Renderer[]				r_list	= new Renderer[p_list.Length];
					for (int i = 0; i < p_list.Length; ++i)
					{
						r_list[i]	= p_list[i].GetComponent<Renderer>();
					}

					for (int i = 0; i < r_list.Length; ++i)
					{
						UIUnityRenderer	pr_item		= p_list[i].gameObject.AddComponent<UIUnityRenderer>();
						// Each particle renderer's sortingOrder becomes an offset on baseDepth and
						// is then set to 0; for example, order 3 with the default 500 gives depth
						// 503.
						pr_item.depth				= baseDepth + r_list[i].sortingOrder;
						pr_item.width				= 2;
						pr_item.height				= 2;

						r_list[i].sortingOrder		= 0;
					}
				}
				return m_mark;
			}
		}

		private void OnEnable ()
		{
			SingletonBase<GuideManager>.Instance.AddGuideComponent(this);
		}

		private void OnDisable ()
		{
			SingletonBase<GuideManager>.Instance.RemoveGuideComponent(this);
		}

		public void SetActive (bool isActive)
		{
			if (Mark != null)
			{
				Mark.SetActive (isActive);
			}

			if (isActive)
			{
				FollowBLDG();
			}
		}

		void FollowBLDG()
		{
			if (TableGuide.MarkData.EMark_Type.BLDG == GetMarkType())
			{
				Transform	bldg_object		= null;

				ObjectBuilding[]	bldg_list	= SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
				for (int i = 0; i < bldg_list.Length; ++i)
				{
					if (bldg_list[i].Get_Idx() == GetMarkValue())
					{
						bldg_object		= bldg_list[i].transform;
						break;
					}
				}

				if (bldg_object != null)
				{
					// Cameras and the visibility setting are assigned only when the FollowTarget
					// is first found or added; later calls only change its target.
					if (m_followTarget == null)
					{
						m_followTarget				= gameObject.GetComponent<FollowTarget>();
						if (m_followTarget == null)
						{
							m_followTarget	= gameObject.AddComponent<FollowTarget>();
						}
						m_followTarget.disableIfInvisible	= false;

						m_followTarget.gameCamera			= Camera.main;
						m_followTarget.uiCamera				= UICamera.currentCamera;
					}
					// The mark tracks the building's child named Ground rather than the building
					// root.
					m_followTarget.target					= bldg_object.RecursiveFindChildTransform("Ground");
					m_followTarget.enabled					= true;
				}
				else
				{
					SetActive(false);
				}
			}
		}
	}
}
