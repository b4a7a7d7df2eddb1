/*
 * Drives a skill button through a state machine. A press enters START; holding and moving the
 * pointer aims a marker (lookPoint) and an avatar-owned Drag_Bullet in DRAG; releasing fires in
 * SHOOT, or in ALL_SHOOT for buttons that skip aiming; firing or cancelling returns to READY. Its
 * owner must call PressedUpdate each frame, and during record playback it only redraws the aim
 * placed by the RecordEvent_ methods. The skill slot comes from the GameObject name: a name
 * containing "0" is slot 0, otherwise one containing "1" is slot 1, and BulletManager hit lists
 * are keyed by slot plus one. Battle clicks, cancels and shots are logged for replay.
 */
using UnityEngine;
using JalroRio;
using System.Collections;
using System.Collections.Generic;
using Serialize;
public class PressedButton : UIButtonMessage
{
	public enum STATE_TYPE
	{
		READY = 0,
		START,
		DRAG,
		SHOOT,
		SHOOTDELAY,
		ALL_SHOOT
	}

	/// <summary>
	/// Picks how the aim is driven in DRAG: FIXED turns the Drag_Bullet with UpdateLook, MOVING
	/// moves it to the pointer at height 0.1, VERTICAL and HORIZON pass the pointer to their own
	/// updates, and NONEDRAG skips aiming and fires straight from START through ALL_SHOOT.
	/// </summary>
	public enum TYPE
	{
		FIXED = 0,
		MOVING,
		NONEDRAG,
		VERTICAL,
		HORIZON
	}

	//터치된 순간부터
	//1. 버튼을 누르고 있는 순간은 START
	//2. 버튼누르고 있고 조준 움직이는 중은 DRAG
	//3. 버튼에서 손가락 뗀 순간은 SHOOT
	//4. 스킬 발동이 완전히 끝나기 까지 SHOOTDELAY
	//5. 모든 처리가 끝나면 READY 상태

	public TYPE selectType;

	/// <summary>
	/// Current step of the press cycle; change it only through SetState so that each state's entry
	/// actions run.
	/// </summary>
	STATE_TYPE state;
	public STATE_TYPE getState { get { return state; } }

	bool m_start;
	bool m_press;
	Drag_Bullet dragBullet;
	/// <summary>
	/// World-space aim marker, a child particle created in Start; its position is where the skill
	/// lands and what gets recorded, and it keeps its last value after being hidden.
	/// </summary>
	public GameObject lookPoint = null;

	UnitAttribute _avatarAttribute;

	/// <summary>
	/// Looked up from the avatar object on first read and cached; later reads return that component
	/// until something assigns another through the setter.
	/// </summary>
	UnitAttribute avatarAttribute
	{
		get
		{
			if (_avatarAttribute == null)
			{
                _avatarAttribute = SingletonBase<UnitManager>.Instance.getAvatarObject().GetComponent<UnitAttribute>();				
			}
			return _avatarAttribute;
		}
		set
		{
			_avatarAttribute = value;
		}
	}

	/// <summary>
	/// Receives true when aiming starts (START or a replayed click) and false on READY or a
	/// replayed cancel.
	/// </summary>
	public System.Action<bool> pressedCallback;

	// Use this for initialization
	void Start()
	{
        // Creates the aim marker from the looping star particle prefab, parks it hidden at the
        // world origin, and switches the inherited UIButtonMessage trigger to OnPress.
        ParticleSystem prefab_base = Resources.Load<ParticleSystem>("Prefab/3D_Star_01_Loop");
        lookPoint = NGUITools.AddChild(gameObject, prefab_base.gameObject);
		lookPoint.transform.position = Vector3.zero;
		lookPoint.gameObject.SetActive(false);

		trigger = Trigger.OnPress;
	}

