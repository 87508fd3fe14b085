/*
 * Screen where the player picks up to five material key rings to feed into one base key ring, then
 * runs the composition. Initialize stores the base ring and the parent selection screen, then
 * builds empty slots through SetData. A slot click opens a selection screen and hands it the
 * current slot list and this screen. The decide button goes through an optional confirmation to
 * Compose. Compose sends the chosen ids to the server and then runs OnComposeFinished, which plays
 * particles and uses three coroutines: one refreshes the parent screen, one resets or locks the
 * slots, and the last opens the result window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;
using Scenes.Produce;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ProduceMaterialScreen : ScreenBase
    {
        /// <summary>
        /// Number of material slots; SetData pads the selection to this length and creates at most
        /// this many icons.
        /// </summary>
        public static int MATERIAL_MAX_NUM = 5;
        /// <summary>
        /// Seconds of playback time on the parent screen's particle after which that screen is
        /// refreshed.
        /// </summary>
        public static float WAIT_SECOND_FOR_MATERIAL_PARTICLE = 1.1f;
        /// <summary>
        /// Seconds of playback time on the first slot icon's particle after which the slots are
        /// reset or the level-max layout is shown.
        /// </summary>
        public static float WAIT_SECOND_FOR_BASE_PARTICLE = 1.0f;

        [SerializeField] private GameObject _selectedMaterialIconPrefab;
        [SerializeField] private Transform _content;
        [SerializeField] private Button _decideButton;
        [SerializeField] private ProduceResultModule _produceResultModule;
        [SerializeField] private GameObject _selectMaterialScreenPrefab;
        [SerializeField] private GameObject _produceResultWindowPrefab;
        /// <summary>
        /// Base key ring being strengthened; replaced by the matching entry from the player's key
        /// rings after each composition.
        /// </summary>
        private KeyRingVO _keyRingVO;

        private ProduceSelectKeyRingScreen _selectKeyRingScreen;

        /// <summary>
        /// One entry per slot, with null for an empty slot; after SetData it is the very list
        /// object that was passed in.
        /// </summary>
        private List<KeyRingVO> _selectedMaterialVOList = new List<KeyRingVO>();
        /// <summary>
        /// Slot icons, created on the first SetData call and reused on later calls.
        /// </summary>
        private List<ProduceSelectedMaterialIcon> _produceSelectedMaterialIconList = new List<ProduceSelectedMaterialIcon>();

        [SerializeField] private List<GameObject> _whenLevelMaxInActiveList; //!< レベル最大の時に画面から外す
        [SerializeField] private List<GameObject> _whenLevelMaxActiveList; //!< レベル最大の時に出すもの

        [SerializeField] private Transform _subWindow;

        [SerializeField] private SEContainer _ningyouSE;


        public void Initialize(KeyRingVO keyRingVO, ProduceSelectKeyRingScreen selectKeyRingScreen)
        {
            _keyRingVO = keyRingVO;
            _selectKeyRingScreen = selectKeyRingScreen;
            _produceResultModule.SetData(keyRingVO);
            SetData(new List<KeyRingVO>());
        }

        /// <summary>
        /// Pads the given list in place with nulls up to MATERIAL_MAX_NUM, then binds one icon per
        /// entry. Slots at index required_quantity or beyond are locked and get no click handler.
        /// Example: required_quantity 3 and a list holding one ring gives [ring, null, null, null,
        /// null]; slots 0 to 2 are active, and slot 1 is active but empty, so the decide button
        /// ends up disabled.
        /// </summary>
        public void SetData(List<KeyRingVO> keyRingVOs)
        {
            _decideButton.interactable = true;
            _selectedMaterialVOList = keyRingVOs;
            // keyRingVOs and _selectedMaterialVOList are the same list, so this loop ends once the
            // padding reaches the slot count.
            while (keyRingVOs.Count < MATERIAL_MAX_NUM)
            {
                _selectedMaterialVOList.Add(null);
            }

            int i = 0;
            foreach (KeyRingVO keyringVo in _selectedMaterialVOList)
            {
                bool isMax = _keyRingVO.required_quantity <= i;
                GameObject go;
                // On the first call the icon list is still short, so a new icon is made and
                // parented under _content.
                if (_produceSelectedMaterialIconList.Count < MATERIAL_MAX_NUM)
                {
                    go = Instantiate(_selectedMaterialIconPrefab);
                    _produceSelectedMaterialIconList.Add(go.GetComponent<ProduceSelectedMaterialIcon>());
                    go.transform.SetParent(_content, false);
                }
                else
                {
                    go = _produceSelectedMaterialIconList[i].gameObject;
                    // A reused icon drops its old listener first, so one click does not open the
                    // selection screen twice.
                    RemoveOnClick(go);
                }
                go.GetComponent<ProduceSelectedMaterialIcon>().Initialize(keyringVo, isMax);
                if (!isMax)
                {
                    AddOnClick(go);
                }

                // Any active slot left empty keeps the decide button disabled; locked slots do not
                // count.
                if (!isMax && keyringVo == null)
                {
                    _decideButton.interactable = false;
                }

                i++;
            }
        }

        private void RemoveOnClick(GameObject go)
        {
            go.GetComponent<Button>().onClick.RemoveListener(OnClickMaterialIcon);
        }

        private void AddOnClick(GameObject go)
        {
            go.GetComponent<Button>().onClick.AddListener(OnClickMaterialIcon);
        }

        public void OnClickMaterialIcon()
        {
            var screen = Instantiate(_selectMaterialScreenPrefab).GetComponent<ProduceSelectMaterialScreen>();
            // Candidates are rings with the base's key_ring_code, or material-only rings of the
            // same rarity, never the base itself; they are ordered by id, highest first.
            List<KeyRingVO> keyringList = App.core.playerVO.keyRings.FindAll(x =>
                (x.key_ring_code == _keyRingVO.key_ring_code ||
                 (_keyRingVO.master.rarity == x.master.rarity &&
                  x.master.required_shikihime_code == KeyRingMasterVO.MATERIAL_ONLY_REQUIRED_CODE)) &&
                x.id != _keyRingVO.id);
            List<KeyRingVO> sortedKeyringList = keyringList.OrderByDescending(a => a.id).ToList();
            screen.Initialize(_keyRingVO, sortedKeyringList, _selectedMaterialVOList, GetComponent<ProduceMaterialScreen>());

            ScreenManager.Open(screen, false);
        }

        public void OnClickDecideButton()
        {
            // A chosen material with a non-zero unit_id brings up the confirmation, and Compose
            // then runs only from its Yes action.
            if (_selectedMaterialVOList.FindAll(x => x != null && x.unit_id != 0).Count != 0)
            {
                WindowBase window = YesNoWindow.Build("確認", "式姫が装備中の人形を選択しています。強化してよろしいですか？", () => Compose());
                // Widens the window's MainText to 510 and sets its x to 0 so the longer message
                // fits.
                RectTransform rect = window.transform.FindDeep("MainText").transform.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
                rect.sizeDelta = new Vector2(510, rect.sizeDelta.y);

                WindowManager.OpenWithModal(window, true);
            }
            else
            {
                Compose();
            }
        }

        private void Compose()
        {
            // Only filled slots contribute ids; the nulls added as padding are skipped.
            List<int> idList = new List<int>();
            foreach (KeyRingVO keyRingVo in _selectedMaterialVOList)
            {
                if (keyRingVo != null)
                {
                    idList.Add(keyRingVo.id);
                }
            }
            // 空っぽの場合、警告を出す。
            if (idList.Count == 0)
            {
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "合成素材を選択してください"), true);
                return;
            }

            // After the server call returns, the voice for NPC 4 is loaded when that NPC may
            // appear, and OnComposeFinished waits for the load.
            App.proxy.keyRingProxy.ComposeKeyRing(_keyRingVO.id, idList, () =>
            {

                if(App.core.playerVO.npcAbleToApperHome(4)){
                    VoiceMasterVO.LoadVoice(203, 0, 4, voice => {
                        SoundManager.Instance.PlayVoice(voice.voice_path);
                        OnComposeFinished();
                    });
                }else{
                    OnComposeFinished();
                }
            });
        }

        private void OnComposeFinished()
        {
            _ningyouSE.PlaySE();
            KeyRingVO beforeKeyRingVO = _keyRingVO;
            // The base is refetched by id so the level check and result module use the updated
            // values; beforeKeyRingVO keeps the old object for the result window.
            _keyRingVO = App.core.playerVO.keyRings.Find(x => x.id == _keyRingVO.id);
            CanvasModal.Instance.raycast = true; // レイキャストブロックで連打できないようにしておく

            GameObject go2;
            GameObject particleObject = null;
            bool isFirst = true;
            // The parent screen's particle times the screen refresh and the result window; only
            // the first slot icon's particle is kept, and it times the slot reset.
            go2 = _selectKeyRingScreen.CreateParticle();
            foreach (ProduceSelectedMaterialIcon icon in _produceSelectedMaterialIconList)
            {
                GameObject go;
                if (isFirst)
                {
                    go = particleObject = icon.CreateParticle();
                }
                else
                {
                    go = icon.CreateParticle();
                }

                // CreateParticle can return null here; only real particles are moved under
                // _subWindow.
                if (go != null)
                {
                    go.transform.SetParent(_subWindow);
                }
                isFirst = false;
            }


            StartCoroutine(WaitParticleCoroutine(go2, WAIT_SECOND_FOR_MATERIAL_PARTICLE, () =>
            {
                _selectKeyRingScreen.SetData();
            }));
            
            // If particleObject is null, this callback runs at once inside StartCoroutine.
            StartCoroutine(WaitParticleCoroutine(particleObject, WAIT_SECOND_FOR_BASE_PARTICLE, () =>
            {
                // At max level LevelMax swaps in the level-max objects; otherwise SetData with an
                // empty list clears every slot for another round.
                if (_keyRingVO.level >= _keyRingVO.master.max_level)
                {
                    LevelMax();
                }
                else
                {
                    SetData(new List<KeyRingVO>());
                }
            }));


            // Waits until the parent particle stops playing, then lifts the raycast block set
            // above and shows the before-and-after result.
            StartCoroutine(WaitParticleCoroutine(go2, () =>
            {
                CanvasModal.Instance.raycast = false;
                _produceResultModule.SetData(_keyRingVO);
                ProduceResultWindow window = Instantiate(_produceResultWindowPrefab).GetComponent<ProduceResultWindow>();
                window.Initialize(beforeKeyRingVO);
                WindowManager.OpenWithModal(window, true);
            }));
            
        }

        private void LevelMax()
        {
            foreach (GameObject going in _whenLevelMaxInActiveList)
            {
                going.SetActive(false);
            }
            foreach (GameObject going in _whenLevelMaxActiveList)
            {
                going.SetActive(true);
            }
        }

        /// <summary>
        /// パーティクルの終了を待ちたい時に使うコルーチン
        /// </summary>
        private IEnumerator WaitParticleCoroutine(GameObject go, Action callback)
        {
            // With no particle, the callback runs immediately inside StartCoroutine, before any
            // frame passes.
            if (go != null)
            {
                ParticleSystem ps = go.GetComponent<ParticleSystem>();
                // go needs a ParticleSystem on itself; the wait ends on the first frame it is no
                // longer playing.
                yield return new WaitWhile(() => ps.isPlaying);
            }
            callback();
        }

        /// <summary>
		/// ある経過時間を越えたらコールバックを呼び出す
        /// </summary>
        private IEnumerator WaitParticleCoroutine(GameObject go, float waitTime, Action callback)
        {
            if (go != null)
            {
                ParticleSystem ps = go.GetComponent<ParticleSystem>();
                // Compares the particle's own playback time, not real time, so a paused or slowed
                // system delays the callback.
                yield return new WaitWhile(() => ps.time <= waitTime);
            }
            callback();
        }
    }
}
