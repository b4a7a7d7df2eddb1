/*
 * Renders unit and building prefabs with its own orthographic camera into a screen area that
 * follows an NGUI widget. The camera, the light group and a Viewer parent are built lazily on
 * first access. Prefabs come from a PoolManager SpawnPool on this object; when a spawn fails, the
 * prefab is first loaded into the pool from patch data or Resources. Five slots in parallel name
 * and transform arrays hold one prefab in slot 0 or a deck placed by slot index. TargetUI picks
 * the widget and Update refits the viewport every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameDataEnum;
using MapDataDefine;
using Global;
using PathologicalGames;

namespace JalroRio
{
	public class UI3DCamera : SingletonBase<UI3DCamera>
	{
		private Camera m_camera;
		private CameraDepth m_cameraDepth;

		private GameObject m_lights;

		private UIRoot m_uiRoot = null;

		/// <summary>
		/// Helper under the UIManager that copies the target widget's transform, so SetCamera can
		/// read the widget position in that object's local space.
		/// </summary>
		private GameObject m_testObject = null;

		/// <summary>
		/// Parent of every spawned prefab; SetViewOption sets its placement, rotation and scale per
		/// type.
		/// </summary>
		private Transform m_viewer = null;

		private UIWidget m_target = null;
		/// <summary>
		/// Insets on the widget's area: x and y move the viewport's lower-left corner, and together
		/// with width and height they shrink its size (see SetCamera).
		/// </summary>
		private Rect m_gab;

		private TYPE m_prefabType;
		/// <summary>
		/// Parallel to m_prefabTrans with one entry per slot; SetPrefab compares against it to
		/// reuse a slot already showing that prefab. Five entries match the layouts in
		/// GetDeckPosition.
		/// </summary>
		private string[] m_prefabName = new string[5];
		private Transform[] m_prefabTrans = new Transform[5];

		public enum TYPE
		{
			AVATAR,
			MINION,
			BUILDING,
		}

		/// <summary>
		/// Built on first use. It clears only depth so it draws over the UI already rendered, and
		/// its culling mask limits it to the 3DUI layer given to the Viewer and spawned objects.
		/// The CameraDepth is created here too, so code using m_cameraDepth must touch this
		/// property first.
		/// </summary>
		private Camera thisCamera
		{
			get
			{
				if( m_camera == null)
				{
					// Attach Camera
					GameObject camObj = NGUITools.AddChild( base.gameObject);
					camObj.name = "UI3DCamera";
					
					// Position Camera
					camObj.transform.rotation = Quaternion.identity;
					
					// Attach Component
					camObj.transform.Rotate( Vector3.zero);
					m_camera = camObj.AddComponent< Camera>();
					m_camera.clearFlags = CameraClearFlags.Depth;
					m_camera.cullingMask = 1 << LayerMask.NameToLayer("3DUI");
					m_camera.orthographic = true;
					m_camera.orthographicSize = 4f;
					m_camera.nearClipPlane = 0.01f;
					m_camera.farClipPlane = 1000;
					
					m_cameraDepth = m_camera.gameObject.AddComponent<CameraDepth>();
					m_cameraDepth.baseCameraDepth = Global.CAMERA_DEPTH.OVER_UI_3D;
				}
				
				return m_camera;
			}
		}
		/// <summary>
		/// Instantiated once from the UI resources and parented here at the world origin; SetEnable
		/// toggles it together with the camera.
		/// </summary>
		private GameObject Lights
		{
			get
			{
				if( m_lights == null)
				{
					m_lights = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "UI3DLightGroup");
					m_lights.transform.parent = base.transform;
					m_lights.transform.position = Vector3.zero;
					m_lights.transform.rotation = Quaternion.identity;
				}
				
				return m_lights;
			}
		}
		
		private UIRoot uiRoot
		{
			get
			{
				if( m_uiRoot == null)
				{
					m_uiRoot = SingletonBase<UIManager>.Instance.GetComponent< UIRoot>();
				}
				
				return m_uiRoot;
			}
		}
		
		private GameObject TestObject
		{
			get
			{
				if( m_testObject == null)
				{
					m_testObject = NGUITools.AddChild( SingletonBase<UIManager>.Instance.gameObject);
				}
				
				return m_testObject;
			}
		}
		
		public Transform Viewer
		{
			get
			{
				if( m_viewer == null)
				{
					// Create Viewer
					GameObject viewerObj = NGUITools.AddChild( base.gameObject);
					viewerObj.name = "Viewer";
					m_viewer = viewerObj.transform;
					// Putting the Viewer on the 3DUI layer keeps it inside the camera's culling
					// mask.
					GlobalFunction.RecursiveSetLayer(m_viewer, LayerMask.NameToLayer("3DUI"));
				}

				return m_viewer;
			}
		}

		public Transform FirstPrefabTrans
		{
			get
			{
				// Slot 0 is where single-prefab views put their object.
				return m_prefabTrans[0];
			}
		}

		/// <summary>
		/// Resetting the name array stops a later SetPrefab from matching an old name. Unload then
		/// despawns everything and destroys the pool before the camera and lights are hidden.
		/// </summary>
		public void Close()
		{
			playAnimation = false;
			StopAllCoroutines();

			m_prefabName = new string[5];
			Unload();
			
			SetEnable( false);
		}

		void Update()
		{
			// Runs every frame so the viewport keeps tracking the widget if it moves or the screen
			// size changes.
			SetCamera();
		}
		
		public void SetEnable( bool isEnable)
		{
			thisCamera.enabled = isEnable;
			Lights.SetActive( isEnable);
		}

		public void ViewPrefab( int unitIndex)
		{
			TableUnit.Data unitData = SingletonBase< TableManager>.Instance.Get< TableUnit>().GetData( unitIndex);
			ViewPrefab( unitData);
		}

		public void ViewPrefab( TableUnit.Data unitData)
		{
			// Null data, and unit types other than avatar and minion, are ignored.
			if( unitData != null)
			{
				Global.DEF_UNIT_TYPE unitType = ( Global.DEF_UNIT_TYPE)unitData.unit_type;
				
				if( unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR)
				{
					ViewPrefab( TYPE.AVATAR, unitData.prefab);
				}
				else if( unitType == Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION)
				{
					ViewPrefab( TYPE.MINION, unitData.prefab);
				}
			}
		}
		
		/// <summary>
		/// Stops running animations and loads and despawns every slot, then fills slot 0;
		/// StartCoroutine runs SetPrefab synchronously up to its first yield.
		/// </summary>
		public void ViewPrefab( TYPE prefabType, string prefabName, bool ground_view = true, string buildingAnimName = null)
		{
			playAnimation = false;
			StopAllCoroutines();

			ClearPrefab();
			StartCoroutine(SetPrefab(prefabType, prefabName, 0, ground_view: ground_view, buildingAnimName: buildingAnimName));
		}

		public void ViewPrefab( TYPE prefabType, string[] prefabName)
		{
			playAnimation = false;
			StopAllCoroutines();

			ClearPrefab();
			StartCoroutine(ViewDeckPrefab(prefabType, prefabName));
		}

		/// <summary>
		/// Hides the Viewer while the slots fill one after another; the isDeck flag keeps
		/// SetPrefab's spawn path from showing it early. An empty name leaves its slot empty.
		/// </summary>
		IEnumerator ViewDeckPrefab( TYPE prefabType, string[] prefabName)
		{
			Viewer.gameObject.SetActive(false);
			for (int i = 0; i < prefabName.Length; i++)
			{
				if( string.IsNullOrEmpty( prefabName[i]))
				{
					continue;
				}
				yield return StartCoroutine(SetPrefab(prefabType, prefabName[i], i, true, true));
			}

			for( int idx = 0; idx < m_prefabTrans.Length; idx++)
			{
				Transform tr = m_prefabTrans[idx];
				if(tr != null) // 덱에서 빈 칸이 있을 수 있음.
				{
					// The slot index picks the layout: for example, slot 0 goes to (1.6, 0.4, -2),
					// turned 15° about Y, and slot 1 stays at the Viewer's origin.
					m_prefabTrans[idx].localPosition = GetDeckPosition(idx);
					m_prefabTrans[idx].localRotation = GetDeckRotaion(idx);
				}
			}
			Viewer.gameObject.SetActive(true);
		}

		/// <summary>
		/// Slot 1 is the centre at the origin. Slots 0 and 2 flank it at x ±1.6 and z -2, and slots
		/// 3 and 4 sit further back at z -4 and 1.1 higher. Any other index falls back to the
		/// origin.
		/// </summary>
		Vector3 GetDeckPosition(int idx)
		{
			if(idx == 0)
			{
				return VVector3.GetVec3( 1.6f, 0.4f, -2f);
			}
			else if(idx == 1)
			{
				return Vector3.zero;
			}
			else if(idx == 2)
			{
				return VVector3.GetVec3( -1.6f, 0.4f, -2f);
			}
			else if(idx == 3)
			{
				return VVector3.GetVec3( -0.8f, 1.1f, -4f);
			}
			else if(idx == 4)
			{
				return VVector3.GetVec3( 0.8f, 1.1f, -4f);
			}
			else
			{
				return Vector3.zero;
			}
		}

		/// <summary>
		/// Yaw that pairs with GetDeckPosition: side slots turn ±15°, back slots ±8°, and the
		/// centre slot keeps no rotation.
		/// </summary>
		Quaternion GetDeckRotaion(int idx)
		{
			if(idx == 0)
			{
				return Quaternion.Euler( 0f, 15f, 0f);
			}
			else if(idx == 1)
			{
				return Quaternion.identity;
			}
			else if(idx == 2)
			{
				return Quaternion.Euler( 0f, -15f, 0f);
			}
			else if(idx == 3)
			{
				return Quaternion.Euler( 0f, -8f, 0f);
			}
			else if(idx == 4)
			{
				return Quaternion.Euler( 0f, 8f, 0f);
			}
			else
			{
				return Quaternion.identity;
			}
		}
		
		/// <summary>
		/// Touching thisCamera first in each branch ensures m_cameraDepth exists before its depth
		/// is set. Avatars and minions share zoom and depth and differ only in Viewer scale (0.4 vs
		/// 0.6), both turned 180° about world Y. Buildings get a wider view, the higher depth and a
		/// fixed tilt from the inverse of Euler(45, -45, 0). SetDepth applies the chosen base
		/// depth.
		/// </summary>
		void SetViewOption(TYPE prefabType)
		{
			if( prefabType == TYPE.AVATAR)
			{
				this.thisCamera.orthographicSize = 2f;
				m_cameraDepth.baseCameraDepth = CAMERA_DEPTH.UI_3D;
				
				Viewer.localPosition = VVector3.GetVec3( 0f, -1.2f, 20f);
				Viewer.rotation = Quaternion.identity;
				Viewer.localScale = Vector3.one * 0.4f;
				Viewer.Rotate(VVector3.GetVec3(0, 180, 0), Space.World);
			}
			else if(prefabType == TYPE.MINION)
			{
				this.thisCamera.orthographicSize = 2f;
				m_cameraDepth.baseCameraDepth = CAMERA_DEPTH.UI_3D;

				Viewer.localPosition = VVector3.GetVec3( 0f, -1.2f, 20f);
				Viewer.rotation = Quaternion.identity;
				Viewer.localScale = Vector3.one * 0.6f;
				Viewer.Rotate(VVector3.GetVec3(0, 180, 0), Space.World);
			}
			else if(prefabType == TYPE.BUILDING)
			{
				this.thisCamera.orthographicSize = 3.4f;
				m_cameraDepth.baseCameraDepth = CAMERA_DEPTH.OVER_UI_3D;

				Viewer.localPosition = VVector3.GetVec3( 0f, -1.3f, 20f);
				Viewer.rotation = Quaternion.Inverse( Quaternion.Euler( 45, -45, 0f));
				Viewer.localScale = Vector3.one * 0.9f;
			}
			
			m_cameraDepth.SetDepth();
		}

		/// <summary>
		/// Stores the widget and insets. It adds UI3DCameraTouchAction to the widget when touch is
		/// wanted, or destroys any existing one otherwise, then lays out the camera at once instead
		/// of waiting for Update.
		/// </summary>
		public void TargetUI( UIWidget widget, Rect gab, bool isUITouchAction = true)
		{
			m_target = widget;
			m_gab = gab;

			if(widget != null)
			{
				UI3DCameraTouchAction ct = widget.gameObject.GetComponent<UI3DCameraTouchAction>();
				
				if(isUITouchAction)
				{
					if( ct == null)
					{
						ct = widget.gameObject.AddComponent<UI3DCameraTouchAction>();
					}
				}
				else
				{
					MonoBehaviour.Destroy( ct);
				}
			}
			
			SetCamera();
		}

		/// <summary>
		/// Maps the widget's area to the camera's normalized viewport rect (0..1 from the
		/// lower-left). With no target, a disabled camera or no current NGUI camera it returns
		/// early and keeps the previous rect.
		/// </summary>
		private void SetCamera()
		{
			if( m_target == null)
			{
				return;
			}
			
			if( thisCamera.enabled == false)
			{
				return;
			}
			
			if( UICamera.currentCamera == null)
			{
				return;
			}
			
			TestObject.transform.position = m_target.transform.position;
			TestObject.transform.rotation = m_target.transform.rotation;
			
			// Dividing by the parent's scale turns the widget's world scale into a local scale
			// under the UIManager, so the widget size comes out in virtual UI units. Negative axes
			// are clamped to 0.
			Vector3 scale = m_target.transform.lossyScale;
			scale.x /= TestObject.transform.parent.localScale.x;
			scale.y /= TestObject.transform.parent.localScale.y;
			scale.z /= TestObject.transform.parent.localScale.z;
			
			if(scale.x < 0)
			{
				scale.x = 0;
			}
			if(scale.y < 0)
			{
				scale.y = 0;
			}
			if(scale.z < 0)
			{
				scale.z = 0;
			}
			
			TestObject.transform.localScale = scale;
			
			Vector2 size = m_target.localSize;
			size.x *= TestObject.transform.localScale.x;
			size.y *= TestObject.transform.localScale.y;
			
			float wManual = uiRoot.manualWidth;
			float hManual = uiRoot.manualHeight;
			float wScreen = Screen.width;
			
			float screenW = UICamera.currentCamera.pixelWidth;
			float screenH = UICamera.currentCamera.pixelHeight;
			
			float wRect = 0;
			float hRect = 0;
			
			// wRect and hRect are the UIRoot's virtual screen size. With fitWidth, the width is
			// manualWidth and the height follows the aspect: manualWidth 1280 on a 1920x1080
			// camera gives 1280x720. Otherwise the height is manualHeight and the width follows.
			if( uiRoot.fitWidth == true)
			{
				wRect = (screenW * wManual) / screenW;
				hRect = (screenH * wManual) / screenW;
			}
			else
			{
				wRect = (screenW * hManual) / screenH;
				hRect = (screenH * hManual) / screenH;
			}
			
			// Adding half the virtual size moves the origin from the centre to the lower-left
			// corner. Subtracting half the widget size gives the widget's lower-left edge when its
			// pivot is centred.
			Vector3 worldPos = TestObject.transform.localPosition;
			worldPos.x += wRect / 2 - size.x/2 + m_gab.x;
			worldPos.y += hRect / 2 - size.y/2 + m_gab.y;
			
			// Worked example in the 1280x720 space, with a 400x300 widget at local (0,0) and zero
			// insets: x = 640 - 200 = 440, so xPos = 0.344; yPos = 210/720 = 0.292; wPos =
			// 400/1280 = 0.3125; hPos = 300/720 = 0.417.
			float xPos = worldPos.x / wRect;
			float yPos = worldPos.y / hRect;
			float wPos = (size.x - m_gab.x - m_gab.width) / wRect;
			float hPos = (size.y - m_gab.y - m_gab.height) / hRect;
			float under;
			float over;
			
			// A left or bottom overflow is cut from the size and the start is pinned at 0. A right
			// or top overflow moves half of its amount from the size into the start position.
			if(xPos < 0)
			{
				under = xPos * -1;
				xPos = 0;
				wPos -= under;
			}
			
			if(wPos + xPos > 1)
			{
				over = wPos + xPos - 1;
				wPos -= over / 2;
				xPos += over / 2;
			}
			
			if(yPos < 0)
			{
				under = yPos * -1;
				yPos = 0;
				hPos -= under;
			}
			
			if(hPos + yPos > 1)
			{
				over = hPos + yPos - 1;
				hPos -= over / 2;
				yPos += over / 2;
			}

			// The final clamp keeps every rect component non-negative.
			Rect rect = thisCamera.rect;
			rect.x = Mathf.Max( 0, xPos);
			rect.y = Mathf.Max( 0, yPos);
			rect.width = Mathf.Max( 0, wPos);
			rect.height = Mathf.Max( 0, hPos);

			thisCamera.rect = rect;
		}
		/// <summary>
		/// Ignored when the slot is empty, or during PlayAnimation's 0.1 s start delay unless force
		/// is set. StopAllCoroutines halts every coroutine on this component, including a load or
		/// deck setup still running.
		/// </summary>
		public void SetAnimation( Global.UNIT_ANIMATION_CLIP animClip, bool isPlaySound, bool force = false, int index = 0)
		{
			if(m_prefabTrans[index] == null)
			{
				return;
			}
			if(playAnimation && !force)
			{
				return;
			}
			
			playAnimation = false;
			StopAllCoroutines();
			
			StartCoroutine( PlayAnimation( animClip, isPlaySound, force, index));
		}

		/// <summary>
		/// True only from PlayAnimation's start until its clip is cross-faded, that is, during the
		/// 0.1 s delay.
		/// </summary>
		private bool playAnimation = false;

		IEnumerator PlayAnimation(Global.UNIT_ANIMATION_CLIP animClip, bool isPlaySound, bool force = false, int index = 0)
		{
			playAnimation = true;
			yield return YieldInsturctionCache.WaitForSeconds( 0.1f);
			
			AvatarAnimationHandler animHandler = m_prefabTrans[index].GetComponentInChildren< AvatarAnimationHandler>();
			
			if( isPlaySound)
			{
                var stateEffect = m_prefabTrans[index].GetComponent<StateEffect>();
                if (stateEffect != null)
                {
					SFXData[] sfxList = null;
					// Picks the sound list by clip: Hit, Death, Opening (select sounds) and
					// Attack, which falls back to melee hit sounds when it has none. Any other
					// clip leaves the list null, so PlaySFX does nothing.
					switch (animClip)
					{
					case UNIT_ANIMATION_CLIP.Hit:
						sfxList = stateEffect.hitSounds;
						break;
					case UNIT_ANIMATION_CLIP.Death:
						sfxList = stateEffect.deathSounds;
						break;
					default:
						switch (animClip)
						{
						case UNIT_ANIMATION_CLIP.Opening:
							sfxList = stateEffect.selectSounds;
							break;
						case UNIT_ANIMATION_CLIP.Attack:
							sfxList = stateEffect.attackSounds;
							if (sfxList == null || sfxList.Length == 0)
							{
								sfxList = stateEffect.meleehitSounds;
							}
							break;
						}
						break;
					}
					PlaySFX(sfxList);
                }
			}
			
			animHandler.CrossFade( animClip, 0.1f, force);
			float animTime = animHandler.GetPlayTime( animClip);
			
			// Cleared as soon as the clip starts, so later non-forced requests can interrupt it.
			playAnimation = false;

			// Every clip except Opening is followed by Idle one second after it ends. Idle is not
			// Opening either, so Idle is restarted after each of its own runs.
			if(animClip != UNIT_ANIMATION_CLIP.Opening)
			{
				yield return YieldInsturctionCache.WaitForSeconds(animTime + 1f);
				
				SetAnimation(UNIT_ANIMATION_CLIP.Idle, false);
			}
		}

		/// <summary>
		/// Entries with a cappedID use SoundManager's capped playback; the others play directly.
		/// </summary>
		private void PlaySFX(SFXData[] arSFX)
		{
			if (arSFX == null)
				return;
			
			for (int i = 0; i < arSFX.Length; i++)
			{
				if (string.IsNullOrEmpty(arSFX[i].cappedID))
				{
					SoundManager.PlaySFX(arSFX[i].audioClipName);
				}
				else
				{
					SoundManager.PlayCappedSFX(arSFX[i].audioClipName, arSFX[i].cappedID);
				}
			}
		}

		/// <summary>
		/// Rotates the slot's object by Euler angles in its own local space, and ignores an empty
		/// slot; UI3DCameraTouchAction calls this on drag.
		/// </summary>
		public void SetRotate(float xAngle, float yAngle, float zAngle, int index = 0)
		{
			if( m_prefabTrans[index] == null)
			{
				return;
			}
			
			m_prefabTrans[index].Rotate(xAngle, yAngle, zAngle);
		}
		
		/// <summary>
		/// Resets the object to the Viewer's origin and moves its whole hierarchy to the 3DUI layer
		/// so this camera draws it. For buildings it also shows or hides a child named Ground.
		/// </summary>
		void SetPrefabTrans(TYPE prefabType, int index = 0, bool ground_view = true)
		{
			if( m_prefabTrans[index] != null)
			{
				if(prefabType == TYPE.BUILDING)
				{
					Transform ground = m_prefabTrans[index].FindChild( "Ground");
					if(ground != null)
					{
						ground.gameObject.SetActive(ground_view);
					}
				}
				m_prefabTrans[index].localRotation = Quaternion.identity;
				m_prefabTrans[index].localPosition = Vector3.zero;
				
				GlobalFunction.RecursiveSetLayer( m_prefabTrans[index], LayerMask.NameToLayer("3DUI"));
			}
		}
		
		/// <summary>
		/// Set false when Load(TYPE) starts. Set true when it finishes, or when a building load
		/// with isOnly completes.
		/// </summary>
		bool m_isLoadPool = false;

		/// <summary>
		/// If the slot already holds this prefab name, it only reapplies view settings and shows
		/// the prefab while the camera is off. Otherwise it despawns the old object and spawns the
		/// new one. A null spawn means the pool lacks the prefab, so it is loaded behind the busy
		/// indicator and spawned again. The avatar Attack and the building sprite animation run
		/// only on that load path.
		/// </summary>
		IEnumerator SetPrefab(TYPE prefabType, string prefabName, int index = 0, bool ground_view = true, bool isDeck = false, string buildingAnimName = null)
		{
			if(m_prefabTrans[index] != null && m_prefabName[index] == prefabName)
			{
				if(thisCamera.enabled.Equals(false))
				{
					SetViewOption(prefabType);
					SetPrefabTrans(prefabType, ground_view: ground_view);
					SetEnable(true);
					Viewer.gameObject.SetActive(true);
				}
			}
			else
			{
				m_prefabType = prefabType;
				m_prefabName[index] = prefabName;
				
				if(m_prefabTrans[index] != null)
				{
					Vector3 viewerScale = Viewer.localScale;
					Viewer.localScale = Vector3.one;
					
					Despawn(m_prefabTrans[index]);
					
					Viewer.localScale = viewerScale;
				}

				SetViewOption(m_prefabType);

				// Reparenting keeps world scale, so with the Viewer at scale one the spawned
				// object's local scale equals its world scale. Restoring the Viewer's scale
				// afterwards then scales the object along with the Viewer.
				Vector3 viewerS = Viewer.localScale;
				Viewer.localScale = Vector3.one;
				m_prefabTrans[index] = Spawn( m_prefabName[index], Viewer);
				if(m_prefabTrans[index] == null)
				{
					SingletonBase<UIManager>.Instance.ShowIndicator(true);
					yield return Load(m_prefabType, m_prefabName[index]);

					m_prefabTrans[index] = Spawn(m_prefabName[index], Viewer);
					SingletonBase<UIManager>.Instance.ShowIndicator(false);

					if (m_prefabType == TYPE.AVATAR)
					{
						SetAnimation(UNIT_ANIMATION_CLIP.Attack, true);
					}
					else if (m_prefabType == TYPE.BUILDING)
					{
						if (!string.IsNullOrEmpty(buildingAnimName))
						{
							ObjectBuilding obj = m_prefabTrans[index].GetComponent<ObjectBuilding>();
							if (obj != null)
							{
								obj.SetSpriteAnim(buildingAnimName);
							}
						}

						// In the Windows editor, a ReApplyShaders component is added once per
						// instance.
						if (Application.platform == RuntimePlatform.WindowsEditor &&
							m_prefabTrans[index] != null)
						{
							ReApplyShaders ras = m_prefabTrans[index].GetComponent<ReApplyShaders>();
							if ( ras == null)
							{
								m_prefabTrans[index].gameObject.AddComponent<ReApplyShaders>();
							}
						}
					}
				}
				Viewer.localScale = viewerS;

				SetPrefabTrans(m_prefabType, index, ground_view);
				SetEnable(true);
				
				// Deck loads leave showing the Viewer to ViewDeckPrefab, after every slot is
				// positioned.
				if(!isDeck)
				{
					Viewer.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Despawns and empties every slot, with the Viewer at unit scale for the same reason as in
		/// SetPrefab.
		/// </summary>
		void ClearPrefab()
		{
			Vector3 viewerScale = Viewer.localScale;
			Viewer.localScale = Vector3.one;

			for (int i = 0; i < m_prefabTrans.Length; i++)
			{
				if (m_prefabTrans[i] != null)
				{
					Despawn(m_prefabTrans[i]);
					m_prefabTrans[i] = null;
				}
			}
			
			Viewer.localScale = viewerScale;
		}
		
		/// <summary>
		/// Preloads every avatar or minion prefab listed in the unit table, one at a time, behind
		/// the busy indicator; BUILDING loads nothing.
		/// </summary>
		IEnumerator Load(TYPE loadResourceType)
		{
			m_isLoadPool = false;
			
			SingletonBase<UIManager>.Instance.ShowIndicator(true);
			
			if( loadResourceType == TYPE.AVATAR)
			{
				TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get< TableUnit>();
				string[] unitPrefab = tableUnit.GetPrefabArray(DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);

				for (int i = 0; i < unitPrefab.Length; i++)
				{
					yield return Load(loadResourceType, unitPrefab[i]);
				}
			}
			else if( loadResourceType == TYPE.MINION)
			{
				TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get< TableUnit>();
				string[] unitPrefab = tableUnit.GetPrefabArray(DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION);
				for (int i = 0; i < unitPrefab.Length; i++)
				{
					yield return Load(loadResourceType, unitPrefab[i]);
				}

			}
			else if( loadResourceType == TYPE.BUILDING)
			{
			}

			SingletonBase<UIManager>.Instance.ShowIndicator(false);
			m_isLoadPool = true;
		}

		/// <summary>
		/// Adds one prefab to the spawn pool. Patch data loads synchronously when it contains the
		/// name; otherwise Resources loads the prefab asynchronously and the request is polled once
		/// per frame.
		/// </summary>
		IEnumerator Load(TYPE loadResourceType, string prefabName, bool isOnly = false)
		{
			ResourceRequest request = null;
			{
				bool isDone = false;

				if( loadResourceType == TYPE.AVATAR || loadResourceType == TYPE.MINION)
				{
					if(GlobalBaseDontDestroy< PatchManager>.Instance.isContainKey(prefabName))
					{
						GameObject goPrefab = GlobalBaseDontDestroy< PatchManager>.Instance.Load_File_Sync<GameObject>(prefabName);
						goPrefab.name = prefabName;

						if( Application.platform == RuntimePlatform.WindowsEditor &&
							goPrefab.GetComponent<ReApplyShaders>() == null)
						{
							goPrefab.AddComponent<ReApplyShaders>();
						}

						PrefabPool pool = new PrefabPool(goPrefab.transform);
						GetSpawnPool().CreatePrefabPool(pool);
						yield return YieldInsturctionCache.WaitForEndOfFrame;
					}
					else
					{
						if( loadResourceType == TYPE.AVATAR || loadResourceType == TYPE.MINION)
						{
							request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UNIT, prefabName);
						}
						else if( loadResourceType == TYPE.BUILDING)
						{
							request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.BUILDING, prefabName);
						}

						if (request != null)
						{
							while (!request.isDone)
								yield return null;

							GameObject goPrefab = request.asset as GameObject;
							goPrefab.name = prefabName;

							PrefabPool pool = new PrefabPool(goPrefab.transform);
							GetSpawnPool().CreatePrefabPool(pool);
						}
					}
				}
				else if( loadResourceType == TYPE.BUILDING)
				{
					if(GlobalBaseDontDestroy< PatchManager>.Instance.isContainKey(prefabName))
					{
						GameObject goPrefab = GlobalBaseDontDestroy< PatchManager>.Instance.Load_File_Sync<GameObject>(prefabName);
						
						PrefabPool pool = new PrefabPool(goPrefab.transform);
						GetSpawnPool().CreatePrefabPool(pool);
						isDone = true;
						if(isOnly)
						{
							m_isLoadPool = true;
						}
					}
					else
					{
						request = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.BUILDING, prefabName);
						if (request != null)
						{
							while (!request.isDone)
							{
								yield return null;
							}

							GameObject goPrefab = request.asset as GameObject;
							goPrefab.name = prefabName;

							PrefabPool pool = new PrefabPool(goPrefab.transform);
							GetSpawnPool().CreatePrefabPool(pool);
							isDone = true;
							if(isOnly)
							{
								m_isLoadPool = true;
							}
						}
					}
				}
			}
			yield return null;
		}
		
		/// <summary>
		/// Despawns everything, then destroys the SpawnPool component; GetSpawnPool builds a fresh
		/// one on next use.
		/// </summary>
		void Unload()
		{
			SpawnPool spawnPool = GetSpawnPool();
			DespawnAll();
			DestroyImmediate( spawnPool);
		}
		
		Transform RequestSpawn( string prefab, Transform parent)
		{
			return Spawn( prefab, parent);
		}
		
		void ReturnSpawned( Transform tr)
		{
			Despawn( tr);
		}
		
		void Reset()
		{
			DespawnAll();
		}
		
		/// <summary>
		/// Only the last path segment names the pool entry, so "Unit/Hero" spawns "Hero". SetPrefab
		/// treats a null result as a prefab that still needs loading.
		/// </summary>
		Transform Spawn( string prefabName, Transform parent, string tag = null)
		{
			if( string.IsNullOrEmpty( prefabName))
			{
				return null;
			}
			
			//실제로 불러올 프리팹의 패쓰 (프리팹 이름만 있음)
			string resName = prefabName.Split('/')[prefabName.Split('/').Length-1];

			SpawnPool pool = GetSpawnPool();

			Transform tr = pool.Spawn(resName);
			
			if(tr != null)
			{
				tr.parent = parent;
				
				if( string.IsNullOrEmpty( tag) == false)
				{
					tr.tag = tag;
				}
			}
			
			return tr;
		}
		
		/// <summary>
		/// Objects the pool does not count as spawned are left alone. The others are despawned with
		/// this object's transform as their despawn parent.
		/// </summary>
		void Despawn( Transform spawned)
		{
			SpawnPool pool = GetSpawnPool();
			
			if(pool.IsSpawned( spawned) == false)
			{
				return;
			}
			
			pool.Despawn( spawned, base.transform);
		}
		
		/// <summary>
		/// For each prefab pool, despawns instances from the end down to index 1, then handles
		/// index 0 alone. If more than one instance is already despawned, it enables immediate
		/// culling down to one instance before the last despawn, and turns culling off afterwards.
		/// </summary>
		void DespawnAll()
		{
			SpawnPool pool = GetSpawnPool();
			
			foreach( KeyValuePair< string, PrefabPool> prefabPool in pool.prefabPools)
			{
				for( int idx = prefabPool.Value.spawned.Count - 1; idx > 0; idx--)
				{
					pool.Despawn( prefabPool.Value.spawned[idx], base.transform);
				}
				
				if(prefabPool.Value.spawned.Count == 1)
				{
					if(prefabPool.Value.despawned.Count > 1)
					{
						prefabPool.Value.cullAbove = 1;
						prefabPool.Value.cullDelay = 0;
						prefabPool.Value.cullDespawned = true;
						prefabPool.Value.cullMaxPerPass = prefabPool.Value.totalCount - 1;
					}
					
					pool.Despawn( prefabPool.Value.spawned[0], base.transform);
					prefabPool.Value.cullDespawned = false;
				}
			}
		}
		
		/// <summary>
		/// Uses the SpawnPool already on this object, or creates one named 3DUI here.
		/// </summary>
		private SpawnPool GetSpawnPool()
		{
			SpawnPool pool = base.GetComponent<SpawnPool>();
			if(pool == null)
			{
				pool = PoolManager.Pools.Create("3DUI", base.gameObject);

			}
			
			return pool;
		}
	}
}
