/*
 * Shows a status difference by filling StatusAssignment, shrinking each child row to zero scale,
 * and then growing the rows back to full size one after another in a coroutine.
 */
using System.Collections;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;

namespace Scenes.UnitMenu
{
	/// <summary>
	/// ステータスの差分を 1 行ずつ順に拡大して出す
	/// </summary>
	public class StatusAllocation : MonoBehaviour
	{
		[SerializeField] private StatusAssignment _statusAssignment;

		// moveTime: 1 行が出てくる時間 / interval: 次の行までの間隔
		public void Initialize(StatusVO diffStatusVO, float moveTime, float interval) {
			_statusAssignment.SetData(diffStatusVO);
			foreach (Transform row in _statusAssignment.transform) {
				row.localScale = Vector3.zero;
			}
			StartCoroutine(Allocate(moveTime, interval));
		}

		private IEnumerator Allocate(float moveTime, float interval) {
			foreach (Transform row in _statusAssignment.transform) {
				// The tween is not awaited, so rows overlap when interval is shorter than
				// moveTime.
				row.scaleTo(moveTime, Vector3.one, GoEaseType.QuintOut);
				yield return new WaitForSeconds(interval);
			}
		}
	}
}
