/*
 * Plays scripted battle camera sequences. Action picks a coroutine by DirectionType and, when that
 * sequence ends, calls the optional OnComplete callback with the same type. The entry sequence
 * moves and zooms the main camera in two phases, polling a flag that tween completion callbacks
 * set. The cut scene sequence saves and zeroes Time.timeScale and spawns the selected avatar
 * costume under this object. It then drives a child camera through timed phases using real time
 * and unscaled tweens, and finally returns the unit to the pool and restores the saved time scale.
 * Awake caches the child camera, so it must run before Action.
 */
using UnityEngine;
using System.Collections;

public class DirectionManager : JalroRio.SingletonBase<DirectionManager> {
#region Public Properties
	public enum DirectionType {
		BATTLE_ENTRY,
		BATTLE_CUT_SCENE,
	}
	
	public delegate void OnComplete(DirectionType directionType);

	/// <summary>
	/// At the start of each cut scene, every entry here gets its own PlayEffect coroutine, so the
	/// effects run alongside the camera phases.
	/// </summary>
	public EffectData[] battleCutSceneEffects;
#endregion
	
#region Private Properties
	private Transform		 tr = null;
	private Camera			 directionCamera = null;
	private Transform		 directionCameraTransform = null;
	/// <summary>
	/// Set just before a cut scene freezes time, and written back to Time.timeScale when that cut
	/// scene ends.
	/// </summary>
	private float			 originalTimeScale = 0f;
#endregion

#region Event Listeners
	void Awake() {
		this.tr = this.transform;
		// Passing true also searches inactive children, so the camera is found even when its
		// object is disabled.
		this.directionCamera = this.GetComponentInChildren<Camera>(true);
		this.directionCameraTransform = this.directionCamera.transform;
	}
#endregion

#region Public Functions
	/// <summary>
	/// Returns as soon as the coroutine starts; onComplete fires later, when the sequence finishes.
	/// A type with no case starts nothing and never calls onComplete.
	/// </summary>
	public void Action(DirectionType directionType, OnComplete onComplete = null) {
		switch ( directionType ) {
			case DirectionType.BATTLE_ENTRY:
				this.StartCoroutine(this.Action_BattleEntry(onComplete));
				break;

			case DirectionType.BATTLE_CUT_SCENE:
				this.StartCoroutine(this.Action_BattleCutScene(onComplete));
				break;
		}

	}

	private IEnumerator Action_BattleEntry(OnComplete onComplete) {
		// Deactivate UI
		JalroRio.SingletonBase<UIManager>.Instance.Activate<UIBattleCutScene>(false);

		Camera mainCamera = Camera.main;
		bool nextPhase = false;
		int remainSec = 3;
		float deltaTime = 0f;
		Transform invasionTransform = JalroRio.SingletonBase<UnitManager>.Instance.InvasionTransform;
		Vector3 originCameraPosition = mainCamera.transform.position;
		Vector3 appearancePosition = invasionTransform.position + (Vector3.right * 20f);
		float startTime = Time.realtimeSinceStartup;

		nextPhase = false;

		// Preview - phase 1
		LeanTween.move(mainCamera.gameObject, JalroRio.SingletonBase<CameraMove>.Instance.initPosition, 1.5f).setEase(LeanTweenType.easeOutCubic);
		// Runs alongside the move, shrinking orthographicSize to 20 over 1.5 s. Its completion
		// sets nextPhase, which the loop below polls once per frame. These tweens do not ignore
		// time scale.
		LeanTween.value(mainCamera.gameObject, mainCamera.orthographicSize, 20f, 1.5f).setOnUpdate((float size) => {
		    mainCamera.orthographicSize = size;
		}).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate {
			nextPhase = true;
		});

