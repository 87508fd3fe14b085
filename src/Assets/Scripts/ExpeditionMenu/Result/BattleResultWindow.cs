/*
 * Shows the screen after a won battle. Initialize stores the result and party data and keeps only
 * party units still found in App.core.unitVOs. It hands those units to the reward display, sets up
 * the retry button and defers StartAnimation until the window has opened. The animation plays a
 * sound, spawns particles, staggers three bounce motions and then starts the reward animation.
 * When the reward item animation finishes, OnCompleteItemPopTweenFlow reveals the buttons, which
 * lead back to the map, into a retry, or to the report window.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.ExpeditionMenu.Result
{
    public class BattleResultWindow : WindowBase
    {
        [SerializeField]
        Text _gainMoneyText;
        [SerializeField]
        Text _areaText;
        [SerializeField]
        Text _timerText;
		[SerializeField]
		GameObject _buttonGroupGO;
        [SerializeField]
        GameObject _nextButtonGO;
        [SerializeField]
        Button _againButton;
        [SerializeField]
        BattleReportWindow _battleReportWindow;
        [SerializeField]
        GameObject _victoryParticlePrefab1;
        [SerializeField]
        GameObject _victoryParticlePrefab2;
        [SerializeField]
        RewardResult _rewardResult;
        [SerializeField]
        Transform _winParticleParent;
        [SerializeField]
        PunipuniMove _winMove1;
        [SerializeField]
        PunipuniMove _winMove2;
        [SerializeField]
        PunipuniMove _winMove3;
        [SerializeField]
        SEContainer _battleFinishSE;

        /// <summary>
        /// Second victory particle instance, kept so SetWinParticleActive can hide it while the
        /// report is shown; it stays null until CreateWinParticle runs.
        /// </summary>
        RectTransform _winParticle2;
        BattleResultVO _battleResultVO;
        List<BattlePartyVO> _partyVOs;
        System.Action _returnMapCallBack;
        bool _isRaid;
        /// <summary>
        /// Set by the first OnClickReportButton so the report window is initialized only once.
        /// </summary>
        bool _evenOpenReport;


        /// <summary>
        /// Initialize has to run before the window opens, because it is what sets onAfterOpen;
        /// isInstance hides the retry button whatever the raid flag is.
        /// </summary>
        public void Initialize(BattleResultVO battleResultVO, List<BattlePartyVO> partyVOs, string stageName, bool isRaid, System.Action returnMapCallBack, bool isInstance = false)
        {
            _battleResultVO = battleResultVO;
            _partyVOs = partyVOs;
            _returnMapCallBack = returnMapCallBack;
			// Both button groups stay hidden until the reward display calls
			// OnCompleteItemPopTweenFlow at the end of its item animation.
			_buttonGroupGO.SetActive(false);
            _nextButtonGO.SetActive(false);

            if (isInstance)
            {
                _againButton.gameObject.SetActive(false);
            }

			// 今回UNITに原画出現
			var unitVOs = new List<UnitVO>();
			partyVOs.ForEach(partyVO => {
				partyVO.unitVOs.ForEach(vo => {
					// 存在しなくなったユニットは除外
					// （キャラ管理においてマージされたときに起きる）
					if(App.core.unitVOs.Exists(a => a.id == vo.id))
					{
						unitVOs.Add(vo);
					}
				});
			});

			// OnCompleteItemPopTweenFlow is passed as the completion callback, which links the
			// reward animation to revealing the buttons.
			_rewardResult.Initialize(battleResultVO, null, unitVOs, OnCompleteItemPopTweenFlow, isInstance);

			// 討伐戦でなければ
			if (!isRaid)
            {
                var areaVO = battleResultVO.areaVO;
                var regionMasterVO = App.core.regionMasterDic[areaVO.master.region_code];
                // When isInstance is also true, the button is already hidden, so this only changes
                // a control the player cannot see.
                _againButton.interactable = AbleToAgainButton(regionMasterVO);
            }
            else
            {
                // Raids never offer a retry.
                _againButton.gameObject.SetActive(false);
            }

            _isRaid = isRaid;
            _areaText.text = stageName;

			// Deferred through the window's after-open hook, so the victory sequence starts only
			// once the window is shown.
			onAfterOpen = () => {
				StartCoroutine(StartAnimation());
			};

            //この時間SEC
			_timerText.text = Utils.ConvertSecToTimeString(battleResultVO.total_time / 1000).ToString();
        }

        /// <summary>
        /// Timeline: sound and particles at 0 s, the moves at 0.25 s, 0.35 s and 0.45 s, and the
        /// reward animation at 0.55 s.
        /// </summary>
        private IEnumerator StartAnimation()
        {
            //勝利パーティクル
            CreateWinParticle();

            //WIN文言
            yield return new WaitForSeconds(0.25f);
            _winMove1.Play();

            yield return new WaitForSeconds(0.10f);
            _winMove2.Play();

            yield return new WaitForSeconds(0.10f);
            _winMove3.Play();

            yield return new WaitForSeconds(0.10f);
            StartCoroutine(_rewardResult.StartAnimation());
        }

        private void CreateWinParticle()
        {
            _battleFinishSE.PlaySE();

			// Both particles use the same anchored offset (-200, 240) under _winParticleParent;
			// only the second is kept, so SetWinParticleActive never hides the first.
			var winParticle1 = Instantiate(_victoryParticlePrefab1).transform as RectTransform;
            winParticle1.SetParent(_winParticleParent, false);
            winParticle1.anchoredPosition = new Vector2(-200, 240);

            _winParticle2 = Instantiate(_victoryParticlePrefab2).transform as RectTransform;
            _winParticle2.SetParent(_winParticleParent, false);
            _winParticle2.anchoredPosition = new Vector2(-200, 240);
        }

		private void OnCompleteItemPopTweenFlow()
		{
			_buttonGroupGO.SetActive(true);
            _nextButtonGO.SetActive(true);
		}


        /// <summary>
        /// Retry is allowed only for a player who is not new and whose ap is at least the area's
        /// required_ap. If a charRegion record exists for this region, its enterable_count must
        /// also be above 0. For example, ap 10 against required_ap 12 gives false; a region with no
        /// record skips the entry-count check.
        /// </summary>
        private bool AbleToAgainButton(RegionMasterVO regionMasterVO)
        {
            var noTutorial = !PlayerCreateSceneController.IsNewPlayer;
            var hasAP = App.core.playerVO.ap >= _battleResultVO.areaVO.master.required_ap;
            var charRegionVO = App.core.playerVO.charRegions.FirstOrDefault(vo => vo.region_code == regionMasterVO.code);
            if (charRegionVO != null)
            {
                return (charRegionVO.enterable_count > 0) && hasAP ? noTutorial : false;
            }
            else
            {
                return hasAP ? noTutorial : false;
            }
        }

        /// <summary>
        /// With no callback this does nothing. Otherwise the unit-detail reload starts with an
        /// empty callback and the map callback runs at once, without waiting for the reload.
        /// </summary>
        public void OnClickNextButton()
        {
            if (_returnMapCallBack != null)
            {
                App.proxy.unitProxy.LoadSelfUnitsDetail(() => { }, true);
                _returnMapCallBack();
            }
        }

        /// <summary>
        /// The area code and party indexes are captured first; the scene change happens only in the
        /// reload's completion callback, routed through DummySceneController.
        /// </summary>
        public void OnClickRetryButton()
        {
            var areaCode = _battleResultVO.areaVO.area_code;
            var partyIndexes = App.core.selectedPartyVOs.Select(a => a.index).ToArray();
            App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
            {
                DummySceneController.Load(
                    () => SoloBattleScene.Load(areaCode, partyIndexes)
                    );
            }, true);
        }


        /// <summary>
        /// Only the first open hands over the callback that shows the victory visuals again; later
        /// opens reuse the report window set up that first time.
        /// </summary>
        public void OnClickReportButton()
        {
			// 初回だけリザルト開けてから、リザルト用の親パーティクルを切る
			if (!_evenOpenReport)
			{
	            _battleReportWindow.Initialize(_partyVOs, _battleResultVO.achievementVO, _isRaid, () =>
	            {
	                SetWinParticleActive(true);
	            });
			}

            SetWinParticleActive(false);
			_battleReportWindow.gameObject.SetActive(true);
			_battleReportWindow.AnimationOpen(0.15f);

			_evenOpenReport = true;
        }

		/// <summary>
		/// Requires CreateWinParticle to have run, since _winParticle2 is only assigned there.
		/// </summary>
		private void SetWinParticleActive(bool active)
		{
			_winParticle2.gameObject.SetActive(active);
            _winMove1.gameObject.SetActive(active);
            _winMove2.gameObject.SetActive(active);
            _winMove3.gameObject.SetActive(active);
		}


        /// <summary>
        /// Resets the reward display before base cleanup, then destroys the whole window object.
        /// </summary>
        protected override void Dispose()
        {
            _rewardResult.Reset();

            base.Dispose();
            Destroy(gameObject);
        }
    }
}
