/*
 * Shows battle rewards: money and dropped items appear where the enemy or drop sits on screen, and
 * their totals count up in labels while another label tracks the enemies left. MoveDropItem
 * registers an item that Update then flies along a Bezier curve, adding its count when it arrives;
 * MoveDropMoney starts the money count-up at once. The count-up tweens animate reactive properties
 * that Awake binds to the labels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Jalriren.UI.Com;
using Jalriren.SceneController;
using UnityEngine.SceneManagement;
using Jalriren;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Battle.Unit;
using UniRx;
using Jalriren.Battle.UI;
using System.Collections.Generic;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.UI
{
	[RequireComponent(typeof(Camera))]
	public class RewardManager : MonoBehaviour
	{
		private GoTween _moneyCoutUpTween;
		[SerializeField]
		Text _moneyText;

		/// <summary>
		/// Displayed money, tweened toward _totalMoney, which holds the real running total.
		/// </summary>
		private ReactiveProperty<int> _money = new ReactiveProperty<int>();
		private int _totalMoney;
		private GoTween _itemCoutUpTween;
		[SerializeField]
		Text _itemNumText;
		int _totalItemNum;
		private ReactiveProperty<int> _itemNum = new ReactiveProperty<int>();
		int _restEnemyNum;
		[SerializeField]
		Text _restEnemyText;
		[SerializeField]
		Camera _targetCamera;
		[SerializeField]
		GameObject _moneyParticlePrefab;
		[SerializeField]
		GameObject _itemParticlePrefab;
		/// <summary>
		/// Flight state per drop ID; it shares its keys with _createdItem, and both are added in
		/// MoveDropItem and removed together in Update.
		/// </summary>
		Dictionary<int, DropItemInfo> _createdBezier = new Dictionary<int, DropItemInfo>();
		class DropItemInfo
		{
			public Bezier bezier;
			/// <summary>
			/// Curve parameter starting at 0 and advanced by Update at twice deltaTime, so a flight
			/// lasts about half a second and ends once it passes 1.
			/// </summary>
			public float sec;
			public int dropNum;
		}

		int _currentID;
		Dictionary<int, RectTransform> _createdItem = new Dictionary<int, RectTransform>();

		void Awake()
		{
			_itemNum.SubscribeToText(_itemNumText);
			_money.SubscribeToText(_moneyText);
		}

		public void InitRestEnemyNum(int totalEnemyNum)
		{
			_restEnemyNum = totalEnemyNum;
			_restEnemyText.text = "残り" + _restEnemyNum + "体";
		}

		public void MoveDropItem(EnemyDropItem dropItem, int dropNum)
		{
			// Lifts the position by 0.5, converts it to viewport space and subtracts 0.5 so the
			// screen centre is zero; e.g. viewport (0.75, 0.5) gives (0.25, 0), which becomes
			// (284, 0) after scaling by 1136 and 640.
			var point = _targetCamera.WorldToViewportPoint (dropItem.transform.position+new Vector3(0,0.5f,0)) - new Vector3(0.5f, 0.5f, 0);

			dropItem.transform.SetParent (transform);
			var rect = dropItem.transform as RectTransform;
			rect.anchoredPosition = new Vector2 (point.x * 1136, point.y * 640);
			_createdItem.Add (_currentID, rect);

			var particle = Instantiate<GameObject>(_itemParticlePrefab).transform;
			particle.SetParent (dropItem.transform, false);

			var bezier = new Bezier (new Vector3 (rect.anchoredPosition.x, rect.anchoredPosition.y, 0),
				new Vector3 (500, -300, 0), new Vector3 (1024, -300, 0), new Vector3 (-394, 255, 0));
			_createdBezier.Add (_currentID, new DropItemInfo () { 
				bezier = bezier, dropNum = dropNum});
			_currentID++;

			dropItem.transform.scaleTo (0.5f, 0, style: GoEaseType.Linear).setOnCompleteHandler ((t) => {t.destroy();}); 
			dropItem.transform.rotationTo (0.2f, new Vector3 (0, 0, -120)).setOnCompleteHandler ((t) => {t.destroy();});
		}

		void CreateItemCountUpTween(int num)
		{
			// A running tween is destroyed first, so each new drop retargets the count to the new
			// total instead of two tweens driving the same value; e.g. a total of 3 plus a drop of
			// 2 tweens toward 5 over 0.25 s.
			if (_itemCoutUpTween != null)
			{
				_itemCoutUpTween.destroy();
				_itemCoutUpTween = null;
			}

			var config = new GoTweenConfig();
			_totalItemNum += num;
			config.intProp("Value", _totalItemNum);

			_itemCoutUpTween = Go.to(_itemNum, 0.25f, config);
			_itemCoutUpTween.setOnCompleteHandler((t) => {
				_itemCoutUpTween.destroy();
				_itemCoutUpTween = null;
			});
		}


		public void MoveDropMoney(EnemyBattleUnit enemyBattleUnit)
		{
			var point = _targetCamera.WorldToViewportPoint (enemyBattleUnit.transform.position+new Vector3(0,0.5f,0)) - new Vector3(0.5f, 0.5f, 0);

			var particle = Instantiate<GameObject>(_moneyParticlePrefab.gameObject);
			particle.transform.SetParent (transform, false);
			(particle.transform as RectTransform).anchoredPosition = new Vector2 (point.x * 1136, point.y * 640);
			CreateMoneyCountUpTween(enemyBattleUnit.dropMoneyNum); 
			Destroy (particle.gameObject, 1);
		}

		void CreateMoneyCountUpTween(int money)
		{
			if (_moneyCoutUpTween != null)
			{
				_moneyCoutUpTween.destroy();
				_moneyCoutUpTween = null;
			}

			var config = new GoTweenConfig();
			_totalMoney += money;
			config.intProp("Value", _totalMoney);

			_moneyCoutUpTween = Go.to(_money, 1, config);
			_moneyCoutUpTween.setOnCompleteHandler((t) => {
				_moneyCoutUpTween.destroy();
				_moneyCoutUpTween = null;
			});
		}

		public bool DecrimentEnemyText()
		{
			// At zero it reports true without rewriting the label; otherwise it is true only on
			// the step that reaches zero, e.g. 1 gives true and 3 gives false.
			if (_restEnemyNum == 0) {
				return true;
			}
			_restEnemyNum--;
			_restEnemyText.text = "残り" + _restEnemyNum + "体";
			return _restEnemyNum == 0;
		}

		void Update()
		{
			var toDelete = new List<int>();
			foreach (var id in _createdBezier.Keys) {
				var point = _createdBezier [id].bezier.GetPointAtTime (_createdBezier [id].sec);
				_createdItem [id].anchoredPosition = new Vector2 (point.x, point.y);
				_createdBezier [id].sec += Time.deltaTime*2;

				// On arrival the item snaps to the curve's last point, its count is added, and it
				// is destroyed half a second later.
				if (_createdBezier [id].sec > 1) {
					SoundManager.Instance.PlaySE ("drop02");
					_createdItem [id].anchoredPosition = _createdBezier [id].bezier.p3;
					CreateItemCountUpTween (_createdBezier [id].dropNum);


					Destroy (_createdItem [id].gameObject, 0.5f);
					toDelete.Add (id);
				}
			}

			// Removal is deferred because removing from a dictionary while enumerating its keys
			// throws.
			foreach (var id in toDelete) {
				_createdItem.Remove (id);
				_createdBezier.Remove (id);
			}
		}
	}
}