		// Closes the passive info module on the battle UI manager for the current scene. Scenes
		// without a case skip this step.
		switch (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene) {
			case GameMain.SCENE.TUTORIAL_BATTLE:
			case GameMain.SCENE.BATTLE:
			case GameMain.SCENE.BATTLE_REVENGE:
			{
				JalroRio.SingletonBase<UIManager>.Instance.Get<UIBattlePVEP_Manager>().dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
			}
			break;
			case GameMain.SCENE.BATTLE_CLAN:
			{
				JalroRio.SingletonBase<UIManager>.Instance.Get<UIBattleClan_Manager>().dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
			}
			break;
			case GameMain.SCENE.RECORD_PLAY:
			{
				JalroRio.SingletonBase<UIManager>.Instance.Get<UIBattleRecordPlay2_Manager>().dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
			}
			break;
			case GameMain.SCENE.BATTLE_DAILY:
			{
				JalroRio.SingletonBase<UIManager>.Instance.Get<UIBattleDaily_Manager>().dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
			}
			break;
			case GameMain.SCENE.BATTLE_DEFENCE:
			{
				JalroRio.SingletonBase<UIManager>.Instance.Get<UIBattleDefence_Manager>().dicMoudle[BattleModule_Type.PASSIVEDINFO].Closed();
			}
			break;
		}

		while ( !nextPhase ) {
			yield return null;
		}

		yield return YieldInsturctionCache.WaitForSeconds(1f);

