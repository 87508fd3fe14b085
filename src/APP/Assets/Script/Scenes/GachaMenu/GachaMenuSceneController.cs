/*
 * Drives the gacha menu: it lists the open gacha masters and shows the selected one's banner and a
 * carousel of recommended items that advances every few seconds. It also shows the price and
 * free-draw state of the buttons and starts single or ten-shot draws. The selection is held in
 * _selectedGachaCode, and currentGachaMaster resolves it against App.core.gachaMasterDic on every
 * read, so each view method follows the current choice. Initialize runs before scene entry in a
 * fixed order: InitializeList, then UpdateGachaButtonGroups, then UpdateInfo. Picking a list item
 * or finishing a draw movie repeats the same refresh. Update advances the carousel and refreshes
 * countdowns and badges every frame, while asset-bundle load handles are kept in
 * _loadSubscriptions so they can be disposed.
 */
using UnityEngine;
using UnityEngine.UI;
using Scenes.Gacha;
using Scenes.Shop;
using Scenes.Shared;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Scene = Scenes.Matching;

namespace Jalriren.SceneController
{

    /// <summary>
    /// Scene controller for the gacha menu; returnThisScene hands back Load, so returning to this
    /// scene reloads it by name.
    /// </summary>
    public class GachaMenuSceneController : SceneControllerBase
    {
        #region constants
        /// <summary>
        /// Gacha codes compared against master codes and player gacha keys; KIND_MON and
        /// KIND_OKIMONO locate the list badges, and KIND_OKIMONO also sets the catalog's hakurai
        /// flag.
        /// </summary>
        public const int KIND_MON = 1;
        public const int KIND_NORMAL = 2;
        public const int KIND_PICK_UP = 3;
        public const int KIND_EQUIPMENT = 4;
        public const int KIND_HAKURAI = 5;
        public const int KIND_OKIMONO = 6;

        /// <summary>
        /// ABILITY_NUM is how many skill icon slots (Skill1 to Skill3) are filled for a shikihime,
        /// so its job must provide at least that many abilities; CHANGE_VIEW_TIME is the seconds
        /// each recommended item stays up before Update advances.
        /// </summary>
        public const int ABILITY_NUM = 3;
        public const int CHANGE_VIEW_TIME = 5;
        #endregion

        #region variables
        /// <summary>
        /// Inspector-wired scene objects that UpdateInfo and UpdateGachaRecommended switch between
        /// the item-info layout and the pickup-image layout.
        /// </summary>
        [SerializeField]
        private GameObject _gachaItemInfoGO;
        [SerializeField]
        private GameObject _unitInfoGO;
        [SerializeField]
        private GameObject _keyRingInfoGO;
        [SerializeField]
        private GameObject _singleGachaGroupGO;
        [SerializeField]
        private GameObject _chainGachaGroupGO;
        [SerializeField]
        private GameObject _unitViewGO;
        [SerializeField]
        private GameObject _unitShadowViewGO;
        [SerializeField]
        private GameObject _rarityGO;
        /// <summary>
        /// Shown only for pickup-image gachas paid in currency kind 3; _soulNumText then shows the
        /// held count of the item master with kind 13.
        /// </summary>
        [SerializeField]
        private GameObject _soulInfoGO;
        [SerializeField]
        private Text _soulNumText;
        #endregion

        #region fields
        /// <summary>
        /// Selected gacha code; 0 means nothing is chosen yet, and InitializeList then adopts the
        /// first open master.
        /// </summary>
        private int _selectedGachaCode;
        /// <summary>
        /// Index into currentGachaMaster.recommended_item_codes of the item on display; Update
        /// wraps it back to 0.
        /// </summary>
        private int _currentRecommendedViewIndex;
        /// <summary>
        /// Seconds accumulated toward the next carousel step; it is reset by InitGachaRecommended
        /// and reduced, not zeroed, by Update.
        /// </summary>
        private float _recommendedViewTime;
        /// <summary>
        /// Master data of the recommended item on display; OnClickDetailButton reads these to build
        /// the matching detail window.
        /// </summary>
        private ItemMasterVO _currentItemMasterVO;
        private ShikihimeMasterVO _currentShikihimeMasterVO;
        private JobMasterVO _currentJobMasterVO;
        private List<ActiveAbilityMasterVO> _currentActiveAbilityMasterVOs;
        private KeyRingMasterVO _currentKeyRingMasterVO;
        /// <summary>
        /// List entry whose Frame child is active, marking the selected gacha.
        /// </summary>
        private GameObject _currentListItemGO;
        /// <summary>
        /// Template star found on first use under _rarityGO and kept inactive; visible stars are
        /// clones of it.
        /// </summary>
        private GameObject _rarityStarGO;
        /// <summary>
        /// Badge children of the KIND_MON and KIND_OKIMONO list entries, toggled every frame by
        /// UpdateFreeInfo.
        /// </summary>
        private GameObject _moneyBadge;
        private GameObject _okimonoBadge;
        /// <summary>
        /// True while tutorial 107 runs; it skips the ten-shot confirmation and is cleared once a
        /// ten-shot result arrives.
        /// </summary>
        private bool _isTutorial;
        /// <summary>
        /// Tween chain animating the shikihime swap; at most one is held, and it is destroyed
        /// before a new one starts.
        /// </summary>
        private GoTweenChain _currentSwitchChain;
        #endregion

