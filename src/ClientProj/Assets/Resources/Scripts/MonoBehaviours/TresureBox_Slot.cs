/*
 * Runs the reveal of one treasure-box reward: a box model drops in, shakes and opens, and the
 * reward card pops up with a bar showing the player's holdings. Setting LeagueIdx instantiates the
 * box model and caches its Animator and glow effect, Create fills the card and primes the bar, and
 * SetActive caches the item transform, so all three must run before Play or SkipPlay. Play chains
 * Drop_Box, Shake, a pause, AniStep_One and AniStep_Two in one coroutine, then SliderAnimation;
 * SkipPlay cancels that chain and jumps to the final state. Disabling the object destroys the box
 * instance, so LeagueIdx has to be set again before the next play.
 */
using UnityEngine;
using System.Collections;
using Global;
using JalroRio;

public class TresureBox_Slot : MonoBehaviour 
{
	/// <summary>
	/// Seconds taken by the drop tween, and also by the wait that follows it.
	/// </summary>
	public const float boxDropTime = 0.7f;
	/// <summary>
	/// Serves as both the shake wait and the card's pop-in scale time in AniStep_Two.
	/// </summary>
	public const float boxShakeTime = 0.3f;
	/// <summary>
	/// Pause between the end of Shake and the item reveal.
	/// </summary>
	public const float boxOpenWaitTime = 1.0f;
	/// <summary>
	/// Nothing here sets this true, so AniStep_One takes the snap-to-final branch.
	/// </summary>
	bool itemMove = false;
    public bool isView = false;

    const string PVE_BoxPath = "TreasureBox_PVE";

	private int _leagueidx = 0;
	/// <summary>
	/// Zero loads the PVE box prefab by its fixed path; any other value looks up that league's row
	/// and loads its box_prefab. If the row or prefab is missing, nothing is instantiated and
	/// animator and fxTresaureBox keep their earlier values.
	/// </summary>
	public int LeagueIdx
    {
        get { return _leagueidx; }
        set
        {
            _leagueidx = value;

			GameObject __prefabobj = null;

            if (value == 0)
            {
				__prefabobj = ResourceLoader.GetPrefab(ResourceLoader.DATA.PREFAB, PVE_BoxPath) as GameObject;
            }
			else
			{
				TablePVPLeague.Data __leaguedata = TableManager.Instance.Get<TablePVPLeague>().GetData(value);
				if(__leaguedata != null)
				{
					__prefabobj = ResourceLoader.GetPrefab(ResourceLoader.DATA.PREFAB, __leaguedata.box_prefab) as GameObject;
				}
			}
				
			if(__prefabobj != null)
			{
				__prefabobj = GameObject.Instantiate(__prefabobj, transform) as GameObject;
				// The rename lets the FindChild path below reach the effect inside this instance.
				__prefabobj.transform.name = "TreasureBox";
				__prefabobj.transform.localRotation = boxRot;
				// The model is scaled up 230 times and parked at boxDropStartPos until Drop_Box
				// brings it down.
				__prefabobj.transform.localScale = VVector3.GetVec3(230f,230f,230f);
				animator = __prefabobj.GetComponent<Animator>();
				animator.transform.localPosition = boxDropStartPos;
				fxTresaureBox = transform.FindChild("TreasureBox/FX_BR_TreasureBox").gameObject;
				fxTresaureBox.gameObject.SetActive(false);
				fxTresaureBox.transform.localPosition = VVector3.GetVec3(-0.02f, 0.107f, 0f);
				fxTresaureBox.transform.localScale = Vector3.one;
			}
        }
	}

	/// <summary>
	/// Display data for one reward, passed by value to Create and kept in rewardItemInfo.
	/// </summary>
	public struct ItemInfo
	{
		public ItemData item_data;
		public string itemName;
		public UIAtlas atlas;
		public string sprName;
		public bool isNew;
		public int boxnumber;

		public ItemInfo(ItemData _item_data, string _itemname, UIAtlas _atlas, string _sprname, bool _isnew, int _boxnumber)
		{
			item_data = _item_data;
			itemName = _itemname;
			atlas = _atlas;
			sprName = _sprname;
			isNew = _isnew;
			boxnumber = _boxnumber;
		}
	}

