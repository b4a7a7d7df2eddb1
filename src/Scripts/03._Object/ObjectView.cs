/*
 * Drives the visuals of a map object without being a component itself. Init finds the optional
 * children Base, Ground, Shadow, Fence and Destroy under the object and caches their sprites and
 * renderers. Other methods switch animations, tint, draw order, the construction placeholder, the
 * upgrade flag, and the edit grid shown while the object is lifted. ComputeRenderQ, SetDragAnim
 * and SetState use Base without a null check, so objects that reach them need a Base child.
 */
using UnityEngine;
using JalroRio;

public class ObjectView {
	// Set in Init
	private Transform trBase;
	private ObjectBase objectBase;

	// Normal
	private tk2dSpriteAnimator animator;

	private tk2dSprite unitsprite;

	private GameObject baseObj;
	/// <summary>
	/// Base's local position taken at Init, restored when ComputeRenderQ runs without forceTop.
	/// </summary>
	private Vector3 baseObjOrgPos;
	private tk2dSprite baseSprite;

	private tk2dSprite shadowSprite;
	private tk2dSprite groundSprite;
	private tk2dSprite fenceSprite;
	private UpgradeFlag upgradeFlag;

	private tk2dSprite destroySprite;

	private Renderer[] modelRenderers;
   
	private GameObject constructObj;
	private ObjectEditCell objectEditCell;

	/// <summary>
	/// Base's position when a drag starts, restored when the drag ends.
	/// </summary>
	private Vector3 dragBeforePos;

	public ObjectView (Transform trBase) {
		this.Init(trBase);
	}

	#region MemberVariables

	/// <summary>
	/// Reads zero and ignores writes when there is no Base child.
	/// </summary>
	public Vector3 BaseLocalPosition {
		get {
			if(this.baseObj == null) {
				return Vector3.zero;
			}

			return this.baseObj.transform.localPosition;
		}

		set {
			if(this.baseObj != null) {
				this.baseObj.transform.localPosition = value;
			}
		}
	}

	#endregion

	public void Init(Transform trBase) {
		this.trBase		= trBase;
		this.objectBase	= trBase.GetComponent<ObjectBase>();

		// FindChild with a plain name looks only at direct children of the object.
		if (trBase.FindChild("Base") != null) {
			baseObj = trBase.FindChild("Base").gameObject;
			baseSprite = baseObj.GetComponent<tk2dSprite>();
			animator = baseObj.GetComponent<tk2dSpriteAnimator>();

			// GetComponentsInChildren also includes Base's own renderer, if it has one.
			modelRenderers = baseObj.GetComponentsInChildren<Renderer>();
		}
		if (trBase.FindChild("Ground") != null) {
			groundSprite = trBase.FindChild("Ground").GetComponent<tk2dSprite>();
		}
		if (trBase.FindChild("Shadow") != null) {
			shadowSprite = trBase.FindChild("Shadow").GetComponent<tk2dSprite>();
		}
		if (trBase.FindChild("Fence") != null) {
			fenceSprite = trBase.FindChild("Fence").GetComponent<tk2dSprite>();
		}
		if (trBase.FindChild("Destroy") != null) {
			destroySprite = trBase.FindChild("Destroy").GetComponent<tk2dSprite>();
			// Stays hidden until SetState receives the destroy state.
			destroySprite.gameObject.SetActive(false);
		}

		// Taken after the Base lookup, so it is zero when Base is missing.
		this.baseObjOrgPos = this.BaseLocalPosition;
	}

	public void SetTag(string tag) {
		if(this.baseObj != null) {
			GlobalFunction.RecursiveSetTag(this.baseObj.transform, "Building");
		}
	}

	public void SetUpgradeFlag(bool flag) {
		if(this.upgradeFlag != null) {
			this.upgradeFlag.gameObject.SetActive(flag);
		}
	}

