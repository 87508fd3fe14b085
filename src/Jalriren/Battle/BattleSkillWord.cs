/*
 * Pops up a battle text label that shakes and fades out, with an optional background chosen by
 * ability kind. ShowAndFadeOut cancels any running tween flow and resets the text and background.
 * It then starts a shake plus fade that deactivates the GameObject at the end. When a monitored
 * object is given, it skips the tween instead and leaves the label up until Update sees that
 * object destroyed. Tween configurations are built on first use and reused by every later call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.Battle {
	public class BattleSkillWord : MonoBehaviour
	{
        /// <summary>
        /// When assigned, this plain background is used in place of the ability-kind backgrounds;
        /// those are used only when it is null.
        /// </summary>
        public Image background;
        public GameObject _attackGO;
        public GameObject _buffGO;
        public GameObject _debuffGO;
        public GameObject _healGO;
        public GameObject _enemyGO;

        public Text text;
        
        public const int DISP_MODE_NORMAL = 1;
        public const int DISP_MODE_PREPARE_AFTER = 2;
        public const int DISP_MODE_PREPARE = 3;

        private GoTweenConfig _alphaConfig;
        GoTweenConfig alphaConfig
        {
            get
            {
                if (_alphaConfig == null)
                {
                    _alphaConfig = new GoTweenConfig();
                    _alphaConfig.setEaseType(GoEaseType.ExpoIn);
                    // Fades the color to clear; the ExpoIn ease keeps the label mostly visible
                    // until near the end of the 1.5 seconds.
                    _alphaConfig.colorProp("color", Color.clear, false);
                    // The text and background tweens share this config, so each one deactivates
                    // the GameObject when it completes.
                    _alphaConfig.onComplete((tween) =>
                        {
                            gameObject.SetActive(false);
                        });
                }
                return _alphaConfig;
            }
        }
        
        private GoTweenConfig _anhoredPosConfig;
        GoTweenConfig anhoredPosConfig
        {
            get
            {
                if (_anhoredPosConfig == null)
                {
                    _anhoredPosConfig = new GoTweenConfig();
                    // Shake amplitude of 0.2 on x and y for the default case; passing useUICanvas
                    // selects the variant below with 40 instead.
                    _anhoredPosConfig.shake(new Vector3(0.2f, 0.2f, 0), GoShakeType.Position, 1, true);
                }
                return _anhoredPosConfig;
            }
        }

        private GoTweenConfig _uiCanvasAnhoredPosConfig;
        GoTweenConfig uiCanvasAnhoredPosConfig
        {
            get
            {
                if (_uiCanvasAnhoredPosConfig == null)
                {
                    _uiCanvasAnhoredPosConfig = new GoTweenConfig();
                    _uiCanvasAnhoredPosConfig.shake(new Vector3(40f, 40f, 0), GoShakeType.Position, 1, true);
                }
                return _uiCanvasAnhoredPosConfig;
            }
        }
        
        GoTweenFlow _currentTween;

		void Update()
		{
		    // The null comparison also catches a destroyed Unity object, so the label hides once
		    // the monitored object is gone.
		    if (_ismonitored && _monitoredGO == null)
            {
                gameObject.SetActive(false);
                _ismonitored = false;
            }
        }
      
        private bool _ismonitored;
        private GameObject _monitoredGO;
     
		public void ShowAndFadeOut( string a_text,  int a_ability_kind = 0, GameObject a_monitored = null, bool useUICanvas = false )
		{
            // Destroying the old flow first stops an earlier fade from deactivating the label
            // partway through the new display.
            if (_currentTween != null)
            {
                _currentTween.destroy();
                _currentTween = null;
            }
            _currentTween = new GoTweenFlow();

            gameObject.SetActive(true);
            text.text = a_text;
            // Resets the color, because a previous fade leaves the text clear.
            text.color = Color.black;

            if (background != null)
            {
                // Uses Unity's implicit bool conversion, which is true for an assigned object that
                // has not been destroyed.
                if (a_monitored)
                {
                    background.gameObject.SetActive(true);
                    _enemyGO.SetActive(false);
                    background.color = Color.white;
                }
                else
                {
                    background.gameObject.SetActive(false);
                    _enemyGO.SetActive(true);
                    // Restarts the enemy animation from its start on each display.
                    _enemyGO.GetComponentInChildren<Animator>().SetTime(0);
                }
            }
            else if (a_ability_kind != 0)
            {
                // Hides all four category backgrounds so only the one for this ability kind shows.
                // With ability kind 0 and no plain background, the backgrounds are left as they
                // were.
                ClearAllBg();
                GameObject _bgGO = GetAnimeBg(a_ability_kind);
                _bgGO.GetComponentInChildren<Animator>().SetTime(0);
                _bgGO.SetActive(true);
            }

            _ismonitored = a_monitored != null;
            _monitoredGO = a_monitored;

            if (!_ismonitored)
            {
                if (useUICanvas)
                {
                    _currentTween.insert(0f, Go.to(text.transform.parent as RectTransform, 0.2f, uiCanvasAnhoredPosConfig));
                }
                else
                {
                    _currentTween.insert(0f, Go.to(text.transform.parent as RectTransform, 0.2f, anhoredPosConfig));
                }
                _currentTween.insert(0f, Go.to(text, 1.5f, alphaConfig));
                if (background != null)
                {
                    _currentTween.insert(0f, Go.to(background, 1.5f, alphaConfig));
                }
                // Clears the field when the flow finishes, so the next call finds nothing to
                // cancel.
                _currentTween.setOnCompleteHandler((t) =>
                {
                    _currentTween.destroy();
                    _currentTween = null;
                });
                _currentTween.play();
            }
        }

        GameObject GetAnimeBg(int a_ability_kind)
        {
            // Lists are checked in the order attack, debuff, heal, so a kind present in several
            // lists takes the first one. A kind found in none of them falls back to the buff
            // background.
            if(Array.IndexOf(ActiveAbilityDef.ATTACK_ABILITY_KIND_LIST, a_ability_kind) != -1)
            {
                return _attackGO;
            }
            else if( Array.IndexOf( ActiveAbilityDef.DEBUFF_ABILITY_KIND_LIST, a_ability_kind) != -1)
            {
                return _debuffGO;
            }
            else if (Array.IndexOf(ActiveAbilityDef.HEAL_ABILITY_KIND_LIST, a_ability_kind) != -1)
            {
                return _healGO;
            }
            return _buffGO;
        }

        void ClearAllBg()
        {
            _attackGO.SetActive(false);
            _debuffGO.SetActive(false);
            _healGO.SetActive(false);
            _buffGO.SetActive(false);
        }
	}
}
