/*
 * Drives the single-card recruit presentation. Init starts a coroutine that loads the backdrop and
 * card effect objects once, one per frame, and attaches them to the single card. Play_SingleCard
 * or Set_Data resets the camera, light, backdrops and cards, then plays the "Gacha
 * SingleDirection" animation. OneCardDown animates the card into its resting pose, and OnSkiped
 * jumps straight there; both end in MoveFinished, which starts the idle bob and makes the card
 * touchable. The card's rotate-finish callback sets IsCardRot and forwards to onCardRotFinish, and
 * Reset runs on every enable so each showing starts from the same state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JalroRio;

public class UIMinionRecruit_Direction : UIGacha_Base
{
	private const int PackageMaxCount = 11;
	
	[Range(1f,1.5f)]
	public float upTimeMin		= 1.2f;
	[Range(1.5f,2.5f)]
	public float upTimeMax		= 1.7f;
	[Range(2f,3f)]
	public float upCameraTime	= 2.4f;
	[Range(-40f,-70f)]
	public float upRadius		= -40f;
	[Range(0f,2f)]
	public float fadeInTime		= 0.3f;
	
	private int 	m_rotCount 		= 0;
	
	private const float kDirectionLightCardValue = 3f;
	private Light   m_lightDirection 	   = null;
	/// <summary>
	/// Intensity the directional light had when LoadEffect first found it. Reset restores it after
	/// OneCardDown or OnSkiped has raised the light to 3.
	/// </summary>
	private float   m_lightDictionBaseValue = 0f;
	
	public UIGacha_Minion_Card ZoomInPackageCard = null;
	
	public UnityEngine.Vector3 FxUpPosition = new UnityEngine.Vector3(0f, -2200f, -4000f);
	
	/// <summary>
	/// Two backdrop variants found in Awake. Start and Reset show the down one and hide the up one,
	/// and SwitchBG swaps them, so only one is visible after any of these calls.
	/// </summary>
	private GameObject 	gacha_bg_up 		= null;
	private GameObject 	gacha_bg_down 		= null;
	
	/// <summary>
	/// True from the start of LoadEffect until its last frame; callers can poll it to know when the
	/// effect objects are attached.
	/// </summary>
	public bool IsLoading { get; set; }
	
	/// <summary>
	/// Invoked from OnDelCardRotateFinish, which Set_Data hands to the single card as its
	/// rotate-finish callback.
	/// </summary>
	public Action onCardRotFinish 		 = null;
	
	/// <summary>
	/// Reset sets this back to ONECARD_UP each time it runs.
	/// </summary>
	public DirectionStep thisStep 		 = DirectionStep.ONECARD_UP;
	
	/// <summary>
	/// Set by Init after starting LoadEffect, so repeated Init calls do not load and attach the
	/// effects again.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// Cleared by Set_Data and set when the card reports that its rotation finished; read through
	/// IsCardRot.
	/// </summary>
	private bool isCardRot = false;
	
	/// <summary>
	/// Both child paths must exist, because FindChild returns null otherwise and reading
	/// .gameObject would throw. Awake runs before the first OnEnable, so Reset can already use
	/// these references.
	/// </summary>
	void Awake()
	{
		gacha_bg_up 			= transform.FindChild("gacha_back/gacha_bg_up").gameObject;
		gacha_bg_down 		= transform.FindChild("gacha_back/gacha_bg_down").gameObject;
	}
	
	void Start()
	{
		// Hides the up backdrop at start so only the down one shows, matching what Reset sets.
		if(gacha_bg_up != null)
		{
			gacha_bg_up.SetActive(false);
		}
	}
    
    /// <summary>
    /// Places an effect under a parent with a local position, rotation and scale. A null object is
    /// ignored, a null parent leaves the current parent in place, and an empty layer name leaves
    /// layers unchanged; otherwise the layer is set on the object and all its children.
    /// </summary>
    private void SetTransform(GameObject effObj, Transform trParent, Vector3 pos, Quaternion rot, Vector3 scale, string layerName = "")
	{
		if (effObj == null) 
		{
			return;
		}
		
		if(trParent != null)
		{
			effObj.transform.parent	   = trParent;
		}
		
		// Applied after reparenting, so the values are relative to the new parent.
		effObj.transform.localPosition = pos;
		effObj.transform.localRotation = rot;
		effObj.transform.localScale	   = scale;
		
		if(!string.IsNullOrEmpty(layerName)) 
		{
			GlobalFunction.RecursiveSetLayer(effObj.transform, LayerMask.NameToLayer(layerName));
		}
	}
	
	public bool IsCardRot
	{
		get
		{
			return isCardRot;
		}
	}
	
	public void Init()
	{
		if (isInit.Equals(false))
		{
			StartCoroutine(LoadEffect());
			
			isInit = true;
		} 
	}
	
	/// <summary>
	/// Loads each effect through PatchManager when it holds the key and through ResourceLoader
	/// otherwise. It yields a frame after each one so the work is spread over frames. In the
	/// Windows editor, a ReApplyShaders component is added to patched instances that lack one.
	/// </summary>
	private IEnumerator LoadEffect()
	{
		IsLoading = true;
		
		var fxTrs = transform.FindChild("FX");
		
		if(FxUp != null)
		{
			FxUp.SetActive(false);
		}
		
		//card0 background
		{
			var effName = "FX_gacha_card_background";
			
			GameObject effObj = null;
			if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
			{
				effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
				if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
				{
					effObj.AddComponent<ReApplyShaders>();
				}
			} 
			else 
			{
				effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
			}
			
			effObj.name 		 = effName;
			
			// The background goes under the FX child at a fixed local offset, on the Gacha layer
			// like every other effect loaded here.
			SetTransform(effObj,	
				         fxTrs.transform, 
				         VVector3.GetVec3(0,11405,-16232), 
				         Quaternion.identity, 
				         Vector3.one, 
				         "Gacha");

			yield return null;
		}	
		
		// The single card's effects are created only while SingleCardData is still null, so a
		// second run of LoadEffect does not attach duplicates.
		if(SingleCardData == null)
		{
			// Single Card Prefab Create
			SingleCardData = transform.FindChild("Single Card/Card").GetComponent<UIGacha_Minion_Card>();
			SingleCardData.CardObject = transform.FindChild("Single Card/Card").gameObject;
			
			//card rot
			{
				var effName = "FX_gacha_single_rotation";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	
				             SingleCardData.transform, 
				             VVector3.GetVec3(0f,0.02f,0f), 
				             Quaternion.identity, 
				             Vector3.one, 
				             "Gacha");
				
				// The card keeps a reference to each effect it owns so it can show and hide them
				// later.
				SingleCardData.FxRotation = effObj; 	
				
				yield return null;
			}
			
			//Hikari
			{
				var effName = "FX_gacha_single_card_Hikari";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	
				             SingleCardData.transform, 
				             VVector3.GetVec3(0f,0f,0.001f), 
				             Quaternion.Euler(new UnityEngine.Vector3(90f,0f,0f)), 
				             VVector3.GetVec3(2.58f,1f,2.66f), 
				             "Gacha");
							
				SingleCardData.FxCardHikari = effObj;
				
				yield return null;
			}
			
			//card1 back 
			{
				var effName = "FX_gacha_single_cardback";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	 
				             SingleCardData.transform, 
				             VVector3.GetVec3(0f,0.01f,0f), 
				             Quaternion.identity, 
				             Vector3.one,
				             "Gacha");
				
				SingleCardData.FxCardBack = effObj;
				
				yield return null;
			}
			
			//card1 tail 
			{
				var effName = "FX_card_gacha_tail";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	 
				             SingleCardData.transform, 
				             Vector3.zero, 
				             Quaternion.identity, 
				             Vector3.one,
				             "Gacha");
				
				SingleCardData.FxTail = effObj;
				
				yield return null;
			}
				
			// Two null entries go in first, so the hero backlight lands at FxRarity index 2 and
			// the legend backlight at index 3.
			SingleCardData.FxRarity.Add(null);
			SingleCardData.FxRarity.Add(null);
			
			//card1 rare
			{
				var effName = "FX_card_backlight_hero";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	 
				             SingleCardData.transform, 
				             Vector3.zero, 
				             Quaternion.identity, 
				             Vector3.one,
				             "Gacha");
				
				SingleCardData.FxRarity.Add(effObj);
				
				yield return null;
			}
			
			//card1 super_rare
			{
				var effName = "FX_card_backlight_legend";
				
				GameObject effObj = null;
				if (GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effName))
				{
					effObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effName);
					if(effObj != null && Application.platform == RuntimePlatform.WindowsEditor && effObj.GetComponent<ReApplyShaders>() == null)
					{
						effObj.AddComponent<ReApplyShaders>();
					}
				} 
				else 
				{
					effObj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.EFFECT,effName);
				}
				
				effObj.name 		 = effName;
				
				SetTransform(effObj,	 
				             SingleCardData.transform, 
				             Vector3.zero, 
				             Quaternion.identity, 
				             Vector3.one,
				             "Gacha");
				
				SingleCardData.FxRarity.Add(effObj);
				yield return null;
			}	
			
			// FrontInit runs, then AllDisable, so the card starts with its effects hidden until
			// the direction shows them.
			SingleCardData.FrontInit();
			SingleCardData.AllDisable();
			
			// Frees assets that are no longer referenced now that the instances exist.
			Resources.UnloadUnusedAssets();
		}
		
		// The group is instantiated only when no child has this name. Instantiate names the copy
		// with a "(Clone)" suffix, so renaming it is what lets this check find it on later runs.
		if(transform.FindChild("Gacha LightGroup") == null)
		{
			GameObject obj 		  = Resources.Load("UI/Gacha LightGroup") as GameObject;
			obj					  = GameObject.Instantiate(obj) as GameObject;
			obj.name = "Gacha LightGroup";
			obj.transform.parent  = this.transform;
			
			Resources.UnloadUnusedAssets();
		}
		
		// The light and its starting intensity are cached only once, so later runs do not record
		// an already raised intensity as the base.
		if(m_lightDirection == null && transform.FindChild("Directional light") != null)
		{
			m_lightDirection = transform.FindChild("Directional light").GetComponent<Light>();
			m_lightDictionBaseValue = m_lightDirection.intensity;
		}
		
		// One more frame passes before IsLoading goes false.
		yield return null;
		
		IsLoading = false;
	}
	
	void OnEnable()
	{
		// Every enable starts from the reset state, so reopening the panel does not show the
		// previous result's pose.
		Reset ();
	}

	private void SwitchBG()
	{
		gacha_bg_down.SetActive(false);
		gacha_bg_up.SetActive(true);
	}	
	
	/// <summary>
	/// Clears the stage for the card landing. It parks the card at y 5000, keeping x and z, and
	/// starts the fade texture moving out. It then cancels every running LeanTween, hides FxUp and
	/// puts the camera at (0, 11300, -20000), tilted 10 degrees about X.
	/// </summary>
	void OnFadeOut ()
	{
		Vector3 tempPosition = SingleCardData.GetLocalPosition;
		SingleCardData.Set_Position(VVector3.GetVec3(tempPosition.x, 5000, tempPosition.z));
		
		FadeTexture.MoveOut();	
		
		LeanTween.cancelAll();
		
		if(FxUp != null)
		{
			FxUp.SetActive(false);
		}
		GachaCamera.transform.localPosition = VVector3.GetVec3(0, 11300, -20000);
		GachaCamera.transform.rotation = UnityEngine.Quaternion.Euler(10,0,0);		
	}
		
	/// <summary>
	/// Skips the animated direction and puts everything in its end state. OnFadeOut runs first
	/// because it cancels all tweens, so the zero-duration tweens started afterward survive. The
	/// move's completion calls MoveFinished(-1) to start the idle bob.
	/// </summary>
	public void OnSkiped()
	{
		GetComponent<Animation>().Stop();
		FadeTexture.clear_MoveinCallBack();
		
		SwitchBG();
		
		OnFadeOut();
		
		if(m_lightDirection != null)
		{
			m_lightDirection.intensity = 3f;
		}
		
		SoundManager.StopSFX();
		SingleCardData.CardObject.SetActive(true);
		SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -25, 0));
		LeanTween.moveLocalY(SingleCardData.CardObject, 23300, 0).setEase(LeanTweenType.easeInCubic);
		SingleCardData.FxTail.SetActive(true);
		SingleCardData.Set_Position(VVector3.GetVec3(SingleCardData.GetLocalPosition.x, 7000, SingleCardData.GetLocalPosition.z));
		LeanTween.
			moveLocal(SingleCardData.CardObject, VVector3.GetVec3(-20, 11300, -4876), 0).
			setEase(LeanTweenType.easeInOutBack).
			setOnComplete(()=>{MoveFinished(-1);});
		SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -90, 0));
		// Unlike the move, the spin from -90 to 0 on Y still takes 0.3 seconds.
		LeanTween.rotateLocal(SingleCardData.CardObject, VVector3.GetVec3(-90, 0, 0), 0.3f).
					setEase(LeanTweenType.easeInOutBack);
		SingleCardData.Set_Scale(VVector3.GetVec3(6000, 6000, 6000));
		LeanTween.rotateX(this.GachaCamera.gameObject, 0, 0).setEase(LeanTweenType.easeOutCubic);
		GetComponent<Animation>().Stop();
	}
	
	public bool IsPlayAnimation()
	{
		return GetComponent<Animation>().isPlaying;
	}
	
	/// <summary>
	/// Animated counterpart of the skip. The card starts at y 7000 and eases to (-20, 11300, -4876)
	/// over 0.4 seconds while turning from -90 to 0 on Y, and the camera tilts back to 0 on X over
	/// 0.5 seconds; the move's completion calls MoveFinished(-1).
	/// </summary>
	public void OneCardDown()
	{
		if(m_lightDirection != null)
		{
			m_lightDirection.intensity = 3f;
		}
		SingleCardData.Set_Position(VVector3.GetVec3(SingleCardData.GetLocalPosition.x, 7000, SingleCardData.GetLocalPosition.z));
		LeanTween.
			moveLocal(SingleCardData.CardObject, VVector3.GetVec3(-20, 11300, -4876), 0.4f).
			setEase(LeanTweenType.easeInOutBack).
			setOnComplete(()=>{MoveFinished(-1);});
		
		SingleCardData.Set_Rotation(VVector3.GetVec3(-90, -90, 0));
		LeanTween.rotateLocal(SingleCardData.CardObject, VVector3.GetVec3(-90, 0, 0), 0.4f).
					setEase(LeanTweenType.easeInOutBack);
	
		SingleCardData.Set_Scale(VVector3.GetVec3(6000, 6000, 6000));
		LeanTween.rotateX(this.GachaCamera.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutCubic);
	}

	/// <summary>
	/// Starts the idle state once a card has landed. An index of 0 or more selects a
	/// PackageCardData entry, -1 selects the single card, and any other negative value does
	/// nothing. The card bobs forever in a 1-second ping-pong, 10 units for a package card and 20
	/// for the single card (a single card resting at y 11300 moves between 11300 and 11320). It
	/// also becomes touchable, shows its back effect and hides its tail.
	/// </summary>
	private void MoveFinished(int array)
	{
		if(array >= 0)
		{
			// Only package cards record their rest position before the bob begins.
			PackageCardData[array].oriposition = PackageCardData[array].CardObject.transform.localPosition;
			LeanTween.moveLocalY(PackageCardData[array].CardObject, PackageCardData[array].CardObject.transform.localPosition.y + 10, 1)
				.setLoopPingPong(-1);
			PackageCardData[array].FxCardBack.SetActive(true);
			PackageCardData[array].isTouch = true;
			PackageCardData[array].FxTail.SetActive(false);
		}
		else if(array == -1)
		{
			LeanTween.moveLocalY(SingleCardData.CardObject, SingleCardData.CardObject.transform.localPosition.y + 20, 1)
				.setLoopPingPong(-1);
			SingleCardData.FxCardBack.SetActive(true);
			SingleCardData.isTouch = true;
			SingleCardData.FxTail.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns the step, light, character animation, camera, cards and backdrops to their starting
	/// values. Most members are null-checked so this can run before LoadEffect has created the
	/// single card; the backdrop objects are used directly.
	/// </summary>
	void Reset()
	{
		thisStep = DirectionStep.ONECARD_UP;
		
		if(m_lightDirection != null)
		{
			m_lightDirection.intensity = m_lightDictionBaseValue;
		}
	
		if(CharacterAnimation != null)
		{
			CharacterAnimation.Play("sei_idle");
		}
		
		if(FxUp != null)
		{
			FxUp.SetActive(false);
		}
		
		if(GachaCamera != null)
		{
			GachaCamera.transform.localPosition = VVector3.GetVec3(0, 230, -22000);
			GachaCamera.transform.rotation = Quaternion.identity;
			GachaCamera.transform.localScale = Vector3.one;
		}
		
		if(SingleCardData != null)
		{
			// Cards are parked below the view at y -2277, the single card at scale 3000 and
			// package cards at 1500.
			SingleCardData.Set_Position(VVector3.GetVec3(-20, -2277, -4876));
			SingleCardData.Set_Scale(VVector3.GetVec3(3000, 3000, 3000));
			SingleCardData.OnReset();
			SingleCardData.AllDisable();
		}
		
		if(PackageCardData != null)
		{
			for(int i=0; i<PackageCardData.Count; i++)
			{
				PackageCardData[i].Set_Position(VVector3.GetVec3(-20, -2277, -4876));
				PackageCardData[i].Set_Scale(VVector3.GetVec3(1500, 1500, 1500));
				PackageCardData[i].OnReset();
				PackageCardData[i].AllDisable();
			}	
		}
		
		gacha_bg_up.SetActive(false);
		gacha_bg_down.SetActive(true);
		
		m_rotCount = 0;
	}

	/// <summary>
	/// All tweens are cancelled and the animation is stopped before Reset, so nothing from a
	/// previous showing keeps moving the card or camera once the clip starts.
	/// </summary>
	public void Play_SingleCard()
	{
		LeanTween.cancelAll();
        LeanTween.init();
		GetComponent<Animation>().Stop();
		
		Reset();
		
		GetComponent<Animation>().Play("Gacha SingleDirection");
	}
	
	/// <summary>
	/// Stops every coroutine started on this component, then marks the rotation as done and calls
	/// onCardRotFinish if it is set.
	/// </summary>
	private void OnDelCardRotateFinish()
	{
		StopAllCoroutines();

		isCardRot = true;

		if (onCardRotFinish != null)
		{
			onCardRotFinish();
		}
	}
	
	/// <summary>
	/// Keeps at most one card zoomed in: the previous card is zoomed out before the new one is
	/// stored.
	/// </summary>
	private void RotationCard_ZoomIn(UIGacha_Minion_Card card)
	{
		if(ZoomInPackageCard != null) ZoomInPackageCard.ZoomOutCard();
		ZoomInPackageCard = null;
		ZoomInPackageCard = card;
	}	
	
	/// <summary>
	/// Enables the camera, clears IsCardRot and hands the item index and count to the single card
	/// with OnDelCardRotateFinish as its callback, then plays the direction.
	/// </summary>
	public void Set_Data(ItemData listData)
	{
		GachaCamera.enabled = true;
		
		isCardRot = false;
		
		try
		{
			GetSingleCard.SetData(listData.ItemIdx, listData.ItemCount, OnDelCardRotateFinish, null);
		
			Play_SingleCard();	
		}
		catch(UnityException e)
		{
			// Reached only for a UnityException. Because SetData threw, Play_SingleCard was
			// skipped, and other exception types propagate.
			PopupManager.instance.AddPopup("Error",e.Message,PopupManager.POPUPTYPE.OK, null, null, true);
		}
		
	}	
	
	/// <summary>
	/// Performs the same cleanup as Play_SingleCard without starting the animation.
	/// </summary>
	public void ResetDirection()
	{
		LeanTween.cancelAll();
		LeanTween.init();
		GetComponent<Animation>().Stop();
		
		Reset();
	}
	
	public enum DirectionStep
	{
		ONECARD_UP = 0, 
		ONECARD_DOWN,
	}
}