	/// <summary>
	/// Always hides the flag first, then shows it only if every check passes. The building must be
	/// owned and idle, and its level must have a next level. The user needs enough gold and lime,
	/// and any required building must exist, be idle or upgrading, and be at the required level.
	/// </summary>
	public void SetUpgradeFlag(bool flag, ref TableBuildingLevel tableBuildingLevel) {
		// 업그레이드 예비용(보이기>no>보이기>...) 처리
		if(this.upgradeFlag != null) {
			this.upgradeFlag.gameObject.SetActive(false);
		}
		if(objectBase.UsersBldgIdx <= 0 || tableBuildingLevel == null) {
			return;
		}
		else {
			if(flag) {
				if(objectBase.State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE) {
					return;
				}

				// 현재 레벨에 대한 정보
				TableBuildingLevel.Data[] buildingLevelDatas = tableBuildingLevel.GetData(objectBase.Bldgidx);
				// 업그레이드 준비
				if(buildingLevelDatas == null || buildingLevelDatas[objectBase.Level].bldg_level_next <= 0) {
					return;
				}
				// Not enough
				if(GlobalBase<UserDataManager>.Instance.users.Gold < buildingLevelDatas[objectBase.Level].need_gold ||
					GlobalBase<UserDataManager>.Instance.users.Lime < buildingLevelDatas[objectBase.Level].need_lime) {
					return;
				}
				// 연구소 준비
				if(buildingLevelDatas[objectBase.Level].need_bldg_idx > 0) {
					UserDataManager.Users_Bldg userBuildingData = GlobalBase<UserDataManager>.Instance.GetUserBuildingData(buildingLevelDatas[objectBase.Level].need_bldg_idx); // levelLock
					if(userBuildingData == null || (userBuildingData.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE &&
						userBuildingData.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE) ||
						userBuildingData.Bldg_Level < buildingLevelDatas[objectBase.Level].need_bldg_level) {
						return;
					}
				}

				// 업그레이드 플래그 추가
				if(this.upgradeFlag == null) {
					GameObject upgradeFlagInstance = null;
					// A patched asset is used when one exists under that key; otherwise the
					// built-in resource is used. In the Windows editor the patched copy gets
					// ReApplyShaders added.
					if(GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey("upgrade_flag")) {
						upgradeFlagInstance = GlobalBaseDontDestroy<PatchManager>.Instance
							.Load_File_Sync_Inst<GameObject>("upgrade_flag");
						if(Application.platform == RuntimePlatform.WindowsEditor && upgradeFlagInstance.GetComponent<ReApplyShaders>() == null) {
							upgradeFlagInstance.AddComponent<ReApplyShaders>();
						}
					}
					else {
						upgradeFlagInstance = ResourceLoader.GetInstance(ResourceLoader.DATA.BUILDING, "upgrade_flag");
					}

					upgradeFlagInstance.transform.parent = this.trBase;

					this.upgradeFlag = upgradeFlagInstance.GetComponent<UpgradeFlag>();
					// The flag is created once and reused. It is placed at half the cell size in x
					// and minus half in z.
					this.upgradeFlag.SetPosition(this.objectBase.CellSizeX / 2.0f, -1 * this.objectBase.CellSizeZ / 2.0f);
				}
				// Runs before the flag is shown, so it already has sort order sortLayer + 1.
				this.objectBase.ComputeRenderQ();
				this.upgradeFlag.gameObject.SetActive(true);
			}
		}
	}

