/*
 * Animates the rarity stars: each of the first rarity stars slides its gauge mask away in turn,
 * then all of them light up together, the backing is tweened to scale one and onClose runs.
 * Initialize finds each star's LightFrame and gauge/Mask children, hides the frames, and starts
 * one SetChargeStar coroutine per star with staggered delays; only the last star's coroutine does
 * the lighting and the callback. FadeOut lowers the CanvasGroup alpha to zero and is started by
 * the caller.
 */
using System;
using System.Collections;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu
{
    public class StarModule : MonoBehaviour
    {
        //--------------------------------------
        //
        // インスペクタからの入力
        //
        //--------------------------------------
        [SerializeField] GameObject[] _stars = new GameObject[MAX_STAR_NUM];
        [SerializeField] GameObject _starsBG;
        [SerializeField]
        SEContainer _evolveSE2;


        //--------------------------------------
        //
        // フィールド
        //
        //--------------------------------------
        private int _rarity;

        GameObject[] _starLightFrame = new GameObject[MAX_STAR_NUM];
        GameObject[] _starMask = new GameObject[MAX_STAR_NUM];

        private const int MAX_STAR_NUM = 5;

        const float STAR_CHARGE_TIME = 1f;
        const float NEXT_STAR_TIME = 0.2f;

        const float MOVE_BG_TIME = 0.5f;

        Action _onClose;
        //--------------------------------------
        //
        // メソッド
        //
        //--------------------------------------

        public void Initialize(int rarity, Action onClose)
        {
            _rarity = rarity;
            _onClose = onClose;

            for (int i = 0; i < MAX_STAR_NUM; i++)
            {
                // _starLightFrame_i
                _starLightFrame[i] = _stars[i].transform.FindChild("LightFrame").gameObject;
                // デフォルトは非アクティブ
                _starLightFrame[i].SetActive(false);

                // _starMask_i
                _starMask[i] = _stars[i].transform.Find("gauge").FindChild("Mask").gameObject;
            }

            //星をこのレアリティ分動かす
            for (int i = 0; i < _rarity; i++)
            {
                // The delays are 0.5 s plus 0.2 s per index, so with rarity 3 the stars start at
                // 0.5, 0.7 and 0.9 s.
                StartCoroutine(SetChargeStar(i, STAR_CHARGE_TIME, NEXT_STAR_TIME * i + MOVE_BG_TIME));
            }
        }

        public IEnumerator FadeOut(float time)
        {
            yield return new WaitWhile(() =>
            {
                // Alpha falls by 1/time each second, so from 1 it reaches 0 in about time seconds,
                // and sooner from a lower start.
                gameObject.GetComponent<CanvasGroup>().alpha -= Time.deltaTime / time;
                return gameObject.GetComponent<CanvasGroup>().alpha > 0;
            });

        }


        //明転したい変数を中に入れて呼び出して下さい
        private IEnumerator SetChargeStar(int key, float duration, float waitTime)
        {
            // Each coroutine stops sound effects as soon as it starts, before its wait, so any
            // sound playing when Initialize runs is cut.
            SoundManager.Instance.StopSE();
            yield return new WaitForSeconds(waitTime);
            _evolveSE2.PlaySE();


            Vector3 moveVec = new Vector3(600, 200, 0);
            Vector2 movePos = _starMask[key].transform.localPosition + moveVec;
            // Moves the mask by (600, 200) from its current local position over duration.
            _starMask[key].transform.localPositionTo(duration, movePos);

            //	一番後ろの星が動き終わったら星が光る
            if (key == _rarity - 1)
            {
                //  星の明転を行う
                yield return new WaitForSeconds(duration);
                for (int i = 0; i < _rarity; i++)
                {
                    _starLightFrame[i].SetActive(true);
                    // Each frame grows from zero scale to its current scale over half the
                    // duration.
                    _starLightFrame[i].transform.scaleFrom(duration / 2f, new Vector2(0, 0));
                }
                yield return new WaitForSeconds(duration);

                // 星の端の白に縮めていく。
                _starsBG.transform.scaleTo(0.5f, Vector3.one, GoEaseType.Linear);
                _onClose();
            }
        }
    }
}