	/// <summary>
	/// The box falls from 500 to -250, 750 units in local y.
	/// </summary>
	Vector3 boxDropStartPos = new Vector3(0f, 500f, 0f);
	Vector3 boxDropEndPos = new Vector3(0f, -250f, 0f);
	/// <summary>
	/// Fixed tilt applied at instantiation and again on skip, so any shake rotation is undone.
	/// </summary>
	Quaternion boxRot = Quaternion.Euler(10f, -150f, 3f);

	UISprite _itemsprite = null;

	/// <summary>
	/// Each of these lazy getters looks its child up by path once and caches it; a missing child
	/// throws on GetComponent instead of returning null, so the null checks in Create only cover a
	/// missing component.
	/// </summary>
	UISprite itemSprite
	{
		get 
		{
			if(_itemsprite == null)
			{
				_itemsprite = transform.FindChild("Item/Icon").GetComponent<UISprite>();
			}
			return _itemsprite; 
		}
		set {  _itemsprite = value; }
	}

	UILabel _itemcount = null;


	UILabel itemCount
	{
		get 
		{ 
			if(_itemcount == null)
			{
				_itemcount = transform.FindChild("Item/count Label").GetComponent<UILabel>();
			}
			return _itemcount; 
		}
		set { _itemcount = value; }
	}

	UILabel _itemlabel = null;
	UILabel itemName
	{
		get 
		{ 
			if(_itemlabel == null)
			{
				_itemlabel = transform.FindChild("Item/name Label").GetComponent<UILabel>();
			}
			return _itemlabel; 
		}
		set {  _itemlabel = value; }
	}

	UISliderInfo _sliderinfo = null;
	UISliderInfo sliderInfo
	{
		get 
		{ 
			if(_sliderinfo == null)
			{
				_sliderinfo = transform.FindChild("Item/slider").GetComponent<UISliderInfo>();
			}
			return _sliderinfo; 
		}
		set {  _sliderinfo = value; }
	}

	UILabel _sliderlabel = null;
	UILabel sliderLabel
	{
		get 
		{ 
			if(_sliderlabel == null)
			{
				_sliderlabel = transform.FindChild("Item/slider/group/Label").GetComponent<UILabel>();
			}
			return _sliderlabel; 
		}
		set {  _sliderlabel = value; }
	}

	NguiAnim _newmarkanim = null;

	NguiAnim newMarkAnimation
	{
		get
		{
			if(_newmarkanim == null)
			{
				_newmarkanim = transform.FindChild("Item/new").GetComponent<NguiAnim>();
			}
			return _newmarkanim;
		}
		set { _newmarkanim = value; }
	}


	/// <summary>
	/// The card's rest position; itemStartPos is only used by the sliding branch of AniStep_One.
	/// </summary>
	Vector3 itemStartPos = new Vector3(0f, -85f, -100f);
	Vector3 itemFinishPos = new Vector3(0f, -70f, -100f);

	public float delay = 0f;
	public Animator animator;
	NguiAnim _itemanim = null;
	NguiAnim itemAnim
	{
		get 
		{ 
			if(_itemanim == null)
			{
				_itemanim = transform.FindChild("Item").GetComponent<NguiAnim>();
			}
			return _itemanim; 
		}
		set { _itemanim = value; }
	}

	/// <summary>
	/// Holds whichever step Coroutine_OpenBox is currently waiting on.
	/// </summary>
	IEnumerator playingEnumrator;
	/// <summary>
	/// Cached by SetActive; AniStep_One, AniStep_Two and Coroutine_SkipOpen rely on it being set
	/// first.
	/// </summary>
	Transform itemTransform;
	GameObject fxTresaureBox;

	GameObject m_fxBrCard = null;
	/// <summary>
	/// The card effects are reset to the card's origin and unit scale only on their first lookup.
	/// </summary>
	GameObject fxBrCard
	{
		get
		{
			if(m_fxBrCard == null)
			{
				m_fxBrCard = transform.FindChild("Item/FX_BR_Card").gameObject;
				m_fxBrCard.transform.localPosition = Vector3.zero;
				m_fxBrCard.transform.localScale = Vector3.one;
			}
			return m_fxBrCard;
		}
	}

