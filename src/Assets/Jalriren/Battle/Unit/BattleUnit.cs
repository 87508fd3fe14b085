/*
 * Holds scene references for one battle unit on a Unity component: its object, the target cursor
 * sprites, a buff container and a canvas, all set through public fields.
 */
using Jalriren.Battle.UI;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.Unit
{
	public class BattleUnit : MonoBehaviour
	{

		public GameObject unitGO;

		public GameObject targetCursorGO;

		public SpriteRenderer targetCursorSR;

		public SpriteRenderer childCursorSR;

		public GameObject buffParentGO;

		public Canvas unitCanvas;


		public void StartMask()
		{
		}

		public void StopMask()
		{
		}

	}
}