		// Preview - phase 2
		Vector3 endPos = Vector3.zero;
		// In PVE the camera ends at initPositionPve x/y with z -46. Otherwise it ends at
		// initPosition x/y with z -61.2.
		if(false == JalroRio.GlobalBase<BattleManager>.Instance.IsPVP)
		{
			endPos = VVector3.GetVec3(JalroRio.SingletonBase<CameraMove>.Instance.initPositionPve.x, JalroRio.SingletonBase<CameraMove>.Instance.initPositionPve.y, -46f);
		}
		else
		{
			endPos = VVector3.GetVec3(JalroRio.SingletonBase<CameraMove>.Instance.initPosition.x, JalroRio.SingletonBase<CameraMove>.Instance.initPosition.y, -61.2f);
		}
		nextPhase = false;
		// Phase 2 moves the camera to endPos over 0.8 s. Completion sets the flag that releases
		// the loop below.
		LeanTween.move(mainCamera.gameObject, endPos, 0.8f).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate {
			nextPhase = true;
		});

		while ( !nextPhase ) {
			yield return null;
		}

		if (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY) {
		}

		JalroRio.SingletonBase<UIManager>.Instance.Deactivate<UIBattleCutScene>(); // Activate UI

		if(onComplete != null)
		{
			onComplete(DirectionType.BATTLE_ENTRY);
		}
	}

	private IEnumerator Action_BattleCutScene(OnComplete onComplete) {
		// Deactivate UI
		JalroRio.SingletonBase<UIManager>.Instance.Activate<UIBattleCutScene>(true);

		bool nextPhase = false;
		this.directionCamera.enabled = true;
		this.originalTimeScale = Time.timeScale;
		// With scaled time frozen, every wait below uses realtimeSinceStartup or
		// setIgnoreTimeScale(true). The spawned unit gets UnscaleTimeAnimators so it can still
		// animate.
		Time.timeScale = 0.0f;
		
		TableUnit tableUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>();
		TableUnitCostume tableUnitCostume = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
		TableUnit.Data dataUnit = tableUnit.GetData(JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX());
		TableUnitCostume.Data dataUnitCostume = tableUnitCostume.GetData(JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarCostumeIdx());
		// The prefab comes from the costume row for the selected costume index. The unit is then
		// placed at the origin with no rotation.
		Transform spawnedUnitTransform = JalroRio.SingletonBase<UnitPool>.Instance.RequestSpawn(dataUnitCostume.prefab, this.tr, string.Empty);
		spawnedUnitTransform.position = Vector3.zero;
		spawnedUnitTransform.rotation = Quaternion.identity;
		// The unit stays on the "Direction" layer for the cut scene and is set back to "Unit"
		// before it returns to the pool.
		GlobalFunction.RecursiveSetLayer(spawnedUnitTransform, LayerMask.NameToLayer("Direction"));
		spawnedUnitTransform.gameObject.AddComponent<UnscaleTimeAnimators>();

		for (int index = 0; index < this.battleCutSceneEffects.Length; ++index) {
			this.StartCoroutine(this.PlayEffect(this.battleCutSceneEffects[index]));
		}
		
		Vector3 fromPosition = new Vector3(7f, -0.5f, -4f);
		Vector3 fromRotation = new Vector3(-20f, -24f, 0f);
		Vector3 toPosition = new Vector3(0f, 3f, 5f);
		Vector3 toRotation = new Vector3(0f, 180f, 0f);

		this.directionCameraTransform.position = fromPosition;
		// The camera aims at the unit's "Bip01 Spine1" child. Each phase repeats this lookup per
		// frame so the aim follows the animated bone.
		this.directionCameraTransform.LookAt(GlobalFunction.RecursiveFindChildTransform(spawnedUnitTransform, "Bip01 Spine1").position);
		this.directionCamera.fieldOfView = 60f;

		nextPhase = false;
		float fracTime = 0.5f;
		float startTime = Time.realtimeSinceStartup;
		// Phase 1 holds the camera at fromPosition for 0.5 s of real time while it keeps
		// re-aiming.
		while ( !nextPhase ) {
			nextPhase = ( Time.realtimeSinceStartup >= (startTime + fracTime) );
			this.directionCameraTransform.LookAt(GlobalFunction.RecursiveFindChildTransform(spawnedUnitTransform, "Bip01 Spine1").position);

			yield return null;
		}

		nextPhase = false;
		fracTime = 0.5f;
		startTime = Time.realtimeSinceStartup;
		// The FOV narrows from 60 to 30 over 0.25 s after a 0.25 s delay, so the zoom fills the
		// second half of the 0.5 s move.
		LeanTween.value(this.directionCamera.gameObject, this.directionCamera.fieldOfView, 30f, fracTime * 0.5f).setDelay(fracTime * 0.5f).setIgnoreTimeScale(true).setOnUpdate((float fov) => {
		    this.directionCamera.fieldOfView = fov;
		});
		while ( !nextPhase ) {
			float deltaTime = Time.realtimeSinceStartup - startTime;
			// The interpolation factor is elapsed real time divided by fracTime. For example, 0.25
			// s in gives t = 0.5, halfway along the arc. Unity's Slerp clamps t, so overshoot on
			// the last frame stays at toPosition.
			this.directionCameraTransform.position = Vector3.Slerp(
				fromPosition,
				toPosition,
				deltaTime / fracTime
			);
			this.directionCameraTransform.LookAt(GlobalFunction.RecursiveFindChildTransform(spawnedUnitTransform, "Bip01 Spine1").position);

			nextPhase = ( Time.realtimeSinceStartup >= startTime + fracTime );
			yield return null;
		}

		nextPhase = false;
		// startTime is not reset here, so this waits until 1 s after phase 2 began, which is about
		// 0.5 s of extra hold.
		fracTime = 1f;
		while ( !nextPhase ) {
			nextPhase = ( Time.realtimeSinceStartup >= startTime + fracTime );

			yield return null;
		}

		nextPhase = false;
		fracTime = 0.5f;
		fromPosition = toPosition;
		toPosition = new Vector3(0f, 2f, 5f);
		LeanTween.value(this.directionCamera.gameObject, this.directionCamera.fieldOfView, 60f, fracTime).setIgnoreTimeScale(true).setOnUpdate((float fov) => {
		    this.directionCamera.fieldOfView = fov;
		});
		// The camera drops to (0,2,5) over 0.5 s while the FOV returns to 60, re-aiming on every
		// update.
		LeanTween.move(this.directionCamera.gameObject, toPosition, fracTime).setIgnoreTimeScale(true).setOnUpdate((Vector3 position) => {
		    this.directionCameraTransform.LookAt(GlobalFunction.RecursiveFindChildTransform(spawnedUnitTransform, "Bip01 Spine1").position);
		}, null).setOnComplete(delegate {
			nextPhase = true;
		});
		
		// Sends "SetTrigger" with "tSkill_Cut" to every component in the unit's hierarchy.
		// DontRequireReceiver avoids an error when nothing handles it.
		spawnedUnitTransform.BroadcastMessage("SetTrigger", "tSkill_Cut", SendMessageOptions.DontRequireReceiver);
		while ( !nextPhase ) {
			yield return null;
		}

		nextPhase = false;
		fracTime = 3f;
		// Over 3 s the FOV widens to 90 while the unit spins 360 degrees around the up axis. The
		// spin's completion ends the phase.
		LeanTween.value(this.directionCamera.gameObject, this.directionCamera.fieldOfView, 90f, fracTime).setIgnoreTimeScale(true).setOnUpdate((float fov) => {
		    this.directionCamera.fieldOfView = fov;
		});
		LeanTween.rotateAround(spawnedUnitTransform.gameObject, Vector3.up, 360f, fracTime).setIgnoreTimeScale(true).setOnComplete(delegate {
			nextPhase = true;
		});
		while ( !nextPhase ) {
			yield return null;
		}

		// Close direction
		nextPhase = false;
		fracTime = 0.5f;
		LeanTween.value(this.directionCamera.gameObject, this.directionCamera.fieldOfView, 60f, fracTime).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float fov) => {
		    this.directionCamera.fieldOfView = fov;
		}).setOnComplete(delegate {
			nextPhase = true;
		});
		while ( !nextPhase ) {
			yield return null;
		}
		// After the FOV settles back at 60, a further 0.5 s real-time pause follows before
		// cleanup.
		yield return this.StartCoroutine(this.Wait(0.5f));


		GlobalFunction.RecursiveSetLayer(spawnedUnitTransform, LayerMask.NameToLayer("Unit"));
		JalroRio.SingletonBase<UnitPool>.Instance.ReturnSpawned(spawnedUnitTransform);

		// Time is restored only after the unit goes back to the pool and before the UI and
		// callback. Until this line, scaled-time game logic stays paused.
		Time.timeScale = this.originalTimeScale;

		this.directionCamera.enabled = false;
		
		JalroRio.SingletonBase<UIManager>.Instance.Deactivate<UIBattleCutScene>(); // Activate UI

		if(onComplete != null)
		{
			onComplete(DirectionType.BATTLE_CUT_SCENE);
		}
	}
