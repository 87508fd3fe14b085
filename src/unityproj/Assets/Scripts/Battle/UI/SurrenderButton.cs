/*
 * Shows the retreat button only to the battle's owner and, on click, asks for confirmation in a
 * modal yes/no window before surrendering.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.Core;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// 撤退ボタン
	/// </summary>
	public class SurrenderButton : MonoBehaviour
	{
		public void Init()
		{
            // Players viewing someone else's battle have the button hidden.
            bool isPlayer = App.core.currentBattleVO.owner_id == App.core.playerVO.id;
            gameObject.SetActive(isPlayer);
		}

		public void OnClick()
		{
#pragma warning disable
			// Only the yes choice has an action, a surrender request with a null argument.
			var yesNoWindow = YesNoWindow.Build(
                title:      "撤退",
                message:    "撤退後、報酬は得られません。よろしいですか？",
                onYes:      () => App.proxy.battleProxy.Surrender(null),
                onNo:       null,
                yesText:    "はい",
                noText:     "いいえ"
            );

			WindowManager.OpenWithModal( yesNoWindow );

#pragma warning restore
		}
	}
}
