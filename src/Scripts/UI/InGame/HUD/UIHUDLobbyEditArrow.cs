/*
 * Places four bobbing arrows around a building on screen. SetArrowGroup gives each arrow a world
 * offset of half the building's cell size along one axis and attaches the building. Update then
 * projects each offset point to screen and into UI space every frame. Arrow size shrinks as the
 * orthographic camera zooms out, on an ease-out curve between the camera's zoom limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHUDLobbyEditArrow : MonoBehaviour
{	
	private List<ArrowData> arrows;
	private bool isInit;

    public class ArrowData
    {
		public Transform trArrow;
		public Transform trTarget;
		public Vector3 pos;
		public GameObject spriteObject;
		public Vector3 spriteObjectOrgPos;

		private Camera mainCamera;
		private Vector2 zoomMinMax;

		/// <summary>
		/// Keeps the sprite's starting local position so SetAnim can restore it. The zoom range
		/// comes from CameraMove on the main camera, or is 4 to 30 when that component is absent.
		/// </summary>
		public ArrowData(Transform tr)
		{
			trArrow = tr;
			spriteObject = trArrow.GetComponentInChildren<UISprite>().gameObject;
			spriteObjectOrgPos = spriteObject.transform.localPosition;
			mainCamera = Camera.main;
			CameraMove cameraMove = mainCamera.GetComponent<CameraMove>();
			
			if (cameraMove != null)
			{
				zoomMinMax = cameraMove.zoomMinMax;
			}
			else
			{
				zoomMinMax = VVector2.GetVec2(4f, 30f);
			}
		}

		public void UpdatePos()
		{
			// The zoom is normalized to 0..1 and eased from scale 2 down to 0.4. For example,
			// halfway (0.5) gives -1.6 × (-0.125 + 1) + 2 = 0.6.
			float scale = easeOutCubic(2f, 0.4f, (mainCamera.orthographicSize - zoomMinMax.x) / (zoomMinMax.y - zoomMinMax.x));
			trArrow.localScale = Vector3.one * scale;

			// Goes from building position plus offset, to screen, to the UI camera's world space.
			// z is zeroed so the arrow stays on the UI plane.
			Vector3 v = JalroRio.SingletonBase<TouchProcessor>.Instance.WorldToScreenPoint(trTarget.position + pos);
			v = UICamera.currentCamera.ScreenToWorldPoint(v);
			v.z = 0;
			trArrow.position = v;
		}

		private float easeOutCubic(float start, float end, float val)
		{
			val--;
			end -= start;
			return end * (val * val * val + 1) + start;
		}

		public void SetAnim(bool flag)
		{
			if (flag)
			{
				// Moves the sprite 10 units up over one second and back, repeating. Cancelling
				// restores the saved position.
				LeanTween.moveLocalY(spriteObject, spriteObjectOrgPos.y + 10, 1)
					.setLoopPingPong();
			}
			else
			{
				LeanTween.cancel(spriteObject);
				spriteObject.transform.localPosition = spriteObjectOrgPos;
			}
		}
    }

	void Awake()
	{
		arrows = new List<ArrowData>();
		Transform myTransform = transform;
		arrows.Add(new ArrowData(myTransform.FindChild("TopLeftArrowSprite")));
		arrows.Add(new ArrowData(myTransform.FindChild("TopRightArrowSprite")));
		arrows.Add(new ArrowData(myTransform.FindChild("BottomLeftArrowSprite")));
		arrows.Add(new ArrowData(myTransform.FindChild("BottomRightArrowSprite")));
	}

	/// <summary>
	/// Without an ObjectBuilding, the offsets and isInit keep their previous values. The arrows are
	/// still placed once and shown.
	/// </summary>
	public void SetArrowGroup(Transform trBuilding)
	{
		if (trBuilding != null)
		{
			ObjectBuilding objectBuilding = trBuilding.GetComponent<ObjectBuilding>();
			
			if (objectBuilding != null)
			{
				float halfX = objectBuilding.CellSizeX / 2f;
				float halfZ = objectBuilding.CellSizeZ / 2f;
				
				arrows[0].pos = VVector3.GetVec3(-halfX, 0, 0);
				arrows[1].pos = VVector3.GetVec3(0, 0, halfZ);
				arrows[2].pos = VVector3.GetVec3(0, 0, -halfZ);
				arrows[3].pos = VVector3.GetVec3(halfX, 0, 0);
				
				isInit = true;
			}
			
			for (int i = 0; i < arrows.Count; i++)
			{
				arrows[i].trTarget = trBuilding;
				// Any running bob is stopped first, so each arrow starts from its original sprite
				// position.
				arrows[i].SetAnim(false);
				arrows[i].UpdatePos();
			}

			gameObject.SetActive(true);
		}
		else
		{
			isInit = false;
			gameObject.SetActive(false);
		}
	}

	public void SetArrowGroupAnim(bool flag)
	{
		for (int i = 0; i < arrows.Count; i++)
		{
			arrows[i].SetAnim(flag);
		}
	}

    void Start()
    {
        
    }

    void Update()
    {
		if (isInit)
		{
			for (int i = 0; i < arrows.Count; i++)
			{
				arrows[i].UpdatePos();
			}
		}		
    }
}
