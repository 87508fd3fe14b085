/*
 * Represents one ally entry in the skill target list: Init fills its face icon, HP and MP bars and
 * name from the target, and a click either casts the pending skill on that ally or shows why it
 * cannot. Every click outcome closes the additional selector and clears the mask icons on all
 * action panels. Pressing shrinks the button slightly and releasing restores it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI.Com;
using Jalriren.Battle.Unit;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.UI
{
	public class TargetSelectButton :
		MonoBehaviour,
		IPointerClickHandler,
		IPointerDownHandler,
		IPointerUpHandler
	{
		public Image icon;
		public Image hp;
		public Image mp;
		public Text charaName;
		public BattleTargetLow targetLow { get; private set; }

		public void Init(
			PanelManager          a_panelManager,
			FaceIconAsset         a_faceIcons,
			BattleTargetLow       a_targetLow,
			Jalriren.VO.UnitVO    a_invokeUnitVO
		)
		{
			// Only ally targets are accepted, since all the displayed data comes from allyUnitVO.
			if (a_targetLow.allyUnitVO == null)
			{
				throw new System.Exception("[TargetSelectButton.Init] a_targetLow.allyUnitVO == null");
			}
			_panelManager = a_panelManager;
			targetLow     = a_targetLow;
			_invokeUnitVO = a_invokeUnitVO;

			icon.sprite        = a_faceIcons.GetShikihimeSprite(a_targetLow.allyUnitVO.face_scene_image_path);
			// Fill amounts are current/max ratios, e.g. 80 of 100 HP gives 0.8.
			hp.fillAmount      = ((float)a_targetLow.allyUnitVO.real_hp / (float)a_targetLow.allyUnitVO.max_hp);
			mp.fillAmount      = ((float)a_targetLow.allyUnitVO.real_mp / (float)a_targetLow.allyUnitVO.max_mp);
			charaName.text     = a_targetLow.targetName;
		}

		public void Dispose()
		{
			charaName.text   = string.Empty;
			icon.sprite      = null;
		}

		PanelManager _panelManager;
		Jalriren.VO.UnitVO _invokeUnitVO;

		public void OnPointerClick(PointerEventData eventData) {
			// With no pending skill, the click only closes the selection UI.
			if (targetLow.activeAbilityVO == null) {
				_panelManager.targetSelector.additionalSelector.Hide();
				_panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons ()); //マスクアイコン削除
				return;
			}
			// A positive remaining recast time blocks the skill and shows a message instead.
			if (targetLow.activeAbilityVO.left_msec > 0) {
				var st = _panelManager.GetUIMnaager().GetComponent<SmokeText>();
				st.Show ("リキャスト中のため使用できません。", null, true);
				_panelManager.targetSelector.additionalSelector.Hide();
				_panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons ()); //マスクアイコン削除
				return;
			}

			//選択した味方が退避中のキャラクターの場合は、スキルを使用できない
			var battleIndexes = App.core.currentBattleVO.p_active_unitVOs.Select (
				unitVO => unitVO.battle_index);
			// Only a target whose battle index belongs to an active unit receives the skill: the
			// command is sent, the action cast and the target marked.
			if (battleIndexes.Contains (targetLow.allyUnitVO.battle_index)) {
				targetLow.SendSkillCommand(_invokeUnitVO);
				_panelManager.CastAction(targetLow, _invokeUnitVO);
				_panelManager.targetSelector.additionalSelector.Hide();
				_panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons ()); //マスクアイコン削除
				_panelManager.SetTargetMark (targetLow);
			} else {
				_panelManager.GetUIMnaager ().GetComponent<SmokeText> ().Show (
					"退避中のためスキルを使用できません。",
					null, true);
				_panelManager.targetSelector.additionalSelector.Hide();
				_panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons ()); //マスクアイコン削除
			}
		}

		public void OnPointerDown(PointerEventData eventData) {
			// Shrinks to 90% while pressed as touch feedback; OnPointerUp restores full size.
			transform.localScale = new Vector3 (0.9f, 0.9f, 1.0f);
		}

		public void OnPointerUp(PointerEventData eventData) {
			transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}
	}
}