	/// <summary>
	/// Runs the entry actions of the new state; asking for the state already held does nothing, so
	/// repeated calls from the per-frame update are harmless. SHOOT and ALL_SHOOT call
	/// SetState(READY) themselves, so READY's cleanup runs before the rest of their case continues.
	/// </summary>
	void SetState (STATE_TYPE _state)
	{
		if (state == _state) return;

		state = _state;

		switch (state) {
		case STATE_TYPE.READY:
			SingletonBase<TouchProcessor>.Instance.SetStartSkill (false);
			if (pressedCallback != null) {
				pressedCallback (false);
			}
			ShowSkillArea (false);
			break;
		case STATE_TYPE.START:
			// NONEDRAG buttons never show an aim area, so TouchProcessor is not told that a skill
			// started.
			if (selectType != TYPE.NONEDRAG) {
				SingletonBase<TouchProcessor>.Instance.SetStartSkill (true);
				ShowSkillArea(true);
			}

			if(pressedCallback != null)
			{
				pressedCallback(true);
			}

			if( avatarAttribute == null )
			{
                avatarAttribute = SingletonBase<UnitManager>.Instance.getAvatarObject().GetComponent<UnitAttribute>();				
			}

			if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE || GameMain.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_BATTLE) {
				// Logs the click with the battle timer's flow time for replay; a name with neither
				// digit leaves the slot at -1.
				int nSkillNumber = -1;
				if (transform.name.Contains ("0")) {
					nSkillNumber = 0;
				} else if (transform.name.Contains ("1")) {
					nSkillNumber = 1;
				}

				BattleModule_Timer watch = UIBattlePVEP_Manager.instance.dicMoudle [BattleModule_Type.TIMER] as BattleModule_Timer;
				if (watch != null) {
					CommanderManager.instance.recordManager.Add_SkillClicked (new RecordDragSkillClick (watch.GetFlowTime, (byte)nSkillNumber));
				}
			}

			break;
		case STATE_TYPE.DRAG:
			// Without a live avatar transform the whole skill UI is cancelled through UIReset
			// instead of the marker being shown.
			if(SingletonBase<UnitManager>.Instance.AvatarTransform == null )
			{
				UIReset();
			}
			else
			{
				lookPoint.gameObject.SetActive(true);
			}
			break;
		case STATE_TYPE.SHOOT:
			if( SingletonBase<UnitManager>.Instance.AvatarTransform == null )
			{
				UIReset();
				return;
			}

			Collider[] cols;
			Vector3 dragPos;
			Vector3 centor;
			// A circle collects colliders within radius of the marker on the single layer named by
			// targetLayer; for example targetLayer 8 gives the mask 1 << 8 = 256.
			if(dragBullet.dragtype == Drag_Bullet.DragType.CIRCLE)
			{
				cols = Physics.OverlapSphere(lookPoint.transform.position, dragBullet.radius, (1 << dragBullet.targetLayer));
				if(cols != null)
				{
					if( transform.name.Contains("0"))
					{
						ColliderToDragList(cols, 1);
					}
					else if( transform.name.Contains("1"))
					{
						ColliderToDragList(cols, 2);
					}
				} 
			}
			else if(dragBullet.dragtype == Drag_Bullet.DragType.HORIZON || dragBullet.dragtype == Drag_Bullet.DragType.VERTICAL)
			{
				// Line shapes use a box centred at Mapoffsetx on x, 0 on y and the marker's z, so
				// only the marker's depth moves it; size is passed as the half-extents OverlapBox
				// expects.
				centor = lookPoint.transform.position;

				dragPos = VVector3.GetVec3( dragBullet.Mapoffsetx, 0, centor.z);
				cols = Physics.OverlapBox(dragPos, dragBullet.size, Quaternion.identity, ( 1 << dragBullet.targetLayer ) );
				if(cols != null)
				{
					if( transform.name.Contains("0"))
					{
						ColliderToDragList(cols, 1);
					}
					else if( transform.name.Contains("1"))
					{
						ColliderToDragList(cols, 2);
					}
				} 
			}
			else
			{
				// Other shapes use the hit list Drag_Bullet filled while aiming; it is
				// un-highlighted and copied to BulletManager under key 1 or 2.
				if (dragBullet.DragHitList.Count > 0)
				{
					for (int i = dragBullet.DragHitList.Count - 1; i > -1; i--)
					{
                        dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);
                    }

					if( transform.name.Contains("0"))
					{
						SingletonBase<BulletManager>.Instance.dicDraghitlist[1] = new System.Collections.Generic.List<DragHit_Event>(dragBullet.DragHitList);
					}
					
					if( transform.name.Contains("1"))
					{
						SingletonBase<BulletManager>.Instance.dicDraghitlist[2] = new System.Collections.Generic.List<DragHit_Event>(dragBullet.DragHitList);
					}
				}
			}

			IUnitTargetInfomation trg = SingletonBase<UnitManager>.Instance.AvatarTransform.GetComponent<Sample_Unit>().targetInfo;

