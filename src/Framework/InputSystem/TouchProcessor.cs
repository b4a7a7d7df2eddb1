/*
 * Turns raw touch events into a small gesture state machine held in mode, and forwards the results
 * by SendMessage to the touched object, the current selection or the main camera. The OnTouches
 * handlers start, advance and end gestures. Update polls the first active touch each frame to
 * promote a press into a long press or a drag. A tap ends in Selected, which picks a per-scene
 * selection routine that reads and rewrites the shared selectTarget. SetConstruct, SetMinigame and
 * SetStartSkill change how every path behaves, and ScreenToWorldPosition maps screen points onto
 * the world plane y = 0.
 */
using UnityEngine;
using System.Collections.Generic;
using TouchScript;

using JalroRio;
public class TouchProcessor : SingletonBase<TouchProcessor> {

	public enum MODE
	{
		NONE,
		PRESS,
		LONG_PRESS,
		DRAG,
		INSTANCE_DRAG,
		ZOOM
	};
	/// <summary>
	/// Current gesture. OnTouchesBegan sets it, Update promotes it, OnTouchesEnded mostly returns
	/// it to NONE, and Init or SetConstruct resets it.
	/// </summary>
	MODE mode;
	/// <summary>
	/// Set through SetConstruct. When true, Update skips the long-press and instant-drag checks,
	/// taps are not turned into selections, and a cancel does not reset state.
	/// </summary>
	bool isConstruct;
    /// <summary>
    /// Tag of objects that receive their own drag messages as INSTANCE_DRAG instead of going
    /// through the selection or the camera.
    /// </summary>
    public string InstantDragTag = "InstantDrag";
    /// <summary>
    /// Shared selection. It is the receiver of OnSelect, OnDragStart and OnDragEnd, and the
    /// selection routines below change it.
    /// </summary>
    public Transform selectTarget;
	/// <summary>
	/// A press held on an object with one of these tags becomes LONG_PRESS. A press on any other
	/// object becomes DRAG.
	/// </summary>
	public List<string>	longPressTargetTags = new List<string>();

	/// <summary>
	/// Seconds, counted in unscaled time, before a still press counts as a long press.
	/// </summary>
	public float longPressTime		= 0.5f;
	/// <summary>
	/// Seconds between repeated OnLongPress messages while a long press is held.
	/// </summary>
	public float longPressIntervalTime		= 0.1f;

	float pressElapsedTime;
	float longPressElapsedTime;
	/// <summary>
	/// Screen position where the press began. During DRAG it is updated on every move, so OnDragEnd
	/// receives the last dragged point.
	/// </summary>
	public Vector2 pressPosition { get; set; }
	/// <summary>
	/// Screen-space distance a press must travel from pressPosition to become a drag.
	/// </summary>
	const float	dragThreshold		= 20f;
	
	/// <summary>
	/// Minigame mode clears the selection around touches and routes presses through Pressed.
	/// </summary>
	bool isMinigame;
    /// <summary>
    /// While true, Update returns at once, so no press is promoted. The touch event handlers still
    /// run.
    /// </summary>
    bool isStartSkill;

    private Camera mainCamera;

