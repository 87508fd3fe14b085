/*
 * Plays a gacha result as a coroutine: rewards are shown one by one in list order with the stopper
 * reward appended last, then a result list of all rewards appears, and the close button runs
 * onComplete and destroys this object. Units play a cut-in that is awaited as a nested coroutine;
 * key rings, key ring tickets and other items spawn an effect that signals its end through a
 * callback, which the loop polls each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.Gacha
{
	/// <summary>
	/// ガチャ演出。景品を 1 つずつ見せて (式姫はカットイン) 最後に一覧を出し、閉じると onComplete
	/// </summary>
	public class GachaMovie : MonoBehaviour
	{
		[SerializeField]
		private GameObject _cutInPrefab;			// GachaCutIn
		[SerializeField]
		private GameObject _rewardIconPrefab;		// GachaRewardIcon
		[SerializeField]
		private GameObject _keyRingTicketEffectPrefab;	// GachaKeyRingTicketEffect
		[SerializeField]
		private GameObject _resultListItemPrefab;	// GachaResultListItem
		[SerializeField]
		private GameObject _resultGO;
		[SerializeField]
		private Transform _resultContent;

		private Action _onComplete;

		public void Initialize(GachaResultVO gachaResultVO, Action onComplete)
		{
			_onComplete = onComplete;
			_resultGO.SetActive(false);
			StartCoroutine(Play(gachaResultVO));
		}

		private IEnumerator Play(GachaResultVO gachaResultVO)
		{
			// Copies rewardList so that appending the stopper reward leaves the result object's
			// list unchanged.
			var rewards = new List<GachaResultRewardVO>(gachaResultVO.rewardList);
			if (gachaResultVO.gachaStopperReward != null)
			{
				rewards.Add(gachaResultVO.gachaStopperReward);
			}

			foreach (var reward in rewards)
			{
				if (reward.unitVO != null)
				{
					var cutIn = Instantiate(_cutInPrefab, transform, false).GetComponent<GachaCutIn>();
					// The second argument is true only for the stopper reward, found by comparing
					// references.
					cutIn.Initialize(reward.unitVO, reward == gachaResultVO.gachaStopperReward);
					yield return StartCoroutine(cutIn.Move());
					continue;
				}

				bool isEnd = false;
				// Each non-unit effect sets isEnd through this callback; the loop below waits one
				// frame at a time until it does, so the next reward waits for it.
				Action onEnd = () => isEnd = true;
				if (reward.keyRingVO != null)
				{
					Instantiate(_rewardIconPrefab, transform, false).GetComponent<GachaRewardIcon>().InitializeKeyRingReward(reward.keyRingVO, onEnd);
				}
				else if (reward.itemVO.master.isKeyRingTicket)
				{
					Instantiate(_keyRingTicketEffectPrefab, transform, false).GetComponent<GachaKeyRingTicketEffect>().Initialize(reward.itemVO, onEnd);
				}
				else
				{
					Instantiate(_rewardIconPrefab, transform, false).GetComponent<GachaRewardIcon>().InitializeItemReward(reward.itemVO, onEnd);
				}
				while (!isEnd)
				{
					yield return null;
				}
			}

			ShowResult(rewards);
		}

		private void ShowResult(List<GachaResultRewardVO> rewards)
		{
			_resultGO.SetActive(true);
			foreach (var reward in rewards)
			{
				var item = Instantiate(_resultListItemPrefab, _resultContent, false).GetComponent<GachaResultListItem>();
				if (reward.unitVO != null)
				{
					item.InitializeUnitIcon(reward.unitVO, reward.rarity);
				}
				else if (reward.keyRingVO != null)
				{
					item.InitializeKeyrRingIcon(reward.keyRingVO, reward.rarity);
				}
				else
				{
					item.InitializeItemIcon(reward.itemVO.master, reward.rarity, false, reward.itemVO.num);
				}
			}
		}

		public void OnClickCloseButton()
		{
			_onComplete();
			Destroy(gameObject);
		}
	}
}
