/*
 * A present box window that lists present entries as rows. Each row can be received on its own, or
 * all can be received at once with one button. Rewards are added to the player's money, point and
 * ap fields as they are received. When the window finishes opening, an NPC face is shown in a
 * cut-in with a voice line. The count text, the empty message and the receive-all button are
 * refreshed from the list each time the rows are built.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class PresentBoxWindow : WindowBase
    {
        // Prefab変わる度に参照はずれるから注意！！

        [SerializeField] Jalriren.UI.CutInOut _faceSceneCutInOut; // 顔のシーンを表示するカットイン
        [SerializeField] GameObject _contentGO;
        [SerializeField] GameObject _presentListItemPrefab; // 1つのプレゼントアイテム
        [SerializeField] Text _presentAllNum; // プレゼント全体の数
        [SerializeField] GameObject _nonPresentTextGO; // メッセージが空の時に表示する文字
        [SerializeField] GameObject _receiveAllButtonGO; // プレゼント一括受取ボタン
        List<Jalriren.VO.PresentVO> _presentVOs;
        [SerializeField] GameObject _rewardWindowPrefab;
        [SerializeField] GameObject _rewardsWindowPrefab;
        Jalriren.VO.NpcMasterVO _pickedNpc;

        /// <summary>
        /// Tapping the modal background closes the window together with the face cut-in, the same
        /// as the close button.
        /// </summary>
        public override System.Action onClickModal
        {
            get
            {
                return delegate()
                {
                    AnimationClose(_faceSceneCutInOut);
                };
            }
        }

        public void Initialize(List<Jalriren.VO.PresentVO> presentVOs)
        {
            // The NPC at key 1 in the master dictionary is always the one used for voices and for
            // the face.
            _pickedNpc = App.core.npcMasterDic [1];
            UpdateScrollView(presentVOs);

            // The voice and face are loaded only after the open animation ends. The present count
            // is taken here and does not change later.
            this.onAfterOpen += () =>
            {
                OnAfterOpen(presentVOs.Count);
            };

            // _presentVOs is the list that receive-all uses, so it must be set before that button
            // is pressed.
            _presentVOs = presentVOs;
        }

        /// <summary>
        /// Adds rows for the given entries under _contentGO without removing earlier rows. Calling
        /// it with an empty list only resets the count text, the empty message and the button.
        /// </summary>
        void UpdateScrollView(List<Jalriren.VO.PresentVO> presentVOs)
        {
            foreach (Jalriren.VO.PresentVO vo in presentVOs)
            {
                PresentListItem item = Instantiate (_presentListItemPrefab).GetComponent<PresentListItem> ();
                // A row's callback receives a one-element list holding that row's entry. It opens
                // a single reward window and then credits the player with the reward.
                item.Initialize(vo, _pickedNpc.code, (List<Jalriren.VO.PresentVO> presentVO) => {
                    RewardWindow window = Instantiate(_rewardWindowPrefab).GetComponent<RewardWindow>();
                    window.Initialize(vo);
                    WindowManager.OpenWithModal(window);
                    // The counts here are read from the captured list. Receiving a single present
                    // does not remove its entry from that list.
                    _presentAllNum.text = presentVOs.Count.ToString();
                    _nonPresentTextGO.SetActive(presentVOs.Count == 0);
                    _receiveAllButtonGO.SetActive(presentVOs.Count > 0);
                    AddPresents(presentVO);
                } );
                item.transform.SetParent(_contentGO.transform, false);
            }
            // Example: with 3 entries the count text shows "3", the empty message is hidden and
            // the receive-all button is shown. With 0 entries it is the other way round.
            _presentAllNum.text = presentVOs.Count.ToString();
            _nonPresentTextGO.SetActive(presentVOs.Count == 0);
            _receiveAllButtonGO.SetActive(presentVOs.Count > 0);
        }

        void OnAfterOpen(int presentCount)
        {
			// Loads a voice and an NPC prefab for the picked NPC. The face prefab is placed under
			// the cut-in transform.
			Jalriren.VO.VoiceMasterVO.LoadVoiceAndNpcGameObject (16, 0, _pickedNpc.code, 2, (voice, npcPrefab) =>
			{
                GameObject npc = Instantiate (npcPrefab);
                npc.transform.SetParent (_faceSceneCutInOut.transform, false);
                // 全てRaycastTargetをオフにする
                Image[] images = npc.GetComponentsInChildren<Image>();
                foreach (Image image in images)
                {
                    image.raycastTarget = false;
                }
                // The cut-in fades in over 0.4 seconds toward (-418, -228).
                _faceSceneCutInOut.StartFadeIn (0.4f, new Vector2 (-418, -228), false);
                // The voice plays only when there was at least one present when the window opened.
                // The face appears either way.
                if (presentCount > 0)
                {
                    Jalriren.Core.SoundManager.Instance.PlayVoice (voice.voice_path);
                }
            });
        }

        public void OnClickReceiveAllButton()
        {
            // The player's totals are added locally and the rewards window is built before the
            // server request is sent. The window opens only after the server callback and the
            // voice load.
            AddPresents(_presentVOs);
            RewardsWindow window = Instantiate(_rewardsWindowPrefab).GetComponent<RewardsWindow>();
            window.Initialize(_presentVOs, null);
            App.proxy.presentBoxProxy.ReceiveAllPresent (delegate () {
                Jalriren.VO.VoiceMasterVO.LoadVoice(17, 0, _pickedNpc.code, voice =>{
                    Jalriren.Core.SoundManager.Instance.PlayVoice (voice.voice_path);
                    // Every row under the content collapses and then destroys itself.
                    foreach (Transform transform in _contentGO.transform)
                    {
                        transform.GetComponent<PresentListItem>().AnimationClose();
                    }
                    WindowManager.OpenWithModal(window);
                    // An empty list is passed so that the count shows 0, the empty message appears
                    // and the receive-all button is hidden.
                    UpdateScrollView(new List<Jalriren.VO.PresentVO>());
                },true);
            } );
        }

        // プレゼントの追加処理
        public void AddPresents(List<Jalriren.VO.PresentVO> presentVOs)
        {
            // Looks up each entry's attach_code in the item masters. Only item kinds 6, 3 and 4
            // change a player field, by adding attach_num to money, point and ap in that order.
            // Every other kind is credited nowhere here.
            foreach (Jalriren.VO.PresentVO vo in presentVOs)
            {
                Jalriren.VO.ItemMasterVO item = App.core.itemMasters [vo.attach_code];
                switch (item.kind)
                {
                    case 6:
                        App.core.playerVO.money += vo.attach_num;
                        break;
                    case 3:
                        App.core.playerVO.point += vo.attach_num;
                        break;
                    case 4:
                        App.core.playerVO.ap += vo.attach_num;
                        break;
                    default:
                        break;
                }
                // The limit check runs once per entry, after that entry has been added.
                App.core.playerVO.CheckLimitOver() ;
            }
        }

        public void OnClickCloseButton()
        {
            AnimationClose (_faceSceneCutInOut);
        }

        /// <summary>
        /// Runs the base cleanup first, then destroys the window's GameObject.
        /// </summary>
        protected override void Dispose()
		{
			base.Dispose();
            Destroy(this.gameObject);
		}
    }
}
