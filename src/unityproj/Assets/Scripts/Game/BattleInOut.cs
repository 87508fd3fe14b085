/*
 * Drives the sortie and retreat buttons of a raid battle and the shared cooldown between presses.
 * BattleInCmd and BattleOutCmd hide the pressed button, start an eight-second cooldown and send
 * the request through the current raid battle. Their callbacks either restart the cooldown and
 * bring up the opposite button, or clear the cooldown and show a message whose callback brings the
 * button back. UpdateInOutButtons uses Time.deltaTime, so it expects to be called once per frame;
 * it counts the cooldown down, draws it on fillMask and sets which buttons show from the player's
 * party state. Init must run first, because failure messages go through the smoke text it stores.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.Battle.UI
{
    public class BattleInOut : MonoBehaviour
    {
        public GameObject battleIn;
        public GameObject battleOut;
        public GameObject destruction;
        public GameObject targeting;
        public GameObject inBattle;

        public Image fillMask; //ボタンを押して行動できるまでの間のクールダウン表示

        private Jalriren.UI.Com.SmokeText _smokeText;

        const float INOUT_LIMIT = 8;
        /// <summary>
        /// Remaining cooldown in seconds; any value above zero makes both commands return early and
        /// disables both buttons.
        /// </summary>
        private float _InOutElapseTime = 0;

        /// <summary>
        /// Codes read from the reason field of a retreat rejection body and matched in
        /// RejectReason.
        /// </summary>
        private const int WAIT_REJECT_REASON_PT_SIZE = 1;
        private const int WAIT_REJECT_REASON_HIGH_HATE = 2;
        private const int WAIT_REJECT_REASON_BIND = 3;
        private const int WAIT_REJECT_REASON_NAMED = 4;
        private const int WAIT_REJECT_REASON_ALREADY_WAITING = 5; //既に退避済

        public void Init(Jalriren.UI.Com.SmokeText a_smokeText)
        {
            _smokeText = a_smokeText;
            battleIn.SetActive(false);
            battleOut.SetActive(true);
            destruction.SetActive(false);
            targeting.SetActive(false);
        }

        public void BattleInCmd(Action onSuccess)
        {
            // A press during the cooldown is ignored. The cooldown is set before the request goes
            // out, so another press while the request is pending is dropped too.
            if (_InOutElapseTime > 0)
            {
                Debug.logger.Log("cancel BattleIn");
                return;
            }
            Debug.logger.Log("pressed BattleIn Button");
            var raidBattle = App.core.currentRaidBattle;
            if (raidBattle == null) return;
            battleIn.SetActive(false);
            battleIn.GetComponent<Button>().interactable = false;
            _InOutElapseTime = INOUT_LIMIT;
            raidBattle.SortieCmd(
                () =>
                {
                    // On success the full cooldown restarts from the moment the reply arrives, not
                    // from the press.
                    _InOutElapseTime = INOUT_LIMIT;
                    SetEnableBattleOut();
                    Effect.EffectManager.PlayEffect(inBattle, null, true);
                    if (onSuccess != null) onSuccess();
                },
                () =>
                {
                    // On failure the cooldown clears at once, but the button returns only when the
                    // message's callback runs.
                    _InOutElapseTime = 0;
                    _smokeText.Show(
                        "出陣できませんでした。",
                        () => SetEnableBattleIn(),
                        true);
                }
            );
        }

        public void BattleOutCmd(Action onSuccess)
        {
            if (_InOutElapseTime > 0)
            {
                Debug.logger.Log("cancel BattleOut");
                return;
            }

            Debug.logger.Log("pressed BattleOut Button");

            var raidBattle = App.core.currentRaidBattle;
            if (raidBattle == null) return;

            battleOut.SetActive(false);
            battleOut.GetComponent<Button>().interactable = false;
            _InOutElapseTime = INOUT_LIMIT;

            raidBattle.WaitCmd(
                () => BattleOutSuccess(onSuccess),
                (json) =>
                {
                    // Reason 5 means the party has already retreated, so it is handled the same
                    // way as success.
                    if (json.Keys.Contains("reason") &&
                    (int)json["reason"] == WAIT_REJECT_REASON_ALREADY_WAITING)
                    {
                        //既に退避済なら退避成功と扱う
                        BattleOutSuccess(onSuccess);
                    }
                    else
                    {
                        _InOutElapseTime = 0;

                        _smokeText.Show(
                            RejectReason(json),
                            () => SetEnableBattleOut(),
                            true);
                    }
                }
            );
        }
        private void BattleOutSuccess(Action onSuccess)
        {
            _InOutElapseTime = INOUT_LIMIT;
            SetEnableBattleIn();
            if (onSuccess != null) onSuccess();
        }
        private string RejectReason(JsonData a_body)
        {
            string ret = "退避できません。";
            // A body with no reason field, or an unknown code, gets the generic message.
            if (!a_body.Keys.Contains("reason")) return ret;

            switch ((int)a_body["reason"])
            {
                case WAIT_REJECT_REASON_PT_SIZE:
                    ret = "残り１パーティーは退避できません。";
                    break;
                case WAIT_REJECT_REASON_HIGH_HATE:
                    ret = "敵視トップのユニットがいる場合は退避できません。";
                    break;
                case WAIT_REJECT_REASON_BIND:
                    ret = "呪縛されている場合は退避できません。";
                    break;
                case WAIT_REJECT_REASON_NAMED:
                    ret = "強敵は退避できません。";
                    break;
                case WAIT_REJECT_REASON_ALREADY_WAITING:
                    ret = "既に退避済です。";
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Holds the scale chain started by SetEnableBattleIn, so the next move can destroy it
        /// before starting its own.
        /// </summary>
        GoTweenChain _currentMovingTween;
        private void SetEnableBattleIn()
        {
            DisposeCurrentMove();
            Debug.logger.Log("SetEnable BattleIn Button");
            battleIn.SetActive(true);

            var tra = transform as RectTransform;
            // Slides to (-370, -550) over 0.5s. Meanwhile the chain flips the panel horizontally
            // at scale 1.2, then settles at a uniform 1.4, taking 0.125s per step.
            tra.anchoredPositionTo(.5f, new Vector2(-370, -550), GoEaseType.QuintOut, false);

            _currentMovingTween = new GoTweenChain();
            _currentMovingTween.append(tra.scaleTo(0.125f, new Vector3(-1.2f, 1.2f, 1f), GoEaseType.Linear, false));
            _currentMovingTween.append(tra.scaleTo(0.125f, 1.4f, GoEaseType.Linear, false));
            _currentMovingTween.play();
        }

        private void SetEnableBattleOut()
        {
            Debug.logger.Log("SetEnable BattleOut Button");
            battleOut.SetActive(true);
            MoveButtonToRightTop();
        }

        private void MoveButtonToRightTop()
        {
            DisposeCurrentMove();
            var tra = transform as RectTransform;
            // Same motion toward (-160, -60), settling at scale 1.
            tra.anchoredPositionTo(.5f, new Vector2(-160, -60), GoEaseType.QuintOut, false);

            var tween = new GoTweenChain();
            tween.append(tra.scaleTo(0.125f, new Vector3(-1.2f, 1.2f, 1f), GoEaseType.Linear, false));
            tween.append(tra.scaleTo(0.125f, 1f, GoEaseType.Linear, false));
            tween.play();
        }

        private void DisposeCurrentMove()
        {
            if(_currentMovingTween == null) return;
            _currentMovingTween.destroy();
            _currentMovingTween = null;
        }

        public void UpdateInOutButtons()
        {
            if (App.core.currentBattleVO == null) return;
            // With one party or fewer neither button is shown, and the cooldown is not counted
            // down.
            if (App.core.currentBattleVO.battle_partyVOs.Count <= 1)
            {
                battleIn.SetActive(false);
                battleOut.SetActive(false);

            }
            else
            {
                if (_InOutElapseTime > 0)
                {
                    _InOutElapseTime -= Time.deltaTime;
                    battleIn.GetComponent<Button>().interactable = false;
                    battleOut.GetComponent<Button>().interactable = false;
                    fillMask.gameObject.SetActive(true);
                    // The fill shows the remaining share: 2s after a press, 6 of 8 seconds remain,
                    // giving a fillAmount of 0.75.
                    fillMask.fillAmount = _InOutElapseTime / INOUT_LIMIT;
                }
                else
                {
                    battleIn.GetComponent<Button>().interactable = true;
                    battleOut.GetComponent<Button>().interactable = true;
                    fillMask.gameObject.SetActive(false);
                }
                var party = BattlePartyVO.FindMyParty();
                if (party == null) return;

                // 出撃状態
                if (party.party_index > 0)
                {
                    // A positive party_index counts as sortied; a sortie button that is still
                    // visible is swapped for the retreat button and moved to the top right.
                    if (battleIn.activeSelf)
                    {
                        battleIn.SetActive(false);
                        battleOut.SetActive(true);
                        MoveButtonToRightTop();
                    }
                    // The targeting marker shows while the party is targeted or bound.
                    if (party.IsTargeted() || party.IsBinded())
                    {
                        if (!targeting.activeSelf) targeting.SetActive(true);
                    }
                    else
                    {
                        if (targeting.activeSelf) targeting.SetActive(false);
                    }
                }
                // もしくは退いた上での全滅判定状態
                else
                {
                    // When not sortied, the sortie button always shows and the retreat button
                    // hides. The destruction marker follows IsDestruction here and is not changed
                    // in the sortied branch.
                    if (party.IsDestruction())
                    {
                        battleIn.SetActive(true);
                        destruction.SetActive(true);
                    }
                    else
                    {
                        destruction.SetActive(false);
                        battleIn.SetActive(true);
                    }
                    battleOut.SetActive(false);
                }
            }
        }
    }
}