            // Outside the tutorial a shot with no targets is aborted: the aim is hidden, the
            // button returns to READY, a message is shown unless a recording is playing, and the
            // avatar's skill is cancelled. In the tutorial the skill fires even with an empty
            // list.
            if (GameMain.Instance.CurrentScene != GameMain.SCENE.TUTORIAL_BATTLE) {
                if (dragBullet.DragHitList.Count <= 0){
                    ShowSkillArea(false);
                    lookPoint.gameObject.SetActive(false);
                    SetState(STATE_TYPE.READY);
                    if (GameMain.Instance.CurrentScene != GameMain.SCENE.RECORD_PLAY)
                        UISystemMessage.ShowText(string.Format(GlobalFunction.GetString(170322)));
                    SingletonBase<UnitManager>.Instance.OnAvatarSkillCancel();
                    return;
                }
                else if(trg == null && dragBullet.DragHitList.Count > 0)
                {
                    List<DragHit_Event> DragHitList = dragBullet.DragHitList;
                    SingletonBase<UnitManager>.Instance.getAvatarObject().GetComponent<Sample_Unit>()._targetobject = (DragHitList[0] as MonoBehaviour).transform;
                    SingletonBase<UnitManager>.Instance.getAvatarObject().GetComponent<Sample_Unit>()._targetInfo = DragHitList[0] as IUnitTargetInfomation;
                }
            }
			

