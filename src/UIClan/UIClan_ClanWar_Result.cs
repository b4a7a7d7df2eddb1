/*
 * Shows the clan war result popup and collects its reward. SetData reads the stored ClanWarReward
 * and uses its status to pick the background sprite, title, message and bonus panel, then shows
 * the ruby and CCP amounts. PostOpen uses the same status to show the win or lose object, play the
 * matching BGM, and start the win particle coroutine. The receive button sends one reward request;
 * success clears the stored status and goes to the clan main lobby, while failure exits the clan
 * UI. PostClose stops the coroutine and destroys the particle instances.
 */
namespace UIClan
{
	using JalroRio;
	using UnityEngine;
	using UIComponent;
	using LitJson;
	using System.Collections.Generic;
	using UICard;
	using System.Collections;

	public class UIClan_ClanWar_Result : UIClanBase
	{
		private UIClanMarkSlot 		m_clanMark;
		private UISprite 			m_imgResultBG;
		private UILabel				m_lblTitle;
		private UILabel				m_lblDesc;

		private UIItemInfo			m_itemInfoRuby;
		private UIItemInfo			m_itemInfoCCP;

		private GameObject			m_bonus;

		private UISprite			m_imgBonusBG;
		private UILabel				m_lblBonusDesc;

		private GameObject 			m_objWin;
		private GameObject			m_objLose;

		private NguiAnimSystem		m_effAnim;
		
		/// <summary>
		/// Particle instances created by ShowWinEffect. They are kept in fields so a later run or
		/// PostClose can destroy them.
		/// </summary>
		private GameObject			effLeft;
		private GameObject			effRight;
		private GameObject			effTop;

		/// <summary>
		/// Blocks repeat reward requests. It is reset only when SetData runs again.
		/// </summary>
		private bool				isRequest;

		public UIClan_ClanWar_Result () : base() { }

        protected override void Init()
        {
            if (this.IsInit == false)
            {
                base.Init();
				this.m_pageType = ECLAN_PAGE.CLAN_WAR_RESULT;

				var trContent = this.transform.FindChild("Anim/Content");

				this.m_effAnim = trContent.GetComponent<NguiAnimSystem>();
				this.m_clanMark = trContent.FindChild("ClanMark").GetComponent<UIClanMarkSlot>();
				
				this.m_imgResultBG = trContent.FindChild("imgResultBG").GetComponent<UISprite>();
				this.m_lblTitle = trContent.FindChild("lblTitle").GetComponent<UILabel>();
				this.m_lblDesc = trContent.FindChild("Info/lblDesc").GetComponent<UILabel>();

				this.m_objWin = UITool.FindGameObject(trContent, "Win");
				this.m_objLose = UITool.FindGameObject(trContent, "Lose");						

				this.m_itemInfoRuby = trContent.FindChild("Info/Grid/ItemInfoRuby").GetComponent<UIItemInfo>();
				this.m_itemInfoCCP = trContent.FindChild("Info/Grid/ItemInfoCCP").GetComponent<UIItemInfo>();				

				this.m_bonus = trContent.FindChild("Info/Bonus").gameObject;
				this.m_imgBonusBG = this.m_bonus.transform.FindChild("imgBonusBG").GetComponent<UISprite>();
				this.m_lblBonusDesc = this.m_bonus.transform.FindChild("lblBonusDesc").GetComponent<UILabel>();

				var btnReceive = trContent.FindChild("Info/btnReceive").GetComponent<UIButton>();
				// The receive button is bound once, inside the IsInit guard, so repeated Init
				// calls do not add duplicate handlers.
				EventDelegate.Add(btnReceive.onClick, this.OnClickReceive);
			}
        }

