/*
 * MonoBehaviour holding two inspector references; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class TresureSlot : MonoBehaviour {


	public boxTest boxtest;
	public TreasureItemInfo iconInfo;

	void Start () {
		
	}
	void Update () {
	}
}
