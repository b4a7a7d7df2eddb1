/*
 * Builds and shows a row of reward slots after a battle. Add_Box clones the template slot for an
 * index when needed, fills it, moves it into the grid, counts it in getAddBox and keeps it hidden.
 * Open shows the slots flagged for view and starts Reposition. Reposition narrows the grid cells
 * when more than five slots were added, plays the slots a frame later and turns the effect on
 * after two seconds. SlotSkip jumps straight to that end state, and SlotClosed hides everything
 * and zeroes the counters so the cloned slots can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TresureBox : MonoBehaviour {
	/// <summary>
	/// Once more slots than this are added, the grid cells get narrower.
	/// </summary>
	private const int max = 5;
	public TresureBox_Slot					baseSlot;
	private List<TresureBox_Slot>	listSlot;
	private UIGrid rewardtable;
	private ResourceAttacher effect;

	private int boxcnt = 0;

	/// <summary>
	/// Counts the slots filled by Add_Box since the last SlotClosed, rising by one per successful
	/// add.
	/// </summary>
	public byte getAddBox
	{
		get;
		set;
	}

	/// <summary>
	/// Found under the child "Grid" on first use and cached after that.
	/// </summary>
	private UIGrid RewardTable
	{
		get
		{
			if(rewardtable == null)
			{
				rewardtable = transform.FindChild("Grid").GetComponent<UIGrid>();
			}

			return rewardtable;
		}
	}
	private ResourceAttacher Effect
	{
		get
		{
			if(effect == null)
			{
				effect = transform.FindChild("Effect").GetComponent<ResourceAttacher>();
				// The flag is cleared once, on the first lookup only.
				effect.targetActivate = false;
			}

			return effect;
		}
	}

	public void Open()
	{
		baseSlot.SetActive(false);

		if(listSlot != null)
		{
			for(int i =0; i<listSlot.Count; i++)
			{
				if(listSlot[i].isView == true)
				{
					listSlot[i].SetActive(true);
				}
				else
				{
					listSlot[i].SetActive(false);
				}
			}
		}

		StartCoroutine(Reposition());
	}

	IEnumerator Reposition()
	{
		if(getAddBox > max) {
			// With 7 boxes each cell is 245 - 77 = 168 wide. With 5 or fewer boxes the width stays
			// at 245.
			RewardTable.cellWidth = (245 - (11 * getAddBox));
		}
		else {
			RewardTable.cellWidth = 245;
		}


		RewardTable.enabled = true;
		RewardTable.Reposition();

		Effect.SetActive(false);

		// Waiting one frame lets the grid layout settle before the slots start playing.
		yield return YieldInsturctionCache.WaitForEndOfFrame;

		if(listSlot != null)
		{
			for(int i =0; i<listSlot.Count; i++)
			{
				if(listSlot[i].isView == true)
				{
					listSlot[i].Play();
				}
			}
		}

		// The 2-second wait comes before the effect. A skip during the wait may already have
		// activated it, hence the check.
		yield return YieldInsturctionCache.WaitForSeconds(2f);

		if(!Effect.Activate)
		{
			Effect.SetActive(true);
		}
	}

	public void SlotClosed()
	{
		boxcnt = 0;
		getAddBox = 0;

		if(listSlot != null)
		{
			for(int i =0; i<listSlot.Count; i++)
			{
				// Clearing isView keeps a later Open from showing this slot until it is flagged
				// again.
				listSlot[i].isView = false;
				listSlot[i].gameObject.SetActive(false);

				if(listSlot[i].animator != null) {
					listSlot[i].animator.gameObject.SetActive(false);
				}
			}
		}
	}

	// 스킵!
	public void SlotSkip()
	{
		if(!Effect.Activate)
		{
			Effect.SetActive(true);
		}

		if(listSlot != null)
		{
			for(int i =0; i<listSlot.Count; i++)
			{
				if(listSlot[i].isView == true)
				{
					listSlot[i].SkipPlay();
				}
			}
		}
	}

	public void Add_Box( int leaugeidx, ref ItemData item_data, ref UIAtlas atlas, string icon, string itemname, bool isnew = false, int objectnumber = 0)
	{

		TresureBox_Slot _slot = GetSlot(objectnumber);

		if(_slot == null)
		{
			return;
		}

		// Only the last objectnumber passed in is kept here.
		boxcnt = objectnumber;
		if(_slot != null)
		{
			_slot.Create(new TresureBox_Slot.ItemInfo(item_data, itemname, atlas, icon, isnew, boxcnt));
			_slot.LeagueIdx = leaugeidx;
		
			_slot.transform.parent = RewardTable.transform;
			getAddBox++;

			_slot.SetActive(false);
		}
	}

	/// <summary>
	/// Grows listSlot with clones of baseSlot up to index num and returns that entry. For example,
	/// a list of 2 with num 4 gets Slot_2, Slot_3 and Slot_4 added. A negative num or a missing
	/// template returns null. Clones start inactive under the template's parent.
	/// </summary>
	private TresureBox_Slot GetSlot(int num)
	{
		if(num < 0)
			return null;
		
		if(baseSlot == null)
			return null;
		
		if(listSlot == null)
		{
			listSlot = new List<TresureBox_Slot>();
		}
		
		//이전 슬롯 갯수보다 많은 인덱스라면 슬롯 개수만큼 생성
		for (int i = listSlot.Count; i <= num; i++)
		{
			GameObject obj = NGUITools.AddChild(baseSlot.transform.parent.gameObject, baseSlot.gameObject);
			obj.name = string.Format("Slot_{0}", i);
			obj.SetActive(false);
			
			listSlot.Add(obj.GetComponent<TresureBox_Slot>());
		}
		
		return listSlot[num];
	}
}
