/*
 * Draws one bless slot. NONE or out-of-range types get a locked face. Other types get the bless
 * icon plus either a live countdown while the bless runs or a CAP price while it waits. UpdateUI
 * picks the face and sets m_isRamain, and FixedUpdate keeps calling SetRemainTime while that flag
 * holds. Once the bless ends, SetRemainTime calls UpdateUI, which switches to the price face and
 * clears the flag.
 */
using JalroRio;
using UnityEngine;

namespace UIClan.Lab
{
	public class UIClan_Lab_BlessSlot : UIListSlotBase<Clan.EBless_Type>
	{
		GameObject	m_objLock		= null;
		GameObject	m_objUnLock		= null;

		GameObject	m_objUsing		= null;				// 현재 축복중일때	
		GameObject	m_objWait		= null;

		UISprite	m_imgIcon		= null;
		UILabel		m_lblRemainTime = null;
		UICard.UIItemInfo m_infoPrice = null;


		/// <summary>
		/// True while the shown bless is running; it gates the per-frame countdown in FixedUpdate.
		/// </summary>
		bool m_isRamain = false;

		public UIClan_Lab_BlessSlot()
			: base()
		{ 
		}

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				Transform tfRoot	= transform;

				m_objLock			= tfRoot.FindChild("Lock").gameObject;

				m_objUnLock			= tfRoot.FindChild("Unlock").gameObject;
				// tfRoot is re-pointed as the lookup descends: Icon, Using and Wait sit under
				// Unlock, the time label under Using, and the price under Wait.
				tfRoot				= m_objUnLock.transform;
				m_imgIcon			= tfRoot.FindChild("Icon/imgIcon").GetComponent<UISprite>();

				m_objUsing			= tfRoot.FindChild("Using").gameObject;
				m_objWait			= tfRoot.FindChild("Wait").gameObject;

				tfRoot				= m_objUsing.transform;
				m_lblRemainTime		= tfRoot.FindChild("lblRemainTime").GetComponent<UILabel>();

				tfRoot				= m_objWait.transform;
				m_infoPrice			= tfRoot.FindChild("Price").GetComponent<UICard.UIItemInfo>();
			}
		}

		protected override void UpdateUI()
		{
			Init();


			// Stays false for locked slots and for running blesses, so only a waiting bless seen
			// by a master or submaster gets an enabled button.
			bool isEnable = false;
			if (Data.Equals(Clan.EBless_Type.NONE) || 
				(int)Data >= (int)Clan.EBless_Type.NUM)
			{
				m_objLock.SetActive(true);
				m_objUnLock.SetActive(false);

				m_isRamain = false;
			}
			else
			{
				m_objLock.SetActive(false);
				m_objUnLock.SetActive(true);



				//------------------------------------------------------------------
				// 아이콘 정보
				string atlasName	= string.Empty;
				string spriteName	= Clan.ClanFunction.GetBless_SpriteName(Data, ref atlasName);


				UIAtlas atlas		= SingletonBase<AtlasManager>.Instance.GetAtlas(atlasName);

				m_imgIcon.atlas		= atlas;
				m_imgIcon.spriteName	= spriteName;
				//------------------------------------------------------------------




				//------------------------------------------------------------------
				// GetRemainTime 하면서 시간 계산도 끝내자
				m_isRamain = Clan.ClanFunction.GetBless_IsUsing(Data);
				if (m_isRamain)
				{
					m_objUsing.SetActive(true);
					m_objWait.SetActive(false);

					// UpdateUI and SetRemainTime call each other only on opposite answers of
					// GetBless_IsUsing, so they do not loop while that answer stays the same.
					SetRemainTime();
				}
				else
				{
					m_objUsing.SetActive(false);
					m_objWait.SetActive(true);


					//------------------------------------------------------------------
					// 클랜 등급 체크
					Global.USER_CLAN_GRADE clanGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
					if (clanGrade == Global.USER_CLAN_GRADE.SUBMASTER ||
						clanGrade == Global.USER_CLAN_GRADE.MASTER)
					{
						isEnable = true;
					}

					// 가격 체크
					int price = Clan.ClanFunction.GetBless_NeedPrice(Data);
					m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.CAP, price);
					//------------------------------------------------------------------
				}
				//------------------------------------------------------------------
			}


			UIButton button = GetComponent<UIButton>();
			UITool.SetButtonEnable(button, isEnable);
		}

		private void FixedUpdate()
		{
			if (m_isRamain)
			{
				SetRemainTime();
			}
		}


		private void SetRemainTime()
		{
			if (Clan.ClanFunction.GetBless_IsUsing(Data))
			{
				// Remaining time is goal time minus server time, truncated to int; for example, a
				// goal of 5000 and a server time of 4940 give 60.
				m_lblRemainTime.text = UITool.ConvertTimeText(
					(int)(Clan.ClanFunction.GetBless_GoalTime(Data) - GlobalBase<TimeManager>.Instance.ServerTime));
			}
			else
			{
				// The bless has ended; redrawing shows the price face and sets m_isRamain false,
				// which stops the FixedUpdate refresh.
				UpdateUI();
			}
		}
	}
}