	GameObject m_fxBrBoom = null;
	GameObject fxBrBoom
	{
		get
		{
			if(m_fxBrBoom == null)
			{
				m_fxBrBoom = transform.FindChild("Item/FX_BR_Card_boom").gameObject;
				m_fxBrBoom.transform.localPosition = Vector3.zero;
				m_fxBrBoom.transform.localScale = Vector3.one;
			}
			return m_fxBrBoom;
		}
	}

	bool m_isSkiped = false;

	public ItemInfo rewardItemInfo;

	/// <summary>
	/// Fills the card from info and primes the progress bar, so that the later SliderAnimation
	/// shows the reward being added.
	/// </summary>
	public void Create(ItemInfo info)
	{
		rewardItemInfo = info;

		if(itemSprite != null)
		{
			itemSprite.atlas = rewardItemInfo.atlas;
			itemSprite.spriteName = rewardItemInfo.sprName;
		}
		
		if(itemCount != null)
		{
			itemCount.text = "x " + rewardItemInfo.item_data.ItemCount.ToString("#,0");
		}

		if(itemName != null)
		{
			itemName.text = rewardItemInfo.itemName;
		}
		
		isView = true;
		delay = 0f;

		switch(rewardItemInfo.item_data.ItemType)
		{
			case EDEF_ITEM_TYPE.GOLD:
				// If the reward exceeds the gold held, the shown count is cut down to that amount;
				// for example, gold 50 with a reward of 80 shows x 50 and the bar starts at 0.
				if(UserDataManager.Instance.users.Gold - rewardItemInfo.item_data.ItemCount < 0)
				{
					rewardItemInfo.item_data.SetData_Count(UserDataManager.Instance.users.Gold);
				}
				// The bar starts at holdings minus the reward, so SliderAnimation's AddValue of
				// the reward count moves it toward the current total, out of a Gold_Max cap.
				sliderInfo.Set(UserDataManager.Instance.users.Gold - rewardItemInfo.item_data.ItemCount, UserDataManager.Instance.users.Gold_Max);
				sliderInfo.infoType = UISliderInfo.INFOTYPE.NORMAL;
				sliderInfo.itemType = rewardItemInfo.item_data.ItemType;
				sliderInfo.maxOver = false;
				break;
			case EDEF_ITEM_TYPE.LIME:
				if(UserDataManager.Instance.users.Lime - rewardItemInfo.item_data.ItemCount < 0)
				{
					rewardItemInfo.item_data.SetData_Count(UserDataManager.Instance.users.Lime);
				}
				sliderInfo.Set(UserDataManager.Instance.users.Lime - rewardItemInfo.item_data.ItemCount, UserDataManager.Instance.users.Lime_Max);
				sliderInfo.infoType = UISliderInfo.INFOTYPE.NORMAL;
				sliderInfo.itemType = rewardItemInfo.item_data.ItemType;
				sliderInfo.maxOver = false;
				break;
			case EDEF_ITEM_TYPE.HONOR_POINT:
				// Honor points use the current count itself as the bar's maximum.
				sliderInfo.Set(UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.HONOR_POINT) - rewardItemInfo.item_data.ItemCount, UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.HONOR_POINT));
				sliderInfo.infoType = UISliderInfo.INFOTYPE.NORMAL;
				sliderInfo.itemType = rewardItemInfo.item_data.ItemType;
				sliderInfo.maxOver = false;
				break;
			case EDEF_ITEM_TYPE.WING:
				// Unlike gold and lime, the reward count is not clamped here.
				sliderInfo.Set(UserDataManager.Instance.users.Wing - rewardItemInfo.item_data.ItemCount, UserDataManager.Instance.users.Wing_Max);
				sliderInfo.infoType = UISliderInfo.INFOTYPE.NORMAL;
				sliderInfo.itemType = rewardItemInfo.item_data.ItemType;
				sliderInfo.maxOver = false;
				break;
			// Minions show experience toward the next level rather than a count; the level and EXP
			// come from the user's minion data, and the needed amount comes from the level table,
			// indexed by the unit's rarity.
			case EDEF_ITEM_TYPE.MINION:
				sliderInfo.itemType = rewardItemInfo.item_data.ItemType;
				sliderInfo.maxOver = true;
				int level = GlobalFunction.GetUserMinionInfo(rewardItemInfo.item_data.ItemIdx).Unit_Level;
				TableLevel.Data levelData = TableManager.Instance.Get<TableLevel>().GetData(level);
				itemName.text = string.Format(GlobalFunction.GetString(10040217), level, rewardItemInfo.itemName);
				UserDataManager.Users_Minion userMinion = UserDataManager.Instance.users_minions[rewardItemInfo.item_data.ItemIdx];
				TableUnit.Data tbUnitData = GlobalFunction.GetTableUnit(rewardItemInfo.item_data.ItemIdx);
				int current = userMinion.Unit_EXP;
				int max = levelData.minion_need_cnt[(int)tbUnitData.rarity];
				// Enough EXP to level shows a full single bar; for example, EXP 12 with 10 needed
				// gives SetMinion(1, 1), while EXP 4 of 10 gives a DOUBLE bar at 4 of 10. Either
				// way the label shows the raw numbers.
				if(current >= max)
				{
					sliderInfo.infoType = UISliderInfo.INFOTYPE.NORMAL;
					sliderInfo.SetMinion(1, 1);
					sliderLabel.text = string.Format(GlobalFunction.GetString(10080024), current, max);
				}
				else
				{
					sliderInfo.infoType = UISliderInfo.INFOTYPE.DOUBLE;
					sliderInfo.SetMinion(current, max);
					sliderLabel.text = string.Format(GlobalFunction.GetString(10080024), current, max);
				}
				break;
		}
	}

	/// <summary>
	/// Shows or hides the whole slot and resets its parts; itemTransform is cached first because
	/// the hide branch and the play steps need it.
	/// </summary>
	public void SetActive(bool isActivate)
	{
		if(itemTransform == null)
		{
			itemTransform = transform.FindChild("Item");
		}

		gameObject.SetActive(isActivate);
		
		if(isActivate)
		{
			if(animator != null)
			{
				// Returns the box to its default state and hides it until Coroutine_OpenBox shows
				// it again.
				animator.Play(0);
				animator.gameObject.SetActive(false);
			}

			if(fxTresaureBox != null)
			{
				fxTresaureBox.SetActive(false);
			}
		}
		else
		{
			// If the slot was active, OnDisable has already run and destroyed the box instance by
			// now; only the card and its effects are hidden here.
			itemTransform.gameObject.SetActive(false);
			if(fxBrCard != null)
			{
				fxBrCard.SetActive(false);
			}
			if(fxBrBoom != null)
			{
				fxBrBoom.SetActive(false);
			}
		}
	}

	public void Play()
	{
		m_isSkiped = false;
		// Stopping first keeps a restart or a skip from running two sequences on the same box.
		StopAllCoroutines();
		StartCoroutine(Coroutine_OpenBox());
	}

	public void SkipPlay()
	{
		m_isSkiped = true;
		StopAllCoroutines();
		StartCoroutine(Coroutine_SkipOpen());
	}

	IEnumerator Coroutine_OpenBox()
	{
		animator.gameObject.SetActive(true);
		// A zero-length crossfade snaps the box to its closed pose; waiting for end of frame lets
		// that take effect before the drop starts.
		animator.CrossFade("Closed", 0f);

		yield return YieldInsturctionCache.WaitForEndOfFrame;

		playingEnumrator = Drop_Box();
		yield return playingEnumrator;
		playingEnumrator = Shake();
		yield return playingEnumrator;
		yield return YieldInsturctionCache.WaitForSeconds(boxOpenWaitTime);
		playingEnumrator = AniStep_One();
		yield return playingEnumrator;
		playingEnumrator = AniStep_Two();
		yield return playingEnumrator;
		
		SliderAnimation();
	}

	IEnumerator Coroutine_SkipOpen()
	{
		// Stops the drop tween and the endless shake so they don't fight the snapped pose below.
		if(LeanTween.isTweening(animator.gameObject))
		{
			LeanTween.cancel(animator.gameObject);
		}
		
		// Normalized time 2 starts the Open clip past its end, so it shows the open pose at once.
		animator.Play("Open", -1, 2f);
		
		animator.transform.localPosition = boxDropEndPos;
		animator.transform.localRotation = boxRot;
		
		fxTresaureBox.SetActive(false);
		fxBrCard.SetActive(false);

		// Snaps the card to its final frame and shows it, then runs the pop-in and the bar fill as
		// the normal path does.
		if(playingEnumrator != AniStep_Two())
		{
			itemAnim.Stop();
			itemAnim.PlayForwardLastFrame();
			itemTransform.gameObject.SetActive(true);
			playingEnumrator = AniStep_Two();
			yield return playingEnumrator;

			SliderAnimation();
		}
	}

	IEnumerator Drop_Box()
	{
		// Ease-in cubic makes the box accelerate like a fall; the wait matches the tween length,
		// so the next step starts on landing.
		LTDescr leanTween = LeanTween.moveLocalY(animator.gameObject, boxDropEndPos.y, boxDropTime).setEase(LeanTweenType.easeInCubic);
		yield return YieldInsturctionCache.WaitForSeconds(boxDropTime);
	}

	IEnumerator Shake()
	{
		// Shake angle is 40 × 0.2 = 8 degrees around the local (1, 0, 1) axis.
		float height = 40f;
		float shakeAmt = height * 0.2f;
		
		// The shake repeats forever; the value tween beside it shrinks its amount from 8 to 0 over
		// one second, so the box settles while the lid opens.
		LTDescr shakeTween = LeanTween.rotateAroundLocal(animator.gameObject, VVector3.GetVec3(1f, 0f, 1f), shakeAmt, boxShakeTime).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(-1);
		LeanTween.value(animator.gameObject, shakeAmt, 0, 1.0f).setOnUpdate(
			(float val) =>
			{
				shakeTween.setTo(VVector3.GetVec3(1f, 0f, 1f) * val);
			}
		).setEase(LeanTweenType.easeOutQuad);
		// Only 0.3 seconds are waited, so Open plays and the glow shows while the shake is still
		// dying down.
		yield return YieldInsturctionCache.WaitForSeconds(boxShakeTime);
		
		animator.Play("Open");
		fxTresaureBox.SetActive(true);
	}

	IEnumerator AniStep_One()
	{
		itemTransform.gameObject.SetActive(true);
		
		// The sliding branch starts the card 15 units lower (-85 against -70) and moves it over
		// the card's own move-in time; the other branch snaps it straight to its end frame and
		// position.
		if(itemMove)
		{
			if(fxBrCard != null)
			{
				fxBrCard.SetActive(true);
			}
			
			itemAnim.PlayForwardFirstFrame();
			itemAnim.MoveIn();
			
			itemTransform.localPosition = itemStartPos;
			LeanTween.moveLocalY(itemTransform.gameObject, itemFinishPos.y - itemStartPos.y, itemAnim.MoveInTime());
			yield return YieldInsturctionCache.WaitForSeconds(itemAnim.MoveInTime());

		}
		else
		{
			itemAnim.Stop();
			itemAnim.PlayForwardLastFrame();
			itemTransform.transform.localPosition = itemFinishPos;
		}
	}

	IEnumerator AniStep_Two()
	{
 		// The card glow is swapped for a burst as the card scales up with a slight overshoot.
 		fxBrCard.SetActive(false);
		fxBrBoom.SetActive(true);
		
		float time = boxShakeTime;
		LeanTween.scale(itemTransform.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutBack);
		yield return YieldInsturctionCache.WaitForSeconds(time);
		
		// The new mark plays only for new items whose mark animation's isState is not already set.
		if(rewardItemInfo.isNew && !newMarkAnimation.isState)
		{
			newMarkAnimation.MoveIn();
		}
		
		sliderInfo.gameObject.SetActive(true);
		yield return YieldInsturctionCache.WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Minions return early because Create already drew their bar in full; other types add the
	/// reward count to the primed bar.
	/// </summary>
	void SliderAnimation()
	{
		if(rewardItemInfo.item_data.ItemType == EDEF_ITEM_TYPE.MINION)
			return;

		sliderInfo.AddValue(rewardItemInfo.item_data.ItemCount, 0);
	}

	void Set_ItemInfo(TableItem.Data dataItem)
	{

	}

	/// <summary>
	/// Destroying the box instance here means each enable needs LeagueIdx set again before Play,
	/// and clearing animator makes SetActive skip it in the meantime.
	/// </summary>
	void OnDisable()
	{
		if(animator != null)
		{
			Destroy(animator.gameObject);
			animator = null;
		}
	}
}