        #region prefabs
        [SerializeField]
        private GameObject _gachaListItemPrefab;
        /// <summary>
        /// Parent under which InitializeList places the list entries and whose children ClearList
        /// destroys.
        /// </summary>
        [SerializeField]
        private GameObject _gachaListContent;
        [SerializeField]
        private GameObject _gachaMoviePrefab;
        [SerializeField]
        private GameObject _gachaCatalogWindowPrefab;
        [SerializeField]
        private GameObject _shikihimeDetailWindowPrefab;
        [SerializeField]
        private GameObject _keyRingInfoWindowPrefab;
        /// <summary>
        /// Web textures for the pickup image and the banner; Dispose releases both.
        /// </summary>
        [SerializeField]
        private WWWTexture _pickupWWWTexture;
        [SerializeField]
        private WWWTexture _banner;
        #endregion

        /// <summary>
        /// Handles of pending asset-bundle loads for skill icons and recommended views;
        /// DisposeLoadSubscriptions disposes and empties them.
        /// </summary>
        private List<IDisposable> _loadSubscriptions = new List<IDisposable>();

        #region private properties

        /// <summary>
        /// Looks the selected code up on each read and yields null when it is absent, such as 0
        /// before InitializeList picks a gacha; most methods here read its members directly and so
        /// need a selection present in the dictionary.
        /// </summary>
        private GachaMasterVO currentGachaMaster
        {
            get
            {
                if (App.core.gachaMasterDic.Keys.Contains(_selectedGachaCode))
                {
                    return App.core.gachaMasterDic[_selectedGachaCode];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        #region override properties
        /// <summary>
        /// Scene name used by the base controller; it matches the name Load passes to
        /// LoadSceneAsync.
        /// </summary>
        public override string sceneName
        {
            get { return "GachaMenu"; }
        }

        public override Action returnThisScene
        {
            get { return Load; }
        }

        /// <summary>
        /// Also the track faded out and back in around each draw movie.
        /// </summary>
        public override string bgmName
        {
            get { return "gacha"; }
        }

        public override bool ableToReturnButton
        {
            get { return true; }
        }
        #endregion

        #region override methods
        /// <summary>
        /// Hooks Initialize to onBeforeEnter so the list and panels exist before the scene is
        /// entered.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            onBeforeEnter += Initialize;
        }

        /// <summary>
        /// Each frame the carousel step comes first, then the free-draw refresh, then the frame
        /// time is added. A click that sets the timer to exactly CHANGE_VIEW_TIME therefore fails
        /// the strict test in the next frame and advances in the frame after.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if(_recommendedViewTime > CHANGE_VIEW_TIME)
            {
                // Subtracting keeps the overshoot: a timer at 5.03 becomes 0.03, so the
                // five-second cadence does not drift.
                _recommendedViewTime -= CHANGE_VIEW_TIME;
                _currentRecommendedViewIndex++;

                // With 3 recommended codes and index 2, the step makes index 3, which exceeds
                // Count - 1 = 2 and wraps to 0; with no codes, any index wraps to 0 and
                // UpdateGachaRecommended returns early.
                if(_currentRecommendedViewIndex > currentGachaMaster.recommended_item_codes.Count - 1)
                {
                    _currentRecommendedViewIndex = 0;
                }

                UpdateGachaRecommended();
            }

            // Runs every frame because the countdown text and the badges depend on remaining time
            // that changes continuously.
            UpdateFreeInfo();

            _recommendedViewTime += Time.deltaTime;
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Pending loads are disposed before the list is cleared and the base is disposed; the two
        /// web textures are released last.
        /// </summary>
        public override void Dispose()
        {
            DisposeLoadSubscriptions();

            ClearList();

            base.Dispose();

            _pickupWWWTexture.Dispose();
            _banner.Dispose();
        }

        #endregion


        /// <summary>
        /// Static entry that is also returned as returnThisScene; the true argument is forwarded
        /// unchanged to SceneLoader.LoadSceneAsync.
        /// </summary>
        public static void Load()
        {
            SceneLoader.Instance.LoadSceneAsync("GachaMenu", true);
        }

        /// <summary>
        /// While tutorial 107 is locked, code 7 is preselected so InitializeList frames that entry.
        /// InitializeList must run first because it settles _selectedGachaCode, which the button
        /// and info updates read through currentGachaMaster.
        /// </summary>
        public void Initialize()
        {
            if (!App.core.playerVO.IsUnlockTutorial(107))
            {
                _selectedGachaCode = 7;
            }

            InitializeList();
            UpdateGachaButtonGroups();
            UpdateInfo();

            // Touch blocking is switched on before the tutorial is requested; the first callback
            // starts TutorialPlayer with the fetched data, and the second switches the blocking
            // off again.
            if (!App.core.playerVO.IsUnlockTutorial(107))
            {
                _isTutorial = true;
                TutorialPlayer.Instance.SetNotTouchModal(true);
                AppProxy.Instance.tutorialProxy.Show(107, tutorialVO =>
                {
                    TutorialPlayer.Instance.Init(tutorialVO);
                },
                () =>
                {
                    TutorialPlayer.Instance.SetNotTouchModal(false);
                });
            }
        }

        /// <summary>
        /// Rebuilds the list in the order of MasterVO.Instance.GachaMasterVOs. A master is skipped
        /// when it is closed in master data or in the player's gacha record, while a missing player
        /// record does not hide it.
        /// </summary>
        private void InitializeList()
        {
            ClearList();

            int firstCode = -1;
            GameObject first = null;

            List<GachaMasterVO> masters = MasterVO.Instance.GachaMasterVOs;
            foreach (GachaMasterVO master in masters)
            {
                GachaVO gvo;
                App.core.playerVO.gachas.TryGetValue(master.code, out gvo);
                if ((!master.isOpen) || (gvo != null && !gvo.isOpen))
                    continue;

                // With no prior selection, the first open master becomes the selected one.
                if (_selectedGachaCode == 0)
                {
                    _selectedGachaCode = master.code;
                }

                var listItem = Instantiate(_gachaListItemPrefab).GetComponent<GachaListItem>();
                if (master.code == _selectedGachaCode)
                {
                    listItem.FindDeep("Frame").SetActive(true);
                    _currentListItemGO = listItem.gameObject;
                }

                // Remembers the first listed entry as the fallback selection.
                if (firstCode == -1)
                {
                    firstCode = master.code;
                    first = listItem.gameObject;
                }

                // Clicking the already selected entry does nothing; otherwise the panels are
                // refreshed first, then the frame moves from the old entry to this one, which is
                // declared inside the loop so each handler moves its own entry.
                listItem.Initialize(master, () =>
                {
                    if (_selectedGachaCode == master.code)
                    {
                        return;
                    }

                    OnClickGachaListItem(master.code, master.name);
                    _currentListItemGO.FindDeep("Frame").SetActive(false);
                    listItem.FindDeep("Frame").SetActive(true);
                    _currentListItemGO = listItem.gameObject;
                });

                if (master.code == KIND_MON)
                {
                    _moneyBadge = listItem.FindDeep("Badge");
                }
                else if(master.code == KIND_OKIMONO)
                {
                    _okimonoBadge = listItem.FindDeep("Badge");
                }

                listItem.transform.SetParent(_gachaListContent.transform, false);
            }

            // The selected code matched no open entry, as with code 7 when it is not listed, so
            // the first entry takes over; this step needs at least one open master.
            if (_currentListItemGO == null)
            {
                _currentListItemGO = first;
                _currentListItemGO.FindDeep("Frame").SetActive(true);
                _selectedGachaCode = firstCode;
            }
        }

        /// <summary>
        /// Sets the banner, then picks a layout from recommend_image_name. When it is empty, the
        /// item info and unit views are shown for the carousel. When it is set, the pickup image
        /// replaces them, the stars and unit views are cleared, and soul info appears for currency
        /// kind 3.
        /// </summary>
        private void UpdateInfo()
        {
            _banner.SetTexture(currentGachaMaster.bannerURL);
            _soulInfoGO.SetActive(false);
            if (currentGachaMaster.recommend_image_name.Equals(string.Empty))
            {
                _gachaItemInfoGO.SetActive(true);
                _pickupWWWTexture.gameObject.SetActive(false);
                _unitViewGO.SetActive(true);
                _unitShadowViewGO.SetActive(true);
            }
            else
            {
                _pickupWWWTexture.gameObject.SetActive(true);
                _pickupWWWTexture.SetTexture(currentGachaMaster.pickupURL);
                _gachaItemInfoGO.SetActive(false);
                _unitViewGO.SetActive(false);
                _unitShadowViewGO.SetActive(false);
                UpdateRarityStars(0);
                ClearView();

                if (currentGachaMaster.currency_kind == 3)
                {
                    _soulInfoGO.SetActive(true);
                }
            }

            // Resetting first means a newly selected gacha starts at its first recommended item
            // with a full interval.
            InitGachaRecommended();
            UpdateGachaRecommended();
        }

        private void InitGachaRecommended()
        {
            _currentRecommendedViewIndex = 0;
            _recommendedViewTime = 0f;
        }

        /// <summary>
        /// Refreshes the soul count when that panel is visible. It then shows the recommended item
        /// at the current index, but only for gachas without a pickup image. Item kind 120 gets the
        /// shikihime layout, kind 1 the key-ring layout, and any other kind is drawn only when it
        /// is a key-ring ticket; otherwise the previous panel stays.
        /// </summary>
        private void UpdateGachaRecommended()
        {
            if(_soulInfoGO.activeSelf)
            {
                // Takes the first item master whose kind is 13 and shows its held count; such a
                // master has to exist for this line to work.
                _soulNumText.text = App.core.itemMasters.FirstOrDefault(a => a.Value.kind == 13).Value.have_num.ToString();
            }

            if (currentGachaMaster.recommend_image_name.Equals(string.Empty))
            {
                if (currentGachaMaster.recommended_item_codes.Count == 0) return;
                // The dictionary indexer requires the code to be present; the null check only
                // catches a stored null value.
                _currentItemMasterVO = App.core.itemMasters[currentGachaMaster.recommended_item_codes[_currentRecommendedViewIndex]];
                if (_currentItemMasterVO == null) return;

                switch (_currentItemMasterVO.kind)
                {
                    case 120:
                        _unitInfoGO.SetActive(true);
                        _keyRingInfoGO.SetActive(false);

                        _currentShikihimeMasterVO = App.core.shikihimeMasters[_currentItemMasterVO.kind_code];
                        // The job shown is this shikihime's job at its first rarity. Its ability
                        // codes then filter the ability dictionary, so the abilities come in the
                        // dictionary's enumeration order, not the job's list order.
                        _currentJobMasterVO = App.core.jobMasters.Values.FirstOrDefault(a => (a.shikihime_code == _currentShikihimeMasterVO.code && a.rarity == _currentShikihimeMasterVO.first_rarity));
                        List<int> ability_codes = _currentJobMasterVO.active_ability_codes;
                        _currentActiveAbilityMasterVOs = App.core.activeAbilityMasterDic.Where(a => ability_codes.Contains(a.Key)).Select(a => a.Value).ToList();

                        // Pending loads from the previous item are disposed before this item's
                        // icon and view loads are registered.
                        DisposeLoadSubscriptions();
                        GameObject skillGO = _unitInfoGO.FindDeep("SkillGroup");
                        for (int i = 0; i < ABILITY_NUM; i++)
                        {
                            RawImage icon = skillGO.FindDeep("Skill" + (i + 1)).GetComponent<RawImage>();
                            // Each icon stays hidden until its texture arrives, so the previous
                            // item's icon is not shown in the meantime.
                            icon.enabled = false;
                            IDisposable disposable = SceneLoader.Instance.LoadAssetBundleAsync(_currentActiveAbilityMasterVOs[i].icon_image_path, asset =>
                            {
                                icon.enabled = true;
                                icon.texture = (Texture2D)asset;
                            });
                            _loadSubscriptions.Add(disposable);
                        }

                        skillGO.FindDeep("SpecialSkill").SetActive(false);

                        _unitInfoGO.FindDeep("JobAttrIcon").GetComponent<JobAttrIcon>().SetData(_currentJobMasterVO);
                        _unitInfoGO.FindDeep("Name").GetComponent<Text>().text = _currentShikihimeMasterVO.name;

                        // Passing true makes the view load animate the figure in through
                        // SwitchShikihimeMove.
                        UpdateGachaRecommendedView(_currentShikihimeMasterVO.face_scene_image_path, true);

                        UpdateRarityStars(_currentShikihimeMasterVO.first_rarity);
                        break;
                    case 1:
                        _unitInfoGO.SetActive(false);
                        _keyRingInfoGO.SetActive(true);

                        _currentKeyRingMasterVO = App.core.keyRingMasterDic[_currentItemMasterVO.kind_code];
                        _keyRingInfoGO.FindDeep("Name").GetComponent<Text>().text = _currentKeyRingMasterVO.name;
                        PassiveAbilityMasterVO first;
                        // A missing passive ability code leaves the out value null, which the two
                        // text lines below turn into empty text.
                        App.core.passiveAbilityMasterDic.TryGetValue(_currentKeyRingMasterVO.first_passive_ability_code, out first);
                        PassiveAbilityMasterVO second;
                        App.core.passiveAbilityMasterDic.TryGetValue(_currentKeyRingMasterVO.second_passive_ability_code, out second);

                        _keyRingInfoGO.FindDeep("Ability1").GetComponent<Text>().text = (first == null) ? string.Empty : first.description;
                        _keyRingInfoGO.FindDeep("Ability2").GetComponent<Text>().text = (second == null) ? string.Empty : second.description;

                        UpdateGachaRecommendedView(_currentKeyRingMasterVO.asset_bundle_keyring_icon_path, false);

                        UpdateRarityStars(_currentKeyRingMasterVO.rarity);
                        break;
                    default:
                        if (_currentItemMasterVO.isKeyRingTicket)
                        {
                            _keyRingInfoGO.FindDeep("Name").GetComponent<Text>().text = _currentItemMasterVO.name;
                            _keyRingInfoGO.FindDeep("Ability1").GetComponent<Text>().text = string.Empty;
                            _keyRingInfoGO.FindDeep("Ability2").GetComponent<Text>().text = string.Empty;

                            UpdateGachaRecommendedView(_currentItemMasterVO.asset_bundle_icon_path, false);

                            //キーリングの作成で使用するので星3固定
                            UpdateRarityStars(3);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows or hides both unit views to match isShikihime, then loads the asset at path. A
        /// loaded shikihime prefab is animated in, while for other items the callback only clears
        /// the unit views and does not place the loaded asset.
        /// </summary>
        private void UpdateGachaRecommendedView(string path, bool isShikihime)
        {
            _unitViewGO.SetActive(isShikihime);
            _unitShadowViewGO.SetActive(isShikihime);

            IDisposable disposable = SceneLoader.Instance.LoadAssetBundleAsync(path, asset =>
            {
                if(isShikihime)
                {
                    SwitchShikihimeMove((GameObject)asset);
                }
                else
                {
                    ClearView();
                }
            });
            _loadSubscriptions.Add(disposable);
        }

        /// <summary>
        /// Swaps the figure in three stages. First, figure and shadow slide to x = -1200 and -1500
        /// in 0.2s. Then two fresh instances of loadedPrefab are parented and move to -600 and -300
        /// in 0.25s, before easing to -575 and -225 in 1.25s, about 1.7s in total.
        /// </summary>
        private void SwitchShikihimeMove(GameObject loadedPrefab)
        {
            RectTransform rt = _unitViewGO.transform as RectTransform;
            RectTransform rts = _unitShadowViewGO.transform as RectTransform;

            // Destroying any running chain first keeps two chains from tweening the same
            // transforms when the carousel advances or is clicked quickly.
            DisposeSwitchChain();
            _currentSwitchChain = new GoTweenChain();

            GoTweenFlow out1 = new GoTweenFlow();
            out1.insert(0, rts.anchoredPositionTo(0.2f, new Vector2(-1500f, 0f), GoEaseType.ExpoOut));
            out1.insert(0, rt.anchoredPositionTo(0.2f, new Vector2(-1200f, -60f), GoEaseType.ExpoOut));
            // The old figure is replaced only after the first stage completes, when both views
            // have reached their far-left positions.
            out1.setOnCompleteHandler(t =>
            {
                ClearView();
                GameObject viewGO = Instantiate(loadedPrefab);
                GameObject viewSGO = Instantiate(loadedPrefab);
                viewGO.transform.SetParent(_unitViewGO.transform, false);
                viewSGO.transform.SetParent(_unitShadowViewGO.transform, false);
            });

            GoTweenFlow move1 = new GoTweenFlow();
            move1.insert(0, rts.anchoredPositionTo(0.25f, new Vector2(-300f, 0f), GoEaseType.Linear));
            move1.insert(0, rt.anchoredPositionTo(0.25f, new Vector2(-600f, -60f), GoEaseType.Linear));

            GoTweenFlow in2 = new GoTweenFlow();
            in2.insert(0, rt.anchoredPositionTo(1.25f, new Vector2(-575f, -60f), GoEaseType.QuadOut));
            in2.insert(0, rts.anchoredPositionTo(1.25f, new Vector2(-225f, 0f), GoEaseType.QuadOut));

            _currentSwitchChain.append(out1);
            _currentSwitchChain.append(move1);
            _currentSwitchChain.append(in2);
            // The chain drops its own reference on completion so DisposeSwitchChain has nothing
            // left to destroy.
            _currentSwitchChain.setOnCompleteHandler(t =>
            {
                DisposeSwitchChain();
            });

            _currentSwitchChain.play();
        }

        /// <summary>
        /// Destroys the held chain and forgets it; it does nothing when no chain is held.
        /// </summary>
        private void DisposeSwitchChain()
        {
            if(_currentSwitchChain != null)
            {
                _currentSwitchChain.destroy();
                _currentSwitchChain = null;
            }
        }

        /// <summary>
        /// On first use the Star child is found and deactivated as a template. Each call then
        /// destroys every other child and adds rarity active clones, so rarity 3 leaves the hidden
        /// template plus three stars, and 0 leaves only the template.
        /// </summary>
        private void UpdateRarityStars(int rarity)
        {
            if(_rarityStarGO == null)
            {
                _rarityStarGO = _rarityGO.FindDeep("Star");
                _rarityStarGO.SetActive(false);
            }

            foreach(Transform t in _rarityGO.transform)
            {
                if(t == _rarityStarGO.transform)
                {
                    continue;
                }

                Destroy(t.gameObject);
            }

            for(var i = 0; i < rarity; i++)
            {
                Instantiate(_rarityStarGO, _rarityGO.transform).SetActive(true);
            }
        }

        private void UpdateGachaButtonGroups()
        {
            // The single group shows price and the chain group shows ten_shot_price.
            UpdateGachaButtonGroup(_singleGachaGroupGO, currentGachaMaster.price, true);
            UpdateGachaButtonGroup(_chainGachaGroupGO, currentGachaMaster.ten_shot_price, false);
        }

        /// <summary>
        /// Configures one button group. A stepable gacha hides the single group completely. The
        /// currency icon follows currency_kind: 1 shows Money, 2 Power and 3 Soul, and any other
        /// value falls back to Power.
        /// </summary>
        private void UpdateGachaButtonGroup(GameObject groupGO, int price, bool isSingle)
        {
            if (isSingle && currentGachaMaster.stepable)
            {
                groupGO.SetActive(false);
                return;
            }

            groupGO.SetActive(true);

            GameObject priceBlockGO = groupGO.FindDeep("PriceGroup");
            GameObject moneyGO = priceBlockGO.FindDeep("Money");
            GameObject powerGO = priceBlockGO.FindDeep("Power");
            GameObject soulGO = priceBlockGO.FindDeep("Soul");

            switch (currentGachaMaster.currency_kind)
            {
                case 1:
                    moneyGO.SetActive(true);
                    powerGO.SetActive(false);
                    soulGO.SetActive(false);
                    break;
                case 2:
                    moneyGO.SetActive(false);
                    powerGO.SetActive(true);
                    soulGO.SetActive(false);
                    break;
                case 3:
                    moneyGO.SetActive(false);
                    powerGO.SetActive(false);
                    soulGO.SetActive(true);
                    break;
                default:
                    moneyGO.SetActive(false);
                    powerGO.SetActive(true);
                    soulGO.SetActive(false);
                    break;
            }

            GachaVO vo = null;
            App.core.playerVO.gachas.TryGetValue(_selectedGachaCode, out vo);

            priceBlockGO.FindDeep("Price", false).GetComponent<Text>().text = price.ToString();

            // A gacha without free draws shows only the price. When free draws remain, counting a
            // missing record as zero used, the free face and the remaining count appear; for
            // example, free_count 3 with 1 used shows 2. When none remain, the price shows and the
            // info panel stays on. UpdateFreeInfo runs right after and can override this from the
            // countdown.
            if (isSingle)
            {
                GameObject freeInfoGO = groupGO.FindDeep("FreeInfo");
                GameObject freeGroupGO = groupGO.FindDeep("FreeGroup");
                if (!currentGachaMaster.isFree)
                {
                    freeInfoGO.SetActive(false);
                    UpdateSingleButtonPrice(false);
                }
                else
                {
                    if (vo == null || vo.free_count < currentGachaMaster.free_count)
                    {
                        freeInfoGO.SetActive(true);
                        UpdateSingleButtonPrice(true);
                        int free = (vo != null) ? vo.free_count : 0;
                        freeGroupGO.FindDeep("Count", false).GetComponent<Text>().text = "残り" + (currentGachaMaster.free_count - free) + "回";
                    }
                    else
                    {
                        freeInfoGO.SetActive(true);
                        UpdateSingleButtonPrice(false);
                    }
                }
                UpdateFreeInfo();
            }
            else
            {
                GameObject barrier = groupGO.FindDeep("Ballon");
                GameObject stepNum = groupGO.FindDeep("StepIcons");

                // The balloon carries the master's description and is hidden when there is none.
                if (string.IsNullOrEmpty(currentGachaMaster.description))
                {
                    barrier.SetActive(false);
                }
                else
                {
                    barrier.SetActive(true);
                    barrier.FindDeep("Text").GetComponent<Text>().text = currentGachaMaster.description;
                }

                // Step icons appear only when stopper_step_count is above 1. Stepable gachas show
                // the player's step_count, or 1 without a record. Gachas with a repeat limit show
                // the player's stopper step until stopper_repeat_count reaches the master's limit,
                // and then the icon and balloon are both hidden.
                if(currentGachaMaster.stopper_step_count > 1)
                {
                    if(currentGachaMaster.stepable)
                    {
                        stepNum.SetActive(true);
                        stepNum.FindDeep("Text").GetComponent<Text>().text = (vo != null) ? vo.step_count.ToString() : "1";
                    }
                    else if(currentGachaMaster.stopper_repeat_count != 0)
                    {
                        if(vo == null)
                        {
                            stepNum.SetActive(true);
                            stepNum.FindDeep("Text").GetComponent<Text>().text = "1";
                        }
                        else if(vo.stopper_repeat_count >= currentGachaMaster.stopper_repeat_count)
                        {
                            stepNum.SetActive(false);
                            barrier.SetActive(false);
                        }
                        else
                        {
                            stepNum.SetActive(true);
                            stepNum.FindDeep("Text").GetComponent<Text>().text = (vo != null) ? vo.stopper_step_count.ToString() : "1";
                        }
                    }
                    else
                    {
                        stepNum.SetActive(false);
                    }
                }
                else
                {
                    stepNum.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Resets the FreeInfo panel to full opacity, then updates both list badges. After that,
        /// and only while FreeInfo is active, it recomputes the single button face and the
        /// countdown text for the selected gacha.
        /// </summary>
        private void UpdateFreeInfo()
        {
            GameObject freeInfoGO = _singleGachaGroupGO.FindDeep("FreeInfo");
            freeInfoGO.GetComponent<CanvasGroup>().alpha = 1f;

            // A badge shows when the player has no record for that gacha, or has free draws left
            // and the cooldown has reached zero; it hides once every free draw is used.
            if (_moneyBadge != null)
            {
                GachaVO vo;
                App.core.playerVO.gachas.TryGetValue(KIND_MON, out vo);
                if(vo == null)
                {
                    _moneyBadge.SetActive(true);
                }
                else if(vo.free_count < App.core.gachaMasterDic[KIND_MON].free_count)
                {
                    TimeSpan time = (vo != null) ? vo.remainingTime : TimeSpan.Zero;
                    _moneyBadge.SetActive((time.TotalSeconds <= 0));
                }
                else
                {
                    _moneyBadge.SetActive(false);
                }
            }

            if (_okimonoBadge != null)
            {
                GachaVO vo;
                App.core.playerVO.gachas.TryGetValue(KIND_OKIMONO, out vo);
                _okimonoBadge.SetActive(false);
                if (vo == null)
                {
                    _okimonoBadge.SetActive(true);
                }
                else if (vo.free_count < App.core.gachaMasterDic[KIND_OKIMONO].free_count)
                {
                    TimeSpan time = (vo != null) ? vo.remainingTime : TimeSpan.Zero;
                    _okimonoBadge.SetActive((time.TotalSeconds <= 0));
                }
                else
                {
                    _okimonoBadge.SetActive(false);
                }
            }

            if (!freeInfoGO.activeSelf)
            {
                return;
            }

            // Start from the paid face; it switches to free below only when a draw is available
            // right now.
            UpdateSingleButtonPrice(false);
            GachaVO vo1 = null;
            App.core.playerVO.gachas.TryGetValue(_selectedGachaCode, out vo1);
            if(vo1 != null && vo1.free_count >= currentGachaMaster.free_count)
            {
                //無料回数終了
                freeInfoGO.FindDeep("Text", false).GetComponent<Text>().text = "本日の無料召喚は";
                freeInfoGO.FindDeep("Time", false).GetComponent<Text>().text = "終了しました";
            }
            else
            {
                // Without a record the remaining time is zero, so the draw counts as available.
                // Fading FreeInfo to alpha 0 instead of deactivating it keeps activeSelf true, so
                // the next frame repeats this check instead of returning early.
                TimeSpan time = (vo1 != null) ? vo1.remainingTime : TimeSpan.Zero;

                //無料
                if (time.TotalSeconds <= 0)
                {
                    UpdateSingleButtonPrice(true);
                    freeInfoGO.GetComponent<CanvasGroup>().alpha = 0f;
                }

                freeInfoGO.FindDeep("Text", false).GetComponent<Text>().text = "無料召喚まで";
                // Only the minutes and seconds parts are printed: 4 minutes 5 seconds shows as
                // 4:05, and so does 1 hour 4 minutes 5 seconds, because hours are not included.
                freeInfoGO.FindDeep("Time", false).GetComponent<Text>().text = "あと" + string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);
            }
        }

        /// <summary>
        /// The paid face is forced for gachas without free draws whatever the argument says;
        /// FreeGroup and PriceGroup are always set to opposite states.
        /// </summary>
        private void UpdateSingleButtonPrice(bool isFree)
        {
            if (!currentGachaMaster.isFree)
            {
                isFree = false;
            }

            _singleGachaGroupGO.FindDeep("FreeGroup").SetActive(isFree);
            _singleGachaGroupGO.FindDeep("PriceGroup").SetActive(!isFree);
        }

        public void OnClickView()
        {
            _recommendedViewTime = CHANGE_VIEW_TIME; // Update内で次のViewへ移行する
        }

        /// <summary>
        /// Loads the step masters for the selected gacha, then opens the catalog with the player's
        /// step, or 1 without a record. The hakurai flag is false only for KIND_OKIMONO, and the
        /// selection is read when the callback runs, not at click time.
        /// </summary>
        public void OnClickGachaCatalogButton()
        {
            App.proxy.gachaProxy.LoadGachaStepMasters(_selectedGachaCode, dic =>
            {
                GachaVO vo = null;
                App.core.playerVO.gachas.TryGetValue(_selectedGachaCode, out vo);
                var step = (vo != null) ? vo.step_count : 1;
                var hakurai = !(_selectedGachaCode == KIND_OKIMONO);
                var gachaCatalogWindow = Instantiate(_gachaCatalogWindowPrefab).GetComponent<GachaCatalogWindow>();
                gachaCatalogWindow.Initialize(dic, step, hakurai);
                WindowManager.OpenWithModal(gachaCatalogWindow);
            });
        }

        /// <summary>
        /// Opens details for the item on display: kind 120 passes the cached shikihime, job and
        /// abilities, and kind 1 passes the item master. Other kinds, including key-ring tickets,
        /// open nothing, and a recommended item must already have been shown.
        /// </summary>
        public void OnClickDetailButton()
        {
            switch (_currentItemMasterVO.kind)
            {
                case 120:
                    ShikihimeDetailWindow window1 = Instantiate(_shikihimeDetailWindowPrefab).GetComponent<ShikihimeDetailWindow>();
                    window1.Initialize(_currentShikihimeMasterVO, _currentJobMasterVO, _currentActiveAbilityMasterVOs);
                    WindowManager.OpenWithModal(window1);
                    break;
                case 1:
                    KeyRingInfoWindow window2 = Instantiate(_keyRingInfoWindowPrefab).GetComponent<KeyRingInfoWindow>();
                    window2.Initialize(_currentItemMasterVO);
                    WindowManager.OpenWithModal(window2);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Info is redrawn before the buttons; moving the list frame is left to the list item's
        /// click handler.
        /// </summary>
        public void OnClickGachaListItem(int code, string name)
        {
            _selectedGachaCode = code;
            UpdateInfo();
            UpdateGachaButtonGroups();
        }

        /// <summary>
        /// Proceeds when a free draw is available now or the player can pay price in the gacha's
        /// currency; otherwise a shortage message opens. Once confirmed, the server draw runs, the
        /// BGM fades out and the movie plays. When the movie ends, the list, info and buttons are
        /// rebuilt so free counts, steps and closed gachas reflect the new state, and the BGM fades
        /// back in.
        /// </summary>
        public void OnClickSingleGachaButton()
        {
            if (IsFreeGachaSingle() || IsMoneyEnough(currentGachaMaster.currency_kind, currentGachaMaster.price))
            {
                YesNoWindow window = YesNoWindow.Build("確認", currentGachaMaster.name + "を行います。\nよろしいですか？", () =>
                {
                    App.proxy.gachaProxy.Gacha(_selectedGachaCode, vo =>
                    {
                        SoundManager.Instance.bgmPlayer.FadeOut(bgmName, 1f);

                        GachaMovie gachaMovie = Instantiate(_gachaMoviePrefab).GetComponent<GachaMovie>();
                        gachaMovie.Initialize(vo, () =>
                        {
                            InitializeList();
                            UpdateInfo();
                            UpdateGachaButtonGroups();

                            SoundManager.Instance.bgmPlayer.FadeIn(bgmName, 0.5f);
                        });

                        MovieManager.PlayGachaMovie(gachaMovie);
                    });
                }
                , null);
                WindowManager.OpenWithModal(window);
            }
            else
            {
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", Message(currentGachaMaster.currency_kind)));
            }
        }

        public void OnClickChainGachaButton()
        {
            // A ten-shot has no free path and is checked against ten_shot_price; during the
            // tutorial the confirmation window is skipped.
            if (IsMoneyEnough(currentGachaMaster.currency_kind, currentGachaMaster.ten_shot_price))
            {
                if (_isTutorial)
                {
                    ChainGacha();
                }
                else
                {
                    YesNoWindow window = YesNoWindow.Build("確認", currentGachaMaster.name + "を10回行います。\nよろしいですか？", () =>
                    {
                        ChainGacha();
                    });
                    WindowManager.OpenWithModal(window);
                }
            }
            else
            {
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", Message(currentGachaMaster.currency_kind)));
            }
        }

        /// <summary>
        /// Same flow as the single draw but through GachaTenShot; _isTutorial is cleared after the
        /// movie has been started, so later ten-shots ask for confirmation.
        /// </summary>
        private void ChainGacha()
        {
            App.proxy.gachaProxy.GachaTenShot(_selectedGachaCode, vo =>
            {
                SoundManager.Instance.bgmPlayer.FadeOut(bgmName, 1f);

                GachaMovie gachaMovie = Instantiate(_gachaMoviePrefab).GetComponent<GachaMovie>();
                gachaMovie.Initialize(vo, () =>
                {
                    InitializeList();
                    UpdateInfo();
                    UpdateGachaButtonGroups();

                    SoundManager.Instance.bgmPlayer.FadeIn(bgmName, 0.5f);
                });

                MovieManager.PlayGachaMovie(gachaMovie);

                _isTutorial = false;
            });
        }

        public void OnClickBanner()
        {
            // A gacha without information_path ignores banner clicks; otherwise the path is
            // appended to the configured site host by plain concatenation.
            if (string.IsNullOrEmpty(currentGachaMaster.information_path))
            {
                return;
            }

            string url = ServerConfig.Instance.siteHost + currentGachaMaster.information_path;
            App.webView.Show(url, "お知らせ");
        }

        /// <summary>
        /// True when the gacha offers free draws and either the player has no record, or has used
        /// fewer than free_count and the cooldown has reached zero. For example, free_count 1, 0
        /// used and 30s remaining gives false until the timer ends.
        /// </summary>
        private bool IsFreeGachaSingle()
        {
            if (!currentGachaMaster.isFree)
            {
                return false;
            }

            GachaVO vo = null;
            App.core.playerVO.gachas.TryGetValue(_selectedGachaCode, out vo);

            if(vo == null)
            {
                return true;
            }

            return vo.free_count < currentGachaMaster.free_count && vo.remainingTime.TotalSeconds <= 0;
        }

        /// <summary>
        /// Compares price with the balance for the currency: kind 1 uses money, kind 2 uses point,
        /// and kind 3 uses the count of the first held item whose master kind is 13, or false if
        /// there is none. Any other kind returns false, so such gachas can proceed only through a
        /// free single draw.
        /// </summary>
        private bool IsMoneyEnough(int kind, int price)
        {
            switch (kind)
            {
                case 1:
                    return App.core.playerVO.money >= price;
                case 2:
                    return App.core.playerVO.point >= price;
                case 3:
                    ItemVO vo = App.core.items.FirstOrDefault(a => a.master.kind == 13);
                    return vo != null ? vo.num >= price : false;
            }

            return false;
        }

        /// <summary>
        /// The shortage text is chosen from currentGachaMaster.currency_kind, with the same cases
        /// as IsMoneyEnough and a generic text for any other kind.
        /// </summary>
        private string Message(int kind)
        {
            switch (currentGachaMaster.currency_kind)
            {
                case 1:
                    return "文が不足しています。";
                case 2:
                    return "神霊石が不足しています。";
                case 3:
                    return "絆魂が不足しています。";
            }

            return "不足しています。";
        }

        /// <summary>
        /// Destroys every list entry and clears the frame reference, so InitializeList can rebuild
        /// and fall back cleanly.
        /// </summary>
        private void ClearList()
        {
            foreach (Transform child in _gachaListContent.transform)
            {
                Destroy(child.gameObject);
            }

            _currentListItemGO = null;
        }

        /// <summary>
        /// Empties both unit views; called before a new figure is placed, for non-shikihime items
        /// and for the pickup layout.
        /// </summary>
        private void ClearView()
        {
            foreach(Transform child in _unitViewGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _unitShadowViewGO.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Disposes each tracked handle, skipping nulls, then empties the list so no handle is
        /// disposed a second time.
        /// </summary>
        private void DisposeLoadSubscriptions()
        {
            foreach (var d in _loadSubscriptions)
            {
                if (d != null) d.Dispose();
            }
            _loadSubscriptions.Clear();
        }

        /// <summary>
        /// 襲撃メニューを表示する
        /// </summary>
        public void OnClickRaidButton()
        {
            // The raid menu is opened through the MainOverlayController on SceneLoader's overlay
            // object, on its TODAY_BOSS_LIST view.
            var controller = SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>();
            controller.OpenRaidMenuScreen(Scene.RaidMenuScreen.Menu.TODAY_BOSS_LIST);
        }
    }
}