		public override void SetData (params object[] args)
		{
			this.Init();

			this.isRequest = false;

			// The bonus panel starts hidden. Only CONQUEST and CONQUERED turn it back on.
			this.m_bonus.SetActive(false);

			var clanWarResult = GlobalBase<UserDataManager>.Instance.UsersClan.ClanWarReward; 

			var imgResultBG = string.Empty;
			var titleTextIdx = 0;
			var msgTextIdx = 0;
			// A status without a case, such as NONE, leaves the sprite empty and both string
			// indices at 0. TIE deliberately uses an empty sprite.
			switch (clanWarResult.status)
			{
				case CLAN_WAR_STATUS.CONQUEST:
					imgResultBG = "Bg_result_cvc_victory";

					titleTextIdx = 10000031;
					msgTextIdx = 10050120;
					this.m_lblBonusDesc.text = GlobalFunction.GetString(10050125);
					this.m_bonus.SetActive(true);
					break;
				case CLAN_WAR_STATUS.VICTORY:					 
					imgResultBG = "Bg_result_cvc_victory";
					
					titleTextIdx = 10000032;
					msgTextIdx = 10050121;
					break;
				case CLAN_WAR_STATUS.TIE:
					imgResultBG = string.Empty;
					
					titleTextIdx = 10000033;
					msgTextIdx = 10050122;
					break;
				case CLAN_WAR_STATUS.DEFEAT:
					imgResultBG = "Bg_result_cvc_defeated";

					titleTextIdx = 10000034;
					msgTextIdx = 10050123;
					break;
				case CLAN_WAR_STATUS.CONQUERED:
					imgResultBG = "Bg_result_cvc_defeated";
					
					titleTextIdx = 10000035;
					msgTextIdx = 10050124;
					this.m_lblBonusDesc.text = GlobalFunction.GetString(10050126);
					this.m_bonus.SetActive(true);
					break;
			}

			this.m_clanMark.SetData(GlobalBase<UserDataManager>.Instance.UsersClan.ClanMark);
			this.m_imgResultBG.spriteName = imgResultBG;
			this.m_lblTitle.text = GlobalFunction.GetString(titleTextIdx);
			// The message receives {0} the opponent level and {1} the opponent name from the
			// reward data.
			this.m_lblDesc.text = string.Format(GlobalFunction.GetString(msgTextIdx), clanWarResult.target_clan_level, clanWarResult.target_clan_name);

			this.m_itemInfoRuby.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, clanWarResult.reward_ruby, false);
			this.m_itemInfoCCP.SetData_Price(Global.EDEF_ITEM_TYPE.CCP, clanWarResult.reward_ccp, false);
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			// Both result objects are hidden before opening, so the previous result's visuals do
			// not show before PostOpen picks one.
			this.m_objWin.SetActive(false);
			this.m_objLose.SetActive(false);
		}

		protected override void PostOpen()
		{
			base.PostOpen();

			var clanWarResult = GlobalBase<UserDataManager>.Instance.UsersClan.ClanWarReward;
			this.m_effAnim.PlayForward();

			// CONQUEST and VICTORY share the win visuals; DEFEAT and CONQUERED share the lose
			// visuals. TIE shows neither object and keeps the current BGM.
			switch (clanWarResult.status)
			{
				case CLAN_WAR_STATUS.CONQUEST:
				case CLAN_WAR_STATUS.VICTORY:
					this.m_objWin.SetActive(true);
					this.StartCoroutine(this.ShowWinEffect());

					SoundManager.PlayBGM(Global.SOUND_BGM.BGM_CVC_RESULT_WIN_CLAN);
					break;
				case CLAN_WAR_STATUS.DEFEAT:
				case CLAN_WAR_STATUS.CONQUERED:
					this.m_objLose.SetActive(true);

					SoundManager.PlayBGM(Global.SOUND_BGM.BGM_CVC_RESULT_LOSE_CLAN);
					break;
				case CLAN_WAR_STATUS.TIE:
					// 무승부 처리 없음
					break;
			}

			this.EndPageLoad();
		}

		protected override void PostClose()
		{
			base.PostClose();
			this.StopAllCoroutines();

			// Removes any particle instances still alive when the page closes, including the top
			// effect, which has no timed destroy.
			GameObject.DestroyImmediate(effLeft);
			GameObject.DestroyImmediate(effRight);
			GameObject.DestroyImmediate(effTop);
		}