    void Awake()
    {
        Init();
    }
    /// <summary>
    /// Returns every flag and the selection to idle and caches Camera.main. This also clears the
    /// minigame and start-skill flags, so a cancelled touch turns them off as well.
    /// </summary>
    public void Init()
    {
		mode 			= MODE.NONE;
		isConstruct 	= false;
		isMinigame		= false;
        isStartSkill    = false;
        selectTarget = null;
        mainCamera = Camera.main;
    }
    /// <summary>
    /// Update
    /// </summary>
    void Update() {

        if (isStartSkill)
        {
            return;
        }

		// Normal play. The else branch further down handles construct mode, where only the drag
		// check applies.
		if (false == isConstruct)
		{

			if (mode == TouchProcessor.MODE.PRESS)
			{
				// With no finger down there is nothing to measure, so the gesture stays as it is
				// until the touch events arrive.
				if (TouchManagerInstance.Instance.ActiveTouches.Count <=0 )
				{
					return;
				}
				
				var touchPoint = TouchManagerInstance.Instance.ActiveTouches[0];

				// Unscaled time keeps the long press working while Time.timeScale is 0.
				pressElapsedTime += Time.unscaledDeltaTime;

				//long press check
				if (pressElapsedTime >= longPressTime && touchPoint.Target != null)
				{
					// With a held target: a listed tag makes it a long press. Any other target is
					// selected if it was not already, and then a drag starts on the selection.
					bool isCheck = false;
					for (int i = 0; i < longPressTargetTags.Count; i++)
					{
						if (string.Compare(touchPoint.Target.tag, longPressTargetTags[i]) == 0)
						{
							isCheck = true;
							mode 	= MODE.LONG_PRESS;
							longPressElapsedTime = 0f;
							
							touchPoint.Target.SendMessage("OnLongPress", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);
							break;
						}
					}

					// When the target is null the press stays PRESS, and only the distance check
					// below can change it.
					if (isCheck == false)
					{
						mode 	= MODE.DRAG;
						if (selectTarget != touchPoint.Target)
						{
							Selected(touchPoint.Target, ScreenToWorldPosition(touchPoint.Position));
						}
						if ( selectTarget != null)
						{
							selectTarget.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);
						}
					}					
				}

				// drag check
				if ( mode == TouchProcessor.MODE.PRESS )
				{
					// Example: a press at (100,100) that is now at (112,116) is 20 units away,
					// which meets the threshold and starts a drag.
					Vector2 temp = pressPosition - touchPoint.Position;
					if ( temp.magnitude >= dragThreshold )
					{
						mode 	= MODE.DRAG;

						if (isMinigame == true)
						{
							Selected(null, VVector3.GetVec3(0, 0, 0));
						}
						// Priority: the selected object if the finger is on it, then an
						// InstantDrag-tagged target, and otherwise the camera, for panning.
						if (null != selectTarget && selectTarget == touchPoint.Target)
						{	
							selectTarget.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);	
						}
						else if (null != touchPoint.Target && string.Compare(touchPoint.Target.tag, InstantDragTag) == 0 )
						{
							mode	= MODE.INSTANCE_DRAG;
							touchPoint.Target.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);	
						}
						else
						{
							mainCamera.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);
						}
						
					}	
				}
			}
			else if (mode == TouchProcessor.MODE.LONG_PRESS)
			{
				if (TouchManagerInstance.Instance.ActiveTouches.Count <=0 )
				{
					return;
				}
				
				var touchPoint = TouchManagerInstance.Instance.ActiveTouches[0];

				// The timer is set back to zero rather than reduced by the interval, so any
				// overshoot is dropped. With a 0.1 interval, repeats fire about ten times a
				// second.
				longPressElapsedTime += Time.unscaledDeltaTime;
				if (longPressElapsedTime >= longPressIntervalTime)
				{
					longPressElapsedTime = 0f;
					if (touchPoint.Target != null)
					{
						touchPoint.Target.SendMessage("OnLongPress", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);
					}

					// The tap-screen notification is repeated together with each long-press tick,
					// even when the target is null.
					UIManager.Instance.OnTabScreen(touchPoint.Target, ScreenToWorldPosition(touchPoint.Position));
				}
			}	
		}
		else
		{
			// Construct mode: the selection is the object passed to SetConstruct. A drag moves it
			// when the finger is on it, and pans the camera otherwise.
			if (mode == TouchProcessor.MODE.PRESS)
			{
				if (TouchManagerInstance.Instance.ActiveTouches.Count <=0 )
				{
					return;
				}
				
				var touchPoint = TouchManagerInstance.Instance.ActiveTouches[0];
				
				if ( mode == TouchProcessor.MODE.PRESS )
				{
					Vector2 temp = pressPosition - touchPoint.Position;
					if ( temp.magnitude >= dragThreshold )
					{
						mode 	= MODE.DRAG;
						
						if (null != selectTarget && selectTarget == touchPoint.Target)
						{	
							selectTarget.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);	
						}
						else
						{
							mainCamera.SendMessage("OnDragStart", ScreenToWorldPosition(touchPoint.Position), SendMessageOptions.DontRequireReceiver);
						}
					}	
				}
			}

		}

	}


	/// <summary>
	/// Entry point for new touches. A second finger can turn the gesture into a zoom. A single
	/// finger starts a PRESS.
	/// </summary>
	public void OnTouchesBegan(List<TouchPoint> Touches)
	{
		// zoom check
		if ( TouchManagerInstance.Instance.NumberOfTouches > 1 )
		{
			// When the newly added second finger lands on UI, the method returns early. This also
			// skips the minigame handling at the end.
			if ( SingletonBase<UIManager>.Instance.IsTouchUI(TouchManagerInstance.Instance.ActiveTouches[1].Position.x, 
			                                                 TouchManagerInstance.Instance.ActiveTouches[1].Position.y) ) 
				return;

			// A zoom may not interrupt a long press, an instant drag, or a drag that is moving a
			// selected object.
			if ( mode == TouchProcessor.MODE.NONE || 
			     mode == TouchProcessor.MODE.PRESS ||
			     (mode == TouchProcessor.MODE.DRAG && selectTarget == null) )
				mode = TouchProcessor.MODE.ZOOM;
		}
		else
		{
			// A touch that starts on UI does not begin a world gesture, and mode is left
			// unchanged.
			if ( SingletonBase<UIManager>.Instance.IsTouchUI(TouchManagerInstance.Instance.ActiveTouches[0].Position.x, 
			                                                 TouchManagerInstance.Instance.ActiveTouches[0].Position.y) ) 
				return;

			// Resets the long-press timer and records the start point that Update measures the
			// drag distance from.
			mode = TouchProcessor.MODE.PRESS;
			
			pressElapsedTime	= 0f;
			pressPosition 		= Touches[0].Position;
		}

		// In a minigame, a press goes through Pressed. A zoom or any other mode clears the
		// selection instead.
		if (isMinigame == true)
		{
			if (mode == TouchProcessor.MODE.PRESS)
			{
				var touchPoint = TouchManagerInstance.Instance.ActiveTouches[0];
				Pressed(touchPoint.Target, ScreenToWorldPosition(touchPoint.Position));
			}
			else
			{
				Selected(null, VVector3.GetVec3(0, 0, 0));
			}	
		}
	}
	
	/// <summary>
	/// Sends continuous updates for the gesture that Update or OnTouchesBegan chose. NONE, PRESS
	/// and LONG_PRESS ignore movement here.
	/// </summary>
	public void OnTouchesMoved(List<TouchPoint> Touches)
	{
		switch (mode)
		{
		case MODE.DRAG: //one finger
			if (TouchManagerInstance.Instance.NumberOfTouches > 1 ){
				return;
			}
			// Stored so that OnTouchesEnded can report the final drag point.
			pressPosition = Touches[0].Position;
			if (selectTarget != null && selectTarget == Touches[0].Target) {
				selectTarget.SendMessage ("OnDragUpdate", ScreenToWorldPosition (Touches [0].Position), SendMessageOptions.DontRequireReceiver);
			} else {
				mainCamera.SendMessage("OnDragUpdate", ScreenToWorldPosition(Touches[0].Position), SendMessageOptions.DontRequireReceiver);
			}

			break;

		case MODE.INSTANCE_DRAG:
			if (TouchManagerInstance.Instance.NumberOfTouches > 1 ){
				return;
			}
			if (Touches[0].Target != null && string.Compare(Touches[0].Target.tag,InstantDragTag) == 0 )
			{
				Touches[0].Target.SendMessage("OnDragUpdate", ScreenToWorldPosition(Touches[0].Position), SendMessageOptions.DontRequireReceiver);
			}
			break;
		case MODE.ZOOM: //zoom , 2 fingers

			// Change in distance between the first two fingers since the previous frame. Example:
			// fingers that were 200 apart and are now 230 apart send OnZoom(30), and a negative
			// value means pinching in.
			float distance 			= ( TouchManagerInstance.Instance.ActiveTouches[0].Position - TouchManagerInstance.Instance.ActiveTouches[1].Position).magnitude;
			float prevDistance 	= (TouchManagerInstance.Instance.ActiveTouches[0].PreviousPosition - TouchManagerInstance.Instance.ActiveTouches[1].PreviousPosition).magnitude;
			
			mainCamera.SendMessage("OnZoom", distance - prevDistance, SendMessageOptions.DontRequireReceiver);

			break;
		}
	}
	
	/// <summary>
	/// Finishes the gesture. Only a PRESS that never became a drag or long press counts as a tap.
	/// </summary>
	public void OnTouchesEnded(List<TouchPoint> Touches)
	{
		switch (mode)
		{
		case MODE.NONE:
			break;

		case MODE.PRESS:
			if(isConstruct == false)
			{
				// Selection runs first, so OnTabScreen receives the selectTarget as it stands
				// after this tap, not the raw touch target.
				Selected(Touches[0].Target, ScreenToWorldPosition(Touches[0].Position));

				UIManager.Instance.OnTabScreen(selectTarget, ScreenToWorldPosition(Touches[0].Position));
			}

			mode = TouchProcessor.MODE.NONE;
			break;
			
		case MODE.LONG_PRESS:
			mode = TouchProcessor.MODE.NONE;
			break;
			
		case MODE.DRAG:
			if (null != selectTarget && selectTarget == Touches[0].Target)
			{
				selectTarget.SendMessage("OnDragEnd", 	ScreenToWorldPosition(pressPosition), SendMessageOptions.DontRequireReceiver);
			}

			// While other fingers remain down, the mode stays DRAG.
			if (TouchManagerInstance.Instance.NumberOfTouches <= 0)
			{
				mode = TouchProcessor.MODE.NONE;
			}
			break;

		// When more than one finger is down, mode is kept, and the drag continues with the
		// remaining finger.
		case MODE.INSTANCE_DRAG:
			if (TouchManagerInstance.Instance.NumberOfTouches > 1 ){
				break;
			}
			if (Touches[0].Target != null && string.Compare(Touches[0].Target.tag, InstantDragTag) == 0)
			{
				Touches[0].Target.SendMessage("OnDragEnd", 	ScreenToWorldPosition(pressPosition), SendMessageOptions.DontRequireReceiver);
			}	
			mode = TouchProcessor.MODE.NONE;

			break;

		case MODE.ZOOM:
			// Lifting one finger of a pinch falls back to PRESS. The press timer and start
			// position are not reset, so they still hold the values from the first touch.
			mode = TouchProcessor.MODE.PRESS;
			break;
		}

		// Runs after every case, so a minigame never keeps a selection past the end of a touch.
		if (isMinigame == true)
		{
			Selected(null, VVector3.GetVec3(0, 0, 0));
		}
	}
	
	/// <summary>
	/// Resets everything through Init, except in construct mode, where the construct selection and
	/// flag must survive.
	/// </summary>
	public void OnTouchesCancelled(List<TouchPoint> Touches)
	{
		if(isConstruct == false)
		{
			Init();
		}				
	}

	#region Direct
	public Vector3	WorldToScreenPoint( Vector3 position )
	{
		return mainCamera.WorldToScreenPoint( position );
	}
	
	/// <summary>
	/// Projects a screen point onto the world plane y = 0. The camera's forward or ray direction
	/// must have a non-zero y.
	/// </summary>
	public Vector3 ScreenToWorldPosition( Vector2 screenPosition )
	{
		Vector3 pos		= Vector3.zero;

		// Orthographic: unproject at the camera plane, then slide along the view direction until y
		// becomes 0.
		if ( mainCamera.orthographic )
		{
			Vector3	temp	= mainCamera.ScreenToWorldPoint( screenPosition );
			float distance 	= (-temp.y) / mainCamera.transform.forward.y;
			pos				= temp + mainCamera.transform.forward * distance;
		}
		else
		{
			// Perspective: take a point one unit in front of the camera and follow the camera ray
			// down to y = 0. Example: with the camera at y = 10 and dir.y = 0.5, distance is 20,
			// and moving 20 along -dir lands at y = 0.
			Vector3 temp	= mainCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 1f));
			Vector3 dir		= (mainCamera.transform.position - temp).normalized;
			float distance  = (mainCamera.transform.position.y / dir.y);
			
			pos 			= mainCamera.transform.position - dir * distance;
		}
		return pos;
	}

	/// <summary>
	/// Applies a tap or clear to the selection. A null target means deselect.
	/// </summary>
	public void Selected(Transform touchTarget, Vector3 touchPoint)
	{
        // During the tutorial, the tutorial manager decides whether this touch, given as a
        // building or null, is allowed. A refused touch changes nothing.
        if (GlobalFunction.IsTutorial)
        {
            ObjectBuilding building = null;
            if(touchTarget != null)
                building = touchTarget.GetComponent<ObjectBuilding>();

            if (!UITutorialManager.ClickBLDG(building))
            {
                return;
            }
        }

        // LOBBY, OTHER_USER and BATTLE have their own routines. Every other scene goes to
        // BattleSelected.
        if ( GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY )
		{	
			LobbySelected(touchTarget, touchPoint);
		}
        else if (GameMain.Instance.CurrentScene == GameMain.SCENE.OTHER_USER)
        {
            OtherLobbySelected(touchTarget, touchPoint);
        }
        else if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE)
        {
            BattleScene(touchTarget, touchPoint);
        }
		else
		{
			BattleSelected(touchTarget, touchPoint);
		}
	}

	/// <summary>
	/// Own-base selection. Buildings and blocks toggle on repeated taps. Other objects are selected
	/// and hand off to their parent's Sample_Unit.
	/// </summary>
	void LobbySelected(Transform touchTarget, Vector3 touchPoint)
	{
		if ( null == touchTarget )
		{
			if (selectTarget)
			{
                selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            }
			
			// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
			UILobbyDetail_Manager mng1 = SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>();
			
			if (mng1 != null && mng1.DetailOn)
			{
				UILobbyDetail_Manager.instance.OnClear();
			}
			
			selectTarget = null;
		}
		else
		{
			ObjectBase objectBase = touchTarget.GetComponent<ObjectBase>();

			if ( objectBase is ObjectBuilding )
			{
				ObjectBuilding building = (objectBase as ObjectBuilding);

				// OnGather only runs when a gather is showing. If it collects on an unselected
				// building, the old selection is cleared and the building is not selected. If it
				// collects on the already selected building, nothing else happens.
				if ( building.IsShowGather() && false != building.OnGather() )
				{
					if ( touchTarget != selectTarget )
					{
						if (selectTarget)
						{
                            selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                        }

						// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
						if (SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().DetailOn)
						{
							UILobbyDetail_Manager.instance.OnClear();
						}

						selectTarget = null;
						
						return;
					}
				}
				else
				{
					// Toggle rule: a different object replaces the selection, and tapping the same
					// one again deselects it and closes the detail panel.
					if ( touchTarget != selectTarget )
					{
						if ( selectTarget )
						{
                            selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                        }
						
						selectTarget = touchTarget;
						
						selectTarget.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						if (selectTarget) {
							selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
						}
						// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
						if (SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().DetailOn)
						{
							UILobbyDetail_Manager.instance.OnClear();
						}						

						selectTarget = null;
					}					
				}		
			}
			else if ( objectBase is ObjectBlock )
			{
				// Blocks follow the same toggle as buildings without the gather step. The detail
				// panel is closed only on deselect.
				ObjectBlock	block = (objectBase as ObjectBlock);
				
				if ( touchTarget != selectTarget )
				{
					if ( selectTarget )
					{
						selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					}
					
					selectTarget = touchTarget;
	
                    selectTarget.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                }
				else
				{
					if (selectTarget)
					{
                        selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                    }
					// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
					if (SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().DetailOn)
					{
						UILobbyDetail_Manager.instance.OnClear();
					}					
					selectTarget = null;
				}
			}
			else
			{
				// For any other object, selectTarget ends up null even though the touched object
				// received OnSelect true. A later tap on the same object therefore selects it
				// again rather than toggling.
				if (selectTarget)
				{
					selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					selectTarget = null;
				}
				touchTarget.SendMessage("OnSelect" , true, SendMessageOptions.DontRequireReceiver);
				
				// The unit component is looked up on the parent of the touched transform.
				Sample_Unit _Unit = touchTarget.parent.GetComponent<Sample_Unit>();

				// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
				if (SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>().DetailOn)
				{
					UILobbyDetail_Manager.instance.OnClear();
				}
				
				if (_Unit != null)
				{
					_Unit.onClicked_AvatarTown();					
				}
				
			}
		}
	}
	
	/// <summary>
	/// Visiting another player's base. Tapping empty space or a block clears the selection. A
	/// building can only be gathered, or deselected in a minigame.
	/// </summary>
	void OtherLobbySelected(Transform touchTarget, Vector3 touchPoint)
	{
		if (null == touchTarget || null != touchTarget.GetComponent<ObjectBlock>() ) 
		{
			if (selectTarget) {
				selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			
			// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
			UILobbyDetail_Manager	mng1 = SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>();
			
			if ( mng1 != null && mng1.DetailOn) {
				UILobbyDetail_Manager.instance.OnClear();
			}
			
			selectTarget = null;
		}
		else
		{
			// Targets that are neither a block nor a building leave the selection unchanged.
			ObjectBuilding building = touchTarget.GetComponent<ObjectBuilding>();
			if (null != building)
			{
                if (isMinigame)
                {
                    if (selectTarget)
                    {
                        selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                    }
					selectTarget = null; 
                }
                else if (building.IsShowGather())
                {
                    touchTarget.SendMessage("OnGather", SendMessageOptions.DontRequireReceiver);
                }
            }
		}
	}

	//배틀에서는 모든 오브젝트가 터치 가능 하기때문에 selectTarget을 바로 인식 시킨다. 
	//두 번 이상 표시할 경우 꼬이기때문에 강제로 설정한 뒤 OnSelect 선택 하게끔 한다. 
	void BattleScene(Transform touchTarget, Vector3 touchPoint)
	{
		// Even an unchanged target is set again and receives OnSelect false. A null touch clears
		// the selection without sending a message.
		if (selectTarget != touchTarget)
        {
            selectTarget = touchTarget;
        }

		if (selectTarget)
		{
            selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        }
	}

	/// <summary>
	/// Selection for scenes not handled above. The old selection is always told OnSelect false
	/// before the new target is examined.
	/// </summary>
	void BattleSelected(Transform touchTarget, Vector3 touchPoint)
	{
		if (selectTarget)
		{
            selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        }
		
		if(touchTarget == null || touchTarget.GetComponent<ObjectBlock>() != null)
		{
            if (selectTarget)
            {
                selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            }

            // Lobby Detail 이 On 상태할 경우 강제로 꺼준다. ( 로비 에서 일때만 )
            if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
            {
                UILobbyDetail_Manager mng1 = SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>();
                if (mng1.DetailOn)
                {
                    UILobbyDetail_Manager.instance.OnClear();
                }
            }

            selectTarget = null;
		}
		else
        {
            // A repeated tap deselects, except on a "SpawnArea" object, which stays selected
            // across taps.
            if ((selectTarget != touchTarget))
            {
                selectTarget = touchTarget;
            }
            else
            {
                if (string.Compare(touchTarget.tag, "SpawnArea") != 0)
                    selectTarget = null;
            }
        }

		if (selectTarget != null)
		{
			ObjectBuilding building = selectTarget.GetComponent<ObjectBuilding>();

			// A building with a pending gather collects instead of being selected, and the
			// selection is dropped right away.
			if (null != building && building.IsShowGather())
			{
				selectTarget.SendMessage("OnGather", SendMessageOptions.DontRequireReceiver);
				selectTarget = null;
			}
			else
			{
				selectTarget.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);

                Sample_Unit _Unit = selectTarget.parent.GetComponent<Sample_Unit>();

                if (_Unit != null && GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
                {
                    _Unit.onClicked_AvatarTown();
                    selectTarget = null;
                }
            }
		}

	}

	/// <summary>
	/// Press-time counterpart of Selected, called from OnTouchesBegan only in a minigame. Only the
	/// OTHER_USER scene reacts.
	/// </summary>
	public void Pressed(Transform touchTarget, Vector3 touchPoint)
	{
		if ( GameMain.Instance.CurrentScene == GameMain.SCENE.OTHER_USER )
		{	
			OtherLobbyPressed(touchTarget, touchPoint);
		}
	}
	
	/// <summary>
	/// In another player's base, a press in a minigame selects a building at once and sends it
	/// OnPress. A press on empty space or a non-building clears the selection.
	/// </summary>
	void OtherLobbyPressed(Transform touchTarget, Vector3 touchPoint)
	{
		if (null == touchTarget) 
		{
			if (selectTarget) {
				selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			
			// Lobby Detail 이 On 상태할 경우 강제로 꺼준다.
			UILobbyDetail_Manager	mng1 = SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>();
			
			if ( mng1 != null && mng1.DetailOn) {
				UILobbyDetail_Manager.instance.OnClear();
			}
			
			selectTarget = null;
		}
		else
		{
			ObjectBuilding building = touchTarget.GetComponent<ObjectBuilding>();
			if (null != building)
			{
                // Outside a minigame, pressing a building leaves the selection untouched.
                if (isMinigame)
                {
                    if (building != selectTarget)
                    {
                        if (selectTarget)
                        {
                            selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                        }
                    }

                    selectTarget = touchTarget;
                    selectTarget.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                }
			}
            else
            {
                if (selectTarget)
                {
                    selectTarget.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
                }
                selectTarget = null;
            }
		}
	}


	#endregion


	#region Set

	/// <summary>
	/// Entering or leaving construct mode cancels any gesture in progress. The optional transform
	/// becomes the object that construct-mode drags move.
	/// </summary>
	public void SetConstruct(bool value, Transform trTarget = null )
	{
		mode 			= MODE.NONE;
		isConstruct 	= value;		
		selectTarget = trTarget;

	}
	
	public void SetMinigame(bool value)
	{
		isMinigame			= value;
	}

    public void SetStartSkill(bool value)
    {
        isStartSkill = value;
    }
	#endregion
}