	// Object Render Sorting
	public void ComputeRenderQ(int sortLayer, bool forceTop = false) {
		if(forceTop) {
			// Example: with forceTop, Base and Fence get 1000, Shadow 999 and the flag 1001.
			sortLayer = 1000;
		}

		if (baseSprite != null) {
			baseSprite.SortingOrder = sortLayer;
		}
		if (fenceSprite != null) {
			fenceSprite.SortingOrder = sortLayer;
		}

		if (shadowSprite != null) {
			shadowSprite.SortingOrder = sortLayer - 1;
		}

		if (this.upgradeFlag != null) {
			this.upgradeFlag.SetOrder(sortLayer + 1);
		}

		if (forceTop) {
			Quaternion r = Camera.main.transform.rotation;			// 카메라에서 계산해주므로
			// The camera's back direction points from the scene toward the viewer. Moving by 10
			// along it draws the lifted object and its grid in front of the others.
			Vector3 forwardVec = r * Vector3.back;

			// 건물 선택시 Editor Cell 표시
			if (this.objectEditCell == null) {
				this.baseObj.transform.position += forwardVec * 10.0f;
				if (this.constructObj != null) {
					this.constructObj.transform.position += forwardVec * 10.0f;
				}

				GameObject objectEditCellInstance = ResourceLoader.GetInstance(ResourceLoader.DATA.PREFAB, "ObjectEditCell");
				this.objectEditCell = objectEditCellInstance.GetComponent<ObjectEditCell>();
			}
			this.objectEditCell.gameObject.transform.parent = this.trBase;
			// The grid is re-parented, reset to the origin and rebuilt on every forceTop call.
			// ObjectEditCell.Init subtracts half its size from the local position, and this reset
			// keeps it centred. Only CellSizeX is passed, so the grid is square.
			this.objectEditCell.gameObject.transform.localPosition = VVector3.GetVec3(0, 0, 0);
			this.objectEditCell.gameObject.transform.position += forwardVec * 10.0f;
			this.objectEditCell.Init(this.objectBase.CellSizeX);

			// A placeable spot shows material 0 on the grid and a blocked one shows material 1.
			bool able = SingletonBase<CellManager>.Instance.CanConstruct(this.objectBase.CellPosX, this.objectBase.CellPosZ, this.objectBase.CellSizeX, this.objectBase.CellSizeZ);
			this.objectEditCell.UpdateGrid(able);
		}
		else {
			this.baseObj.transform.localPosition = this.baseObjOrgPos;

			if (this.objectEditCell != null) {
				GameObject.Destroy(this.objectEditCell.gameObject);

				this.objectEditCell = null;
			}
			if (this.constructObj != null) {
				this.constructObj.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Does nothing unless the object is currently lifted with its grid.
	/// </summary>
	public void UpdateGridObjectEditCell(bool able) {
		if(this.objectEditCell != null) {
			this.objectEditCell.UpdateGrid(able);
		}
	}

	public void SetSelectAnim(bool flag) {
		if(this.baseObj == null) {
			return;
		}

		if(flag) {
			//선택 표시 : Blink로 표시
			LeanTween.value(this.baseObj, Color.white, new Color(0.4f, 0.4f, 0.4f), 0.6f)
				.setLoopPingPong().setOnUpdate((Color color) => {
					if (this.baseSprite != null) {
						this.baseSprite.color = color;
					}

					for (int i = 0; i < this.modelRenderers.Length; i++) {
						this.modelRenderers[i].material.color = color;
					}
				});
		}
		else {
			// Cancels every tween on Base, including a running drag bob.
			LeanTween.cancel(baseObj);

			if (this.baseSprite != null) {
				this.baseSprite.color = Color.white;
			}
			if (this.modelRenderers != null) {
				for (int i = 0; i < this.modelRenderers.Length; i++) {
					this.modelRenderers[i].material.color = Color.white;
				}
			}
		}
	}

	public void SetDragAnim(bool flag) {
		if (flag) {
			// Bobs Base 0.3 up and back over one second from the saved position.
			this.dragBeforePos = this.baseObj.transform.localPosition;

			//선택 표시 : 위아래로 들어올리기
			LeanTween.value(this.baseObj, this.dragBeforePos, this.dragBeforePos + VVector3.GetVec3(0.0f, 0.3f, 0.0f), 1.0f)
			.setLoopPingPong().setOnUpdate((Vector3 value) => {
				this.baseObj.transform.localPosition = value;
			});
		}
		else {
			// Cancelling Base also stops the blink, so the blink is restarted after the position
			// is restored. The HUD arrows start and stop together with the drag.
			LeanTween.cancel(this.baseObj);

			this.baseObj.transform.localPosition = this.dragBeforePos;

			// 선택시 원복
			this.SetSelectAnim(true);
		}

		UIHUD uiHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
		if (uiHUD != null) {
			uiHUD.SetArrowGroupAnim(flag);
		}
	}

	public void ChangeSpriteAnim(string animName) {
		if (this.animator == null) {
			return;
		}

		TableBuildingLevel tableBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
		TableBuildingLevel.Data[] dataArray = tableBuildingLevel.GetData(this.objectBase.Bldgidx);

		string animNameFinal = string.Empty;
		if (string.IsNullOrEmpty(animNameFinal)) {
			// The name is filled with the current level's look_level. For example, "idle_lv{0}"
			// with look_level 2 gives "idle_lv2", while "faint" stays unchanged.
			animNameFinal = string.Format(animName, dataArray[this.objectBase.Level].look_level);
		}

		// If no clip has that name, the current animation keeps playing.
		if(this.animator.GetClipByName(animNameFinal) != null) {
			this.animator.Stop();
			this.animator.Play(animNameFinal);
		}
	}

	public void SetSpriteAnim(string animName) {
		if(this.animator == null) {
			return;
		}

		if(this.animator.GetClipByName(animName) != null) {
			this.animator.Stop();
			this.animator.Play(animName);
		}
	}

	public void ChangeColor(Color color) {
		if (this.animator != null) {
			// The tinted sprite is the one beside the animator, found again on every call.
			this.unitsprite = this.animator.GetComponent<tk2dSprite>();
			this.unitsprite.color = color;
		}

		if (this.modelRenderers != null) {
			for (int i = 0; i < this.modelRenderers.Length; i++) {
				this.modelRenderers[i].material.SetColor("_Color", color);
			}
		}
	}

	private void SetConstructObject(bool flag) {
		// Any earlier placeholder is removed first, so at most one exists.
		GameObject.Destroy(this.constructObj);

		if (flag) {
			if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey("bd_construct")) {
				this.constructObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>("bd_construct");

				if(Application.platform == RuntimePlatform.WindowsEditor && this.constructObj.GetComponent<ReApplyShaders>() == null) {
					this.constructObj.AddComponent<ReApplyShaders>();
				}
			}
			else {
				this.constructObj = ResourceLoader.GetInstance(ResourceLoader.DATA.BUILDING, "bd_construct");
			}
			this.constructObj.transform.parent = this.trBase;
			this.constructObj.transform.localPosition = Vector3.zero;
			// The placeholder is scaled so a 3-cell building gets scale 1 and a 6-cell one gets
			// scale 2.
			float scale = this.objectBase.CellSizeX / 3.0f;
			this.constructObj.transform.localScale = Vector3.one * scale;
		}

		this.baseObj.SetActive(!flag);			// 소환공사중에는 Base가 서있으면 안됨, 뒤로 숨기면 사용자 실수로 터치되서 끔
	}

	public void Shake() {
	}

	// nodeView 보여주기
	public void ShowGround(bool flag) {
		if (this.groundSprite != null) {
			this.groundSprite.gameObject.SetActive(flag);
		}
	}

	/// <summary>
	/// Idle removes the placeholder and plays the level's idle clip. Construct and upgrade show the
	/// placeholder. Destroy hides Base and the shadow and shows the wreck sprite. Faint plays
	/// "faint". Every other state leaves the visuals unchanged.
	/// </summary>
	public void SetState(Global.DEF_BLDG_STATUS changeState) {
		switch (changeState) {
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE:
			this.SetConstructObject(false);
			this.ChangeSpriteAnim("idle_lv{0}");
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT:
			this.SetConstructObject(true);
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE:
			this.SetConstructObject(true);
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY:
			this.SetConstructObject(false);
			this.baseObj.SetActive(false);
			if (this.shadowSprite != null) {
				this.shadowSprite.gameObject.SetActive(false);
			}
			if (this.destroySprite != null) {
				this.destroySprite.gameObject.SetActive(true);
			}
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_FAINT:
			this.SetConstructObject(false);
			this.ChangeSpriteAnim("faint");
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY_TOWNHALL:
			break;
		case Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_BUILD_CONSTRUCT:
			break;
		default:
			break;
		}
	}
}
