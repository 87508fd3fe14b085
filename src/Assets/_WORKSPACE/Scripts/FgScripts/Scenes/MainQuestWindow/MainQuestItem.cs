/*
 * Fills one quest row from a QuestVO with its title, reward icon and amount, progress gauge, and a
 * countdown to the quest's next reset or deadline. Initialize must run first, because it stores
 * the quest and the completion callback that the other members read. The complete button is
 * enabled only for status 2, and pressing it hands this row back to the owner's callback.
 */
namespace Jalriren.SceneController
{
	using Jalriren.Core;
	using Jalriren.VO;
	using System;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class MainQuestItem : MonoBehaviour
	{
		/**
		 * 日毎のクエスト更新時間
		 */
		const int QUEST_REFLESH_HOUR = 5;
		/**
		 * 週毎のクエスト更新曜日
		 */
		const DayOfWeek QUEST_REFLESH_WEEK = DayOfWeek.Sunday;

		[SerializeField]
		private Texture _dummyTexture;
		[SerializeField]
		private Text _mainText;
		[SerializeField]
		private Text _receiveButtonText;
		[SerializeField]
		private Text _rewardItemNumText;
		[SerializeField]
		private Text _remainingTimeText;
		[SerializeField]
		private Button _mainButton;
		[SerializeField]
		private Scenes.Shared.ItemIcon _itemIcon;
		[SerializeField]
		private GameObject _rewardGauge;
		[SerializeField]
		private Material _material;

		public QuestVO questVO { get { return _questVO; } }
		public ItemMasterVO rewardItem {
			get
			{
				// The reward item is looked up once by reward_item_code and then cached; First
				// throws if no master has that code.
				if (_rewardItem == null) {
					int rewardItemCode = _questVO.master.reward_item_code;
					_rewardItem = Jalriren.Core.App.core.itemMasters
						.Where(item => item.Value.code == rewardItemCode)
						.First()
						.Value;
				}
				return _rewardItem;
			}
		}

		Action<MainQuestItem> _onComplete;
		QuestVO _questVO;
		ItemMasterVO _rewardItem;

		public void Initialize(QuestVO questVO, Action<MainQuestItem> onComplete)
		{

			_rewardItemNumText.text = questVO.master.reward_item_amount.ToString();

			// Status 2 counts as cleared, as isComplete also checks. Any other status disables the
			// button and gives its child "Image" the greyed material.
			if (questVO.status != 2)
			{
				// 未クリアの時はボタンを押せなく
				_mainButton.interactable = false;
				_mainButton
					.FindDeep("Image")
					.GetComponent<Image>().material = _material;

			}
			else
			{
				// 完了ボタン活性
				_mainButton.interactable = true;
			}

			_questVO = questVO;

			SetMainText(questVO.master.name);

			// A target of zero hides the gauge; otherwise the gauge gets the current amount and
			// the target.
			if (_questVO.master.kind_amount == 0)
			{
				_rewardGauge.SetActive(false);
			}
			else
			{
				_rewardGauge.GetComponent<RewardGauge>().SetRewardGauge(_questVO.kind_amount, _questVO.master.kind_amount);
			}

			SetRemainingTime(questVO);


			_itemIcon.Initialize(Core.App.core.itemMasters[_questVO.master.reward_item_code], null);
			// Falls back to the dummy texture when the icon's Initialize leaves its RawImage
			// empty.
			if (_itemIcon.FindDeep("Icon").GetComponent<RawImage>().texture == null)
			{
				_itemIcon.FindDeep("Icon").GetComponent<RawImage>().texture = _dummyTexture;
			}

			_onComplete = onComplete;
		}

		void SetRemainingTime(Jalriren.VO.QuestVO questVO)
		{
			switch (questVO.master.category)
			{
				// デイリー
				case 0:
					{
						// Daily quests reset at 05:00, which is today's 05:00 if not yet reached
						// and tomorrow's otherwise; at 14:30 the reset is 05:00 next day, 14.5
						// hours away.
						DateTime resetTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, QUEST_REFLESH_HOUR, 0, 0);
						if (DateTime.Now.Hour >= QUEST_REFLESH_HOUR) { resetTime = resetTime.AddDays(1); }
						SetRemainingTime(resetTime - System.DateTime.Now);
					}
					break;
				// ウィークリー
				case 1:
					{
						DateTime resetTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, QUEST_REFLESH_HOUR, 0, 0);
						if (DateTime.Now.DayOfWeek.Equals(QUEST_REFLESH_WEEK) && DateTime.Now.Hour < QUEST_REFLESH_HOUR)
						{
							// Nothing
						}
						else
						{
							// Counts days to the next Sunday, taking a full week when today is
							// Sunday at or after 05:00: Sunday gives 6%7+1=7, Monday 5+1=6 and
							// Saturday 0+1=1.
							int addDay = (6 - (int)DateTime.Now.DayOfWeek) % 7 + 1;
							resetTime = resetTime.AddDays(addDay);
						}
						SetRemainingTime(resetTime - System.DateTime.Now);
					}
					break;
				// トータル
				case 2:
					{
						_remainingTimeText.text = string.Empty;
					}
					break;
				// イベント
				case 3:
					{
						// An end time of DateTime.MaxValue marks an event with no deadline, so no
						// countdown is shown.
						if (questVO.master.end_at_dateTime.Equals(System.DateTime.MaxValue))
						{
							// 期限なし
							_remainingTimeText.text = "";
							return;
						}
						SetRemainingTime(questVO.master.end_at_dateTime - DateTime.Now);
					}
					break;
				default:
					_remainingTimeText.text = string.Empty;
					break;
			}

		}

		void SetRemainingTime(System.TimeSpan remainingTime)
		{
			// Each unit rounds up by flooring value+1: 30 hours shows 2 days, 14.5 hours shows 15
			// hours, and 0.5 hours shows 31 minutes. Whole values also gain one, so 48 hours shows
			// 3 days.
			var remainignTimeFloat = (float)remainingTime.TotalHours;

			if (remainignTimeFloat >= 24)
			{
				_remainingTimeText.text = "あと" + Mathf.FloorToInt(remainignTimeFloat / 24 + 1) + "日";
			}
			else if (remainingTime.TotalHours < 1)
			{
				_remainingTimeText.text = "あと" + Mathf.FloorToInt((float)remainingTime.TotalMinutes + 1) + "分";
			}
			else
			{
				_remainingTimeText.text = "あと" + Mathf.FloorToInt(remainignTimeFloat + 1) + "時間";
			}
		}

		void SetMainText(string name)
		{
			_mainText.text = name;
		}

		public bool isComplete()
		{
			return questVO.status == 2;
		}

		public int GetRewardItemKind()
		{
			return rewardItem.kind;
		}

		public int GetRewardItemNum()
		{
			return questVO.master.reward_item_amount;
		}

		/// <summary>
		/// Invokes the callback stored by Initialize with this row.
		/// </summary>
		public void OnClickCompleteButton()
		{
			_onComplete(this);
		}
	}
}