			// Highlights are removed and the list emptied here; the copy already stored in
			// BulletManager keeps the targets for the skill.
			for (int i = dragBullet.DragHitList.Count - 1; i > -1; i--)
			{
                dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);

            }
			dragBullet.DragHitList.Clear();



			int selectSkillNumber = -1;
			// MOVING aims from the Drag_Bullet's own look point; every other type uses the marker
			// position.
			if(selectType == TYPE.MOVING)
			{
				SingletonBase<BulletManager>.Instance.dragSkill_position = dragBullet.lookpoint;
			}
			else
			{
				SingletonBase<BulletManager>.Instance.dragSkill_position = lookPoint.transform.position;
			}

			// With neither digit in the name no skill is fired, but the cleanup below still runs.
			if (transform.name.Contains("0"))
			{
				selectSkillNumber = 0;
				SingletonBase<UnitManager>.Instance.OnAvatarSkill(selectSkillNumber, SingletonBase<BulletManager>.Instance.dragSkill_position);
			}
			else if (transform.name.Contains("1"))
			{
				selectSkillNumber = 1;
				SingletonBase<UnitManager>.Instance.OnAvatarSkill(selectSkillNumber, SingletonBase<BulletManager>.Instance.dragSkill_position);
			}


			ShowSkillArea(false);
			lookPoint.gameObject.SetActive(false);
			if (dragBullet.DragHitList != null)
			{
				for (int i = 0; i < dragBullet.DragHitList.Count; i++)
				{
                    dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);
                }
				dragBullet.DragHitList.Clear();
			}
			// READY runs before recording, and lookPoint still holds the aimed position because
			// hiding it does not move it.
			SetState(STATE_TYPE.READY);
            if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE)
            {
                // In PVE and REVENGE battles the shot is recorded 0.1 s before the current flow
                // time, with the marker position and the cost of slot selectSkillNumber + 1 (slot
                // 0 reads getSkillCost(1)). The remaining cost is read after rMemo notes the use.
                if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVE
                    || BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.REVENGE)
                {
                    BattleModule_Timer watch = UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
                    if (watch != null)
                    {
                        RecordDragSkill record = new RecordDragSkill(watch.GetFlowTime - 0.1f,(byte)selectSkillNumber, lookPoint.transform.position.x, lookPoint.transform.position.y, lookPoint.transform.position.z);
                        record.cost = SingletonBase<UnitManager>.Instance.getSkillCost(selectSkillNumber + 1);
                        CommanderManager.instance.recordManager.Add_DragSkill(record);
                        SingletonBase<UnitManager>.Instance.rMemo.Add_Use(record.cost);
                        record.rCost = SingletonBase<UnitManager>.Instance.rMemo.Get_Remain();
                    }
                }
            }

            break;
		// ALL_SHOOT fires at wherever lookPoint currently is, with no target gathering and no
		// recording.
		case STATE_TYPE.ALL_SHOOT:
			if( SingletonBase<UnitManager>.Instance.AvatarTransform == null )
			{
				UIReset();
				return;
			}

			
			IUnitTargetInfomation trg2 = SingletonBase<UnitManager>.Instance.AvatarTransform.GetComponent<Sample_Unit>().targetInfo;

			int selectSkillNumber2 = -1;
			SingletonBase<BulletManager>.Instance.dragSkill_position = lookPoint.transform.position;


			if (transform.name.Contains("0"))
			{
				selectSkillNumber2 = 0;
				SingletonBase<UnitManager>.Instance.OnAvatarSkill(selectSkillNumber2, lookPoint.transform.position);
			}
			else if (transform.name.Contains("1"))
			{
				selectSkillNumber2 = 1;
				SingletonBase<UnitManager>.Instance.OnAvatarSkill(selectSkillNumber2, lookPoint.transform.position);
			}


			ShowSkillArea(false);
			lookPoint.gameObject.SetActive(false);
			SetState(STATE_TYPE.READY);
			break;
		}
	}

	/// <summary>
	/// Shows or hides this slot's Drag_Bullet, finding it under "Drag Parent/DragSkill0" or
	/// "DragSkill1" the first time and caching it until OnDisable clears it. Hiding also recentres
	/// it on x and z, keeping its height, and removes every hit highlight without emptying the
	/// list.
	/// </summary>
	void ShowSkillArea ( bool flag )
	{
		if (selectType == TYPE.NONEDRAG)
			return;
		
		if (flag)
		{
			if( transform.name.Contains("0"))
			{
				if( dragBullet == null )
				{
                    dragBullet = SingletonBase<UnitManager>.Instance.getAvatarObject().FindChild("Drag Parent/DragSkill0").GetComponent<Drag_Bullet>();
				}

				dragBullet.gameObject.SetActive( true );
			}
			else if( transform.name.Contains("1"))
			{
				if( dragBullet == null )
				{
                    dragBullet = SingletonBase<UnitManager>.Instance.getAvatarObject().FindChild("Drag Parent/DragSkill1").GetComponent<Drag_Bullet>();
				}

				dragBullet.gameObject.SetActive( true );
			}
		}
		else
		{
			if( transform.name.Contains("0"))
			{
				if( dragBullet == null )
				{
                    dragBullet = SingletonBase<UnitManager>.Instance.getAvatarObject().FindChild("Drag Parent/DragSkill0").GetComponent<Drag_Bullet>();
				}
				
				dragBullet.gameObject.SetActive( false );
				dragBullet.gameObject.transform.localPosition = VVector3.GetVec3(0, dragBullet.gameObject.transform.localPosition.y, 0);
			}
			else if( transform.name.Contains("1"))
			{
				if( dragBullet == null )
				{
                    dragBullet = SingletonBase<UnitManager>.Instance.getAvatarObject().FindChild("Drag Parent/DragSkill1").GetComponent<Drag_Bullet>();
				}
				
				dragBullet.gameObject.SetActive( false );
				dragBullet.gameObject.transform.localPosition = VVector3.GetVec3(0, dragBullet.gameObject.transform.localPosition.y, 0);
			}


			//해제되면서 전부 해제시켜준다.
			if (dragBullet.DragHitList != null)
			{
				for (int i = 0; i < dragBullet.DragHitList.Count; i++) {
                    dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);

                }
            }
		}
	}

	
    /// <summary>
    /// Starts aiming only when an avatar exists, this component is enabled and the tutorial allows
    /// the click.
    /// </summary>
    void OnClick()
    {
        if (SingletonBase<UnitManager>.Instance.getAvatarObject() == null ||
           !this.enabled)
        {
            return;
        }

        if (!UITutorialManager.ClickUIButton())
        {
            return;
        }

        SetState(STATE_TYPE.START);
    }

	/// <summary>
	/// Logs a cancel with the timer's flow time in battle or tutorial battle, then returns to
	/// READY, whose entry hides the aim.
	/// </summary>
	public void OnClickCancel()
	{
        if (GameMain.Instance.CurrentScene == GameMain.SCENE.BATTLE || GameMain.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_BATTLE)
        {
            int nSkillNumber = -1;
            if (transform.name.Contains("0"))
            {
                nSkillNumber = 0;
            }
            else if (transform.name.Contains("1"))
            {
                nSkillNumber = 1;
            }

            BattleModule_Timer watch = UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
            if (watch != null)
            {
                CommanderManager.instance.recordManager.Add_SkillCancel(new RecordDragSkillCancel(watch.GetFlowTime, (byte)nSkillNumber));
            }
        }
        SetState(STATE_TYPE.READY);
	}

	/// <summary>
	/// Live-input update: START waits for a held pointer before entering DRAG, and DRAG follows the
	/// pointer until it is released.
	/// </summary>
	void Battle_Update()
	{
		switch (state)
		{
		case STATE_TYPE.READY:
			break;
		case STATE_TYPE.START:
			#region OnPress strange

			if (selectType == TYPE.NONEDRAG)
			{
				SetState(STATE_TYPE.ALL_SHOOT);
				break;
			}

			// Line shapes are reinitialised on every frame spent in START, until the pointer is
			// seen held.
			if (selectType == TYPE.VERTICAL)
			{
                dragBullet.VerticalNHorizonInit();
            }
			else if(selectType == TYPE.HORIZON)
			{
                dragBullet.VerticalNHorizonInit();
            }
			if (Input.GetMouseButton(0))
			{
				if( SingletonBase<UnitManager>.Instance.AvatarTransform == null )
				{
					dragBullet = null;
					UIReset();
					break;
				}

				lookPoint.transform.position = SingletonBase<TouchProcessor>.Instance.ScreenToWorldPosition(Input.mousePosition);

				SetState(STATE_TYPE.DRAG);
			} else
			{
				if( SingletonBase<UnitManager>.Instance.AvatarTransform == null )
				{
					UIReset();
				}
			}


		#endregion
		break;
	case STATE_TYPE.DRAG:

			if(SingletonBase<UnitManager>.Instance.AvatarTransform == null )
			{
				UIReset();
				break;
			}

			lookPoint.transform.position = SingletonBase<TouchProcessor>.Instance.ScreenToWorldPosition(Input.mousePosition);


		if (dragBullet != null)
		{
			// If the avatar has died, the highlights and the list are cleared and the aim is
			// hidden, but the state is left at DRAG.
			if (avatarAttribute.HP.NowValue <= 0)
			{
				m_press = false;
				if (dragBullet.DragHitList != null)
				{
					for (int i = 0; i < dragBullet.DragHitList.Count; i++)
					{
						if (dragBullet.DragHitList[i].gameObject != null)
						{
                            dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);
                        }
					}
					dragBullet.DragHitList.Clear();
				}
				lookPoint.gameObject.SetActive(false);
				dragBullet.gameObject.SetActive(false);
				return;
			}

			if (selectType == TYPE.FIXED)
			{
				dragBullet.UpdateLook();
			} else if (selectType == TYPE.MOVING)
			{
				Vector3 pos = lookPoint.transform.position;
				float x = pos.x;
				float y = 0.1f;
				float z = pos.z;
				dragBullet.UpdateMove(VVector3.GetVec3(x, y, z));
			} else if (selectType == TYPE.VERTICAL)
			{
				dragBullet.UpdateVertical (lookPoint.transform.position);
			} else if ( selectType == TYPE.HORIZON)
			{
				dragBullet.UpdateHorizon (lookPoint.transform.position);
			}

		}

		#region OnHover strange

			// Pointer released: outside the tutorial, releasing over UI cancels the skill; if the
			// tutorial refuses the use, the button stays in DRAG and checks again next frame;
			// otherwise it shoots.
			if (!Input.GetMouseButton(0) )
			{
				var cam = SingletonBase<UIManager>.Instance.uiCamera.GetComponent<Camera>();
				Vector3 mpos = GameMain.Instance.mainCamera.WorldToScreenPoint(Input.mousePosition);
				mpos = UICamera.currentCamera.WorldToScreenPoint(Input.mousePosition);
				Ray checkWorld = cam.ScreenPointToRay(Input.mousePosition);
				var layerToIgnor1 = LayerMask.NameToLayer("UI");

				if (GameMain.Instance.CurrentScene != GameMain.SCENE.TUTORIAL_BATTLE)
				{
					if (SingletonBase<UIManager>.Instance.IsTouchUI(Input.mousePosition.x, Input.mousePosition.y))
					{
                        OnClickCancel();
						return;
					}
				}

                if (!UITutorialManager.UseSkill())
                {
                    return;
                }

                SetState(STATE_TYPE.SHOOT);
			}
		#endregion
		break;
	case STATE_TYPE.SHOOT:
		break;
		}
	}

	/// <summary>
	/// Playback update: no input is read, and the aim only follows the lookPoint position set by
	/// RecordEvent_Drag. In READY a HORIZON Drag_Bullet keeps updating its rotation.
	/// </summary>
	void ReplayBattle_Update()
	{
		switch (state)
		{
		case STATE_TYPE.READY:
				if (dragBullet != null && selectType == TYPE.HORIZON)
				{
					dragBullet.UpdateHorVer_Rot();
				}
				break;
		case STATE_TYPE.START:
			break;
		case STATE_TYPE.DRAG:

				if (selectType == TYPE.FIXED)
				{
					dragBullet.UpdateLook(lookPoint.transform.position);
				}
				else if (selectType == TYPE.MOVING)
				{
					dragBullet.UpdateMove(lookPoint.transform.position);
				}
				else if (dragBullet != null && selectType == TYPE.HORIZON)
				{
					dragBullet.UpdateHorizon (lookPoint.transform.position);
				}
                else if (dragBullet != null && selectType == TYPE.VERTICAL)
                {
                    dragBullet.UpdateVertical(lookPoint.transform.position);
                }

            break;
		case STATE_TYPE.SHOOT:
			break;
		}
	}


	/// <summary>
	/// Replay counterpart of releasing the pointer: it waits one frame end plus 0.21 s so that DRAG
	/// can draw the recorded aim, handles a dead avatar as live DRAG does, then shoots one frame
	/// later.
	/// </summary>
	IEnumerator Delay_DragObject()
	{
		yield return YieldInsturctionCache.WaitForEndOfFrame;

		yield return YieldInsturctionCache.WaitForSeconds(0.21f);

		if (dragBullet != null && avatarAttribute.HP.NowValue <= 0)
		{
			m_press = false;
			if (dragBullet.DragHitList != null)
			{
				for (int i = 0; i < dragBullet.DragHitList.Count; i++)
				{
                    dragBullet.DragHitList[i].SendMessage("DragSkill_OutBounds",SendMessageOptions.DontRequireReceiver);

                }
				dragBullet.DragHitList.Clear();
			}
			lookPoint.gameObject.SetActive(false);
			dragBullet.gameObject.SetActive(false);
			
		}

		yield return YieldInsturctionCache.WaitForEndOfFrame;

		SetState(STATE_TYPE.SHOOT);
	}

	/// <summary>
	/// Applies the dead-avatar cleanup for outside callers; it does nothing while HP is above zero
	/// or no Drag_Bullet is cached.
	/// </summary>
	public void AvatarDeadToRelease()
	{
		if (dragBullet != null && avatarAttribute.HP.NowValue <= 0)
		{
			m_press = false;
			if (dragBullet.DragHitList != null)
			{
				for (int i = 0; i < dragBullet.DragHitList.Count; i++)
				{
                    dragBullet.DragHitList[i].SendMessage("DragSkill_OutBounds", SendMessageOptions.DontRequireReceiver);
                }
				dragBullet.DragHitList.Clear();
			}
			lookPoint.gameObject.SetActive(false);
			dragBullet.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// RECORD_PLAY scenes use the playback update; all other scenes use the live one.
	/// </summary>
	public void PressedUpdate()
	{
		if (GameMain.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
		{
			ReplayBattle_Update();
			return;
		}

		Battle_Update();
	}

	void OnDisable()
	{
		// Forgets the cached Drag_Bullet so ShowSkillArea looks it up again after the button is
		// re-enabled.
		dragBullet = null;
	}

    /// <summary>
    /// Destroys the marker and the cached Drag_Bullet component, drops the callback, clears the
    /// reset flag, tells TouchProcessor no skill is active, and removes this component.
    /// </summary>
    public void Release()
    {
        if (lookPoint)
        {
            GameObject.Destroy(lookPoint);
            lookPoint = null;
        }

        if (dragBullet)
        {
            GameObject.Destroy(dragBullet);
            dragBullet = null;
        }

        pressedCallback = null;
        isReset = false;

        SingletonBase<TouchProcessor>.Instance.SetStartSkill(false);

        Destroy(this);
    }

	#region skill replay function
	/// <summary>
	/// Replayed click: the same aim setup as START, but without the NONEDRAG check or click
	/// logging.
	/// </summary>
	public void RecordEvent_Clicked()
	{
		SingletonBase<TouchProcessor>.Instance.SetStartSkill(true);
		if(pressedCallback != null)
		{
			pressedCallback(true);
		}
		ShowSkillArea(true);
	}

	public void RecordEvent_Cancel()
	{
		SingletonBase<TouchProcessor>.Instance.SetStartSkill(false);
		if (pressedCallback != null)
		{
			pressedCallback(false);
		}
		ShowSkillArea(false);
	}

	/// <summary>
	/// Replayed drag: places the marker at the recorded point, enters DRAG and schedules the
	/// delayed shot.
	/// </summary>
	public void RecordEvent_Drag(float x, float y, float z)
	{
        lookPoint.transform.position = VVector3.GetVec3(x, y, z);
		SetState(STATE_TYPE.DRAG);
		StartCoroutine(Delay_DragObject());
	}
	#endregion

	/// <summary>
	/// Set by UIReset so the cancel module is invoked only once; in this class only Release clears
	/// it.
	/// </summary>
	bool isReset = false;

	public void UIReset()
	{
        if (isReset) return;
        isReset = true;
		// PVP, PVE and REVENGE share the PVEP manager's cancel module; other modes only set the
		// flag.
		switch (BattleManager.Instance.battleMode)
		{
		case UIResult_Manager.BattleMode.PVP:
		case UIResult_Manager.BattleMode.PVE:
        case UIResult_Manager.BattleMode.REVENGE:
				(UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel).onClicked_Cancel();
			break;
		case UIResult_Manager.BattleMode.CVC:
                (UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel).onClicked_Cancel();
			break;
		case UIResult_Manager.BattleMode.DAILY:
				(UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel).onClicked_Cancel();
			break;
		}
	}

	/// <summary>
	/// Rebuilds DragHitList from overlap results. Old highlights are removed, and each collider is
	/// mapped to its DragHit_Event: from the parent for Minion and Avatar tags, from the collider
	/// itself for Building. Duplicates are skipped, and heal skills never add Avatar colliders.
	/// </summary>
	void ColliderToDragList(Collider[] cols, int skillnum)
	{
		DragHit_Event targetObj = null;

		Global.TARGETLIST targetList = dragBullet.targetList;
		if (dragBullet.DragHitList.Count > 0)
		{
			for (int i = dragBullet.DragHitList.Count - 1; i > -1; i--)
			{
                dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);
			}
		}
		dragBullet.DragHitList.Clear();

		for (int i = 0, count = cols.Length; i < count; ++i)
		{
			if (cols[i] == null) continue;

			//대상고르기
			if((targetList & Global.TARGETLIST.ALL) != 0)
			{
				if( cols[i].CompareTag("Minion") || cols[i].CompareTag("Avatar"))
				{
					targetObj = cols[i].transform.parent.GetComponent<DragHit_Event>();
				}
				else if( cols[i].CompareTag("Building"))
				{
					targetObj = cols[i].GetComponent<DragHit_Event>();
				}
			}
			else if((targetList & Global.TARGETLIST.MINION) != 0)
			{
				if( cols[i].CompareTag("Minion") )
				{
					targetObj = cols[i].transform.parent.GetComponent<DragHit_Event>();
				}
			}
			else if((targetList & Global.TARGETLIST.AVATAR) != 0)
			{
				if( cols[i].CompareTag("Avatar") )
				{
					targetObj = cols[i].transform.parent.GetComponent<DragHit_Event>();
				}
			}
			else if((targetList & Global.TARGETLIST.BLDG) != 0)
			{
				if( cols[i].CompareTag("Building") )
				{
					targetObj = cols[i].GetComponent<DragHit_Event>();
				}
			}

			if (targetObj != null && !dragBullet.DragHitList.Contains(targetObj))
			{
				if( dragBullet.isHeal == true && cols[i].CompareTag("Avatar") == true )
				{
					continue;
				}
				dragBullet.DragHitList.Add(targetObj);
			}
		}

		// A non-empty result is copied to BulletManager under skillnum and un-highlighted; the
		// list itself stays filled so that SHOOT can check its count.
		if (dragBullet.DragHitList.Count > 0)
		{
            SingletonBase<BulletManager>.Instance.dicDraghitlist[skillnum] = new System.Collections.Generic.List<DragHit_Event>(dragBullet.DragHitList);
            for (int i = dragBullet.DragHitList.Count - 1; i > -1; i--)
			{
                dragBullet.DragHitList[i].DragSkill_OutBounds(Color.white);
			}
		}
	}
}