#endregion

#region Private Functions
	/// <summary>
	/// Waits delayTime in real time, but only when it is positive, because scaled waits would never
	/// end while time is frozen. The effect spawns at offset with an Euler rotation built from
	/// rotate.
	/// </summary>
	private IEnumerator PlayEffect(EffectData effectData) {
		if ( effectData.delayTime > 0 ) {
			yield return StartCoroutine(this.Wait(effectData.delayTime));
		}
		GameObject effectObject = JalroRio.SingletonBase<EffectManager>.Instance.PlayEffect(effectData.effectPrefab, effectData.offset, Quaternion.Euler(effectData.rotate), effectData.scale);
		// A null result skips setup. Otherwise the effect joins the "Direction" layer and gets
		// UnscaledTimeParticles so its particles play during the freeze.
		if ( effectObject != null ) {
			GlobalFunction.RecursiveSetLayer(effectObject.transform, LayerMask.NameToLayer("Direction"));
			effectObject.AddComponent<UnscaledTimeParticles>();
		}
	}

	/// <summary>
	/// Polls realtimeSinceStartup each frame, so Time.timeScale does not affect it. When fTime is
	/// zero or less, it ends without yielding a frame.
	/// </summary>
	private IEnumerator Wait(float fTime) {
		float startTime = Time.realtimeSinceStartup;
		while ( Time.realtimeSinceStartup < (startTime + fTime) ) {
			yield return null;
		}
	}
#endregion
}
