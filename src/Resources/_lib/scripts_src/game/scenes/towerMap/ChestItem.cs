/*
 * A chest button on the tower map that stays disabled until sealed_seconds have passed since
 * dropped_at. Initialize shows the countdown at once and then refreshes it every second through a
 * UniRx interval. Tapping stops that timer, passes the chest to onOpen and destroys the item.
 */
using System;
using Jalriren.VO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 塔マップの宝箱。封印 (落ちてから sealed_seconds) が解けるとタップで開けられる
	/// </summary>
	public class ChestItem : MonoBehaviour
	{
		[SerializeField]
		private Button _button = null;
		[SerializeField]
		private Text _timeText = null;
		[SerializeField]
		private GameObject _newMarkGO = null;

		private TowerChestVO _towerChestVO = null;
		private IDisposable _timerSubscription = null;

		public void Initialize(TowerChestVO towerChestVO, Action<TowerChestVO> onOpen, bool isNew)
		{
			_towerChestVO = towerChestVO;
			_newMarkGO.SetActive(isNew);
			_button.onClick.AddListener(() =>
			{
				Dispose();
				onOpen(_towerChestVO);
				Destroy(gameObject);
			});

			UpdateSealTime();
			_timerSubscription = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => UpdateSealTime());
		}

		/// <summary>
		/// 封印が解けるまでの残り時間を表示し、解けていれば開けられるようにする
		/// </summary>
		private void UpdateSealTime()
		{
			// For example, dropped at 10:00:00 with sealed_seconds 5400 and now 10:30:15, rest is
			// 59:45 and shows 00:59:45. TotalHours keeps hours past 24, so 26 hours shows 26.
			var rest = _towerChestVO.dropped_at.AddSeconds(_towerChestVO.sealed_seconds) - DateTime.Now;
			var isOpenable = rest <= TimeSpan.Zero;
			_button.interactable = isOpenable;
			_timeText.text = isOpenable ? string.Empty : string.Format("{0:D2}:{1:D2}:{2:D2}", (int)rest.TotalHours, rest.Minutes, rest.Seconds);
		}

		/// <summary>
		/// Clearing the field makes a second call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (_timerSubscription != null)
			{
				_timerSubscription.Dispose();
				_timerSubscription = null;
			}
		}
	}
}
