/*
 * Fills one quest row from a TableQuest entry plus the player's progress count, and reports
 * whether the goal is met. The two UpdateQuestData overloads differ only in how they find the
 * table entry: by index, or by a QuestManager.Data's Code and Inning. Both end in SetData. Each
 * widget is looked up once and null-checked before use, so a row whose prefab lacks some children
 * still fills the rest.
 */
using UnityEngine;
using Global;
using Smooth.Slinq;
using JalroRio;
using UIQuest;
using System;

namespace UIQuest
{
	/// <summary>
	/// 업적 퀘스트 슬롯
	/// </summary>	
	public class UIQuestInfo : MonoBehaviour {
		private UISprite							m_iconQuest;
		private UILabel								m_lblQuestName;
		private UILabel								m_lblQuestExplain;
		private UIProgressBar						m_barQuestProcessivity;
		private UILabel								m_lblQuestProcessivity;

		private UISprite							m_iconRewardItem;
		private UILabel								m_lblRewardItem;
		private UILabel								m_lblRewardItemCount;
		#region Init
		private void Init() {
			// m_lblQuestName serves as the initialized flag; if that child is missing, the lookups
			// repeat on each call.
			if (null == this.m_lblQuestName) {
				Transform trTemp					= this.transform;

				this.m_iconQuest					= JalroRio.UITool.FindComponent<UISprite>(trTemp.FindChild("iconQuest"));
				this.m_lblQuestName					= JalroRio.UITool.FindComponent<UILabel>(trTemp.FindChild("lblQuestName"));
				this.m_lblQuestExplain				= JalroRio.UITool.FindComponent<UILabel>(trTemp.FindChild("lblQuestExplain"));
				this.m_barQuestProcessivity			= JalroRio.UITool.FindComponent<UIProgressBar>(trTemp.FindChild("barQuestProcessivity"));
				this.m_lblQuestProcessivity			= JalroRio.UITool.FindComponent<UILabel>(trTemp.FindChild("barQuestProcessivity/lblQuestProcessivity"));

				this.m_iconRewardItem				= JalroRio.UITool.FindComponent<UISprite>(trTemp.FindChild("Reward/iconReward"));
				this.m_lblRewardItem				= JalroRio.UITool.FindComponent<UILabel>(trTemp.FindChild("Reward/lblRewardItem"));
				this.m_lblRewardItemCount			= JalroRio.UITool.FindComponent<UILabel>(trTemp.FindChild("Reward/lblRewardCount"));
			}
		}
		#endregion

		#region UpdateQuestData
		public bool UpdateQuestData(int idx, ulong cnt) {
			TableQuest tableQuest			= SingletonBase<TableManager>.Instance.Get<TableQuest>();
			TableQuest.Data qData			= tableQuest.GetData(idx);
			return SetData(qData, cnt);
		}

		public bool UpdateQuestData(QuestManager.Data questData) {
			TableQuest tableQuest			= SingletonBase<TableManager>.Instance.Get<TableQuest>();
			TableQuest.Data qData			= tableQuest.GetData(questData.Code, questData.Inning);
			return SetData(qData, questData.Cnt);
		}

		/// <summary>
		/// A null entry, for example from an unknown index or code and inning pair, clears every
		/// widget and returns false.
		/// </summary>
		private bool SetData(TableQuest.Data data, ulong cnt) {
			Init();

			if (null != data) {
				if (null != this.m_iconQuest) {
					this.m_iconQuest.spriteName		= data.SpriteName;
				}
				if (null != this.m_lblQuestName) {
					// Name and Desc are format strings. A malformed one is logged with its text
					// instead of throwing, and the label keeps its previous text.
					try {
						this.m_lblQuestName.text = string.Format(data.Name, data.Inning);
					} catch (Exception e) {
						Debug.LogErrorFormat("{0}\n{1}", e.Message, data.Name);
					}
				}
				if (null != this.m_lblQuestExplain) {
					try {
						this.m_lblQuestExplain.text	= string.Format(data.Desc, data.GoalCount);
					} catch (Exception e) {
						Debug.LogErrorFormat("{0}\n{1}", e.Message, data.Desc);
					}
				}
				if (null != this.m_barQuestProcessivity) {
					// Example: cnt 3 and GoalCount 10 set the bar to 3 out of 10.
					JalroRio.UITool.SetValue(this.m_barQuestProcessivity, (float)cnt, (float)data.GoalCount);
				}
				if (null != this.m_lblQuestProcessivity) {
					// "#,0" groups thousands, so 12345 shows as 12,345.
					this.m_lblQuestProcessivity.text = string.Format(GlobalFunction.GetString(10080024), cnt.ToString("#,0"), data.GoalCount.ToString("#,0"));
				}

				if(null != this.m_iconRewardItem) {
					string atlasPath = string.Empty;
					// GetItemSpriteName returns the sprite name and writes the atlas path into
					// atlasPath, which then selects the atlas.
					this.m_iconRewardItem.spriteName	= GlobalFunction.GetItemSpriteName(data.ItemType, data.ItemIdx, ref atlasPath, false);
					this.m_iconRewardItem.atlas			= SingletonBase<AtlasManager>.Instance.GetAtlas(atlasPath);
				}
				if (null != this.m_lblRewardItem) {
					this.m_lblRewardItem.text			= GlobalFunction.GetItemString(data.ItemType, data.ItemIdx);
				}

				if (null != this.m_lblRewardItemCount) {
					this.m_lblRewardItemCount.text		= data.ItemCount.ToString("#,0");
				}
			} else {
				if (null != this.m_iconQuest) {
					this.m_iconQuest.spriteName = string.Empty;
				}
				if (null != this.m_lblQuestName) {
					m_lblQuestName.text = string.Empty;
				}
				if (null != this.m_lblQuestExplain) {
					this.m_lblQuestExplain.text = string.Empty;
				}
				if (null != this.m_barQuestProcessivity) {
					// An empty row shows the bar at 0 of 1.
					JalroRio.UITool.SetValue(this.m_barQuestProcessivity, 0f, 1f);
				}
				if (null != this.m_lblQuestProcessivity) {
					this.m_lblQuestProcessivity.text = string.Empty;
				}
				if(null != this.m_iconRewardItem) {
					this.m_iconRewardItem.spriteName = string.Empty;
				}
				if (null != this.m_lblRewardItem) {
					this.m_lblRewardItem.text		= string.Empty;
				}
				if (null != this.m_lblRewardItemCount) {
					this.m_lblRewardItemCount.text	= string.Empty;
				}
			}

			// True only when data exists and cnt has reached the goal; with GoalCount 5, cnt 5 or
			// more returns true and cnt 4 returns false.
			return null != data && cnt >= data.GoalCount;
		}
		#endregion
	}
}
