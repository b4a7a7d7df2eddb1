/*
 * Avatar experience panel. Init with arguments writes the level, name and experience labels and
 * sets the two sliders. It also computes attack and HP at the current and next level from the
 * selected avatar's unit row. Open finds the AvatarInfo animation and plays it, then after its
 * move-in time adds the gained experience onto the current slider.
 */
using System;
using UnityEngine;
using JalroRio;

public class Experience : MonoBehaviour
{

	[Tooltip("상단의 아바타 레벨과 이름 라벨.")]
	public UILabel Lv_NameLabel;

	[Tooltip("하단의 유저 현재 레벨만 표시하는 라벨.")]
	public UILabel Lv_Label;

	[Tooltip("상단의 유저의 현재 경험치 커스텀 슬라이더")]
	public UISliderInfo nowExpSliderinfo;

	[Tooltip("상단의 유저의  현재 경험치 라벨.")]
	public UILabel expLabel;

	[Tooltip("상단의 추가 경험치 슬라이더")]
	public UISliderInfo addExpSliderinfo;

	[Tooltip("상단의 추가 경험치 라벨.")]
	public UILabel addExpLabel;

	[Tooltip("하단의 현 공격력")]
	public UILabel nowDPSLabel;

	[Tooltip("하단의 현 HP")]
	public UILabel nowHPLabel;

	[Tooltip("하단의 다음 레벨의 공격력")]
	public UILabel nextDSPLabel;

	[Tooltip("하단의 다음 레벨의 HP")]
	public UILabel nextHPLabel;

	int thisExp;
	int addExp;
	int maxExp;

	NguiAnim avatarAnim;

	void Init()
	{
		if (avatarAnim == null)
		{
			avatarAnim = transform.FindChild("AvatarInfo").GetComponent<NguiAnim>();
		}
	}

	public void Init(int lv, string avatarname, int exp, int addexp, int maxexp)
	{

		Lv_Label.text = string.Format(GlobalFunction.GetString(10040218), lv.ToString("#,0"));

		// exp already includes the gain, so the label shows the value before it: exp 1,500 with
		// addexp 300 reads 1,200.
		expLabel.text = (exp - addexp).ToString("#,0");
		Lv_NameLabel.text = string.Format(GlobalFunction.GetString(10040217), lv.ToString("#,0"), avatarname);

		thisExp = exp;
		addExp = addexp;
		maxExp = maxexp;

		// A maxexp of zero selects the NORMAL slider type, and any other value selects DOUBLE.
		nowExpSliderinfo.infoType = (maxexp == 0) ? UISliderInfo.INFOTYPE.NORMAL : UISliderInfo.INFOTYPE.DOUBLE;
		nowExpSliderinfo.Set(exp - addexp, maxexp);
		addExpSliderinfo.Set(exp, maxexp);
		if( addexp.Equals( 0 ) ) {
			addExpLabel.text = string.Empty;
		} else {
			addExpLabel.text = string.Format( "+{0}", addexp.ToString( "#,0" ) );
		}

		TableUnit.Data avatarData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData( GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX() );
		// Stats grow linearly from level 1. With ap 100 and ap_increase 5, level 4 gives 115 and
		// the next level gives 120.
		int nowDPSVlaue = avatarData.ap + avatarData.ap_increase * (lv - 1);
		int nowHPValue = avatarData.hp + avatarData.hp_increase * (lv - 1);

		nowHPLabel.text = nowHPValue.ToString("#,0");
		nowDPSLabel.text = nowDPSVlaue.ToString("#,0");

		int nextDPSValue = avatarData.ap + avatarData.ap_increase * lv;
		int nextHPValue = avatarData.hp + avatarData.hp_increase * lv;

		nextHPLabel.text = nextHPValue.ToString("#,0");
		nextDSPLabel.text = nextDPSValue.ToString("#,0");
	}

	public void Open()
	{
		Init();

		StartCoroutine(OpenAnim());
	}

	System.Collections.IEnumerator OpenAnim()
	{
		avatarAnim.PlayForwardFirstFrame();
		avatarAnim.PlayForward();
		yield return YieldInsturctionCache.WaitForSeconds(avatarAnim.MoveInTime());
		nowExpSliderinfo.AddValue(addExp, maxExp);
	}
}