		public override void Refresh ()
		{
		}

		private void OnClickReceive ()
		{
			// A second tap while a request is pending is ignored.
			if (this.isRequest.Equals(false))
			{
				this.isRequest = true;
				GlobalBase<ClanManager>.Instance.RequestClanWarReward(this.OnResponseClanWarReward);
			}
		}

		private void OnResponseClanWarReward (JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, false))			
			{
				var usersClan = GlobalBase<UserDataManager>.Instance.UsersClan;
				 
				// The reward status is cleared locally to NONE after a successful claim.
				usersClan.ClanWarReward.status = CLAN_WAR_STATUS.NONE;
	
				this.ChangePage(ECLAN_PAGE.MAIN_LOBBY);
			}
			else
			{
				this.ChangePage(ECLAN_PAGE.EXIT);
			}
		}

		private IEnumerator ShowWinEffect()
		{
			// Destroy is deferred to the end of the frame. After the wait below, the fields
			// compare equal to null under Unity's overloaded ==, so fresh instances are loaded.
			GameObject.Destroy(this.effLeft);
			GameObject.Destroy(this.effRight);
			GameObject.Destroy(this.effTop);

			yield return YieldInsturctionCache.WaitForSeconds(0.5f);

			var bg = this.transform.FindChild("Anim/Base/Background");
			var bgSprite = bg.GetComponent<UISprite>();
			// Places effects 100 units beyond the background edges. For a 1280x720 background: top
			// (0, 460), left (-740, -460), right (740, -460).
			var posTop = VVector3.GetVec3(0, bgSprite.height * 0.5f + 100f, 0);
			var posLeft = VVector3.GetVec3(bgSprite.width * -0.5f - 100f, bgSprite.height * -0.5f - 100f, 0);
			var posRight = VVector3.GetVec3(bgSprite.width * 0.5f + 100f, bgSprite.height * -0.5f - 100f, 0);
						
			if (this.effLeft == null)
			{
				this.effLeft = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, "FX_UI_Win_pollen");
			}
			if (this.effLeft != null)
			{
				// Each effect gets this page's layer and is parented under the win object. Its
				// scale is reset because reparenting keeps the world scale.
				GlobalFunction.RecursiveSetLayer(this.effLeft.transform, base.gameObject.layer);
				this.effLeft.transform.parent = m_objWin.transform;
				this.effLeft.transform.localScale = Vector3.one;
				this.effLeft.transform.localPosition = posLeft;
				// The left and right effects are tilted -45 and 45 degrees so they angle in from
				// the lower corners.
				this.effLeft.transform.localRotation = Quaternion.Euler(0, 0, -45);
			}

			if (this.effRight == null)
			{
				this.effRight = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, "FX_UI_Win_pollen");
			}
			if (this.effRight != null)
			{
				GlobalFunction.RecursiveSetLayer(this.effRight.transform, base.gameObject.layer);
				this.effRight.transform.parent = m_objWin.transform;
				this.effRight.transform.localScale = Vector3.one;
				this.effRight.transform.localPosition = posRight;
				this.effRight.transform.localRotation = Quaternion.Euler(0, 0, 45);
			}

			// The top effect starts 0.6 s after the side ones, 1.1 s after the coroutine began.
			yield return YieldInsturctionCache.WaitForSeconds(0.6f);

			if (this.effTop == null)
			{
				this.effTop = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, "FX_UI_Win_pollen_top");
			}
			if (this.effTop != null)
			{
				GlobalFunction.RecursiveSetLayer(this.effTop.transform, base.gameObject.layer);
				this.effTop.transform.parent = m_objWin.transform;
				this.effTop.transform.localScale = Vector3.one;
				this.effTop.transform.localPosition = posTop;
			}

			// The side effects are removed 2 seconds later. The top effect stays until the next
			// run or PostClose.
			GameObject.Destroy(this.effLeft, 2);
			GameObject.Destroy(this.effRight, 2);
		}

	}
}
