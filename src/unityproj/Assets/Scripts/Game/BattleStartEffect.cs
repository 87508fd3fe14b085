/*
 * Plays the battle-start animation. Four images pop in one after another, hold, then grow and fade
 * away, while a particle object plays behind them. PlayEffect starts the coroutine that sequences
 * this and binds the images' alpha to a reactive value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Jalriren.Battle.UI
{
    public class BattleStartEffect : MonoBehaviour
    {
        [SerializeField] PunipuniMove _move1;
        [SerializeField] PunipuniMove _move2;
        [SerializeField] PunipuniMove _move3;
        [SerializeField] PunipuniMove _move4;

        [SerializeField] GameObject _particlePrefab;

        ReactiveProperty<float> _alpha = new ReactiveProperty<float>(1);

        public void PlayEffect()
        {
            StartCoroutine(PlayEffectEnumerator());

            // ReactiveProperty pushes its current value when subscribed, so the four images are
            // set to opaque white at once.
            _alpha
                .Subscribe(a =>
                {
                    _move1.GetComponent<Image>().color = new Color(1, 1, 1, a);
                    _move2.GetComponent<Image>().color = new Color(1, 1, 1, a);
                    _move3.GetComponent<Image>().color = new Color(1, 1, 1, a);
                    _move4.GetComponent<Image>().color = new Color(1, 1, 1, a);
                });
        }

        IEnumerator PlayEffectEnumerator()
        {
            // The particle is parented to this object at its centre and is destroyed only when the
            // exit flow completes.
            var particle = Instantiate(_particlePrefab).transform as RectTransform;
            particle.SetParent(transform, false);
            particle.anchoredPosition = Vector2.zero;

            {
                // One wait object is reused, so the pops start at 0, 0.1, 0.2 and 0.3s.
                var wait = new WaitForSeconds(.1f);

                _move1.Play(.5f);
                yield return wait;
                _move2.Play(.5f);
                yield return wait;
                _move3.Play(.5f);
                yield return wait;
            }

            _move4.Play(.5f);

            yield return new WaitForSeconds(1f);

            // Each exit tween lasts 0.5s and starts 0.1s after the previous one, so the flow ends
            // 0.8s in; only then are the flow and the particle destroyed.
            var flow = new GoTweenFlow();
            flow.insert(0, FadeAndScaleTween(_move1.transform));
            flow.insert(.1f, FadeAndScaleTween(_move2.transform));
            flow.insert(.2f, FadeAndScaleTween(_move3.transform));
            flow.insert(.3f, FadeAndScaleTween(_move4.transform));
            flow.setOnCompleteHandler(t =>
            {
                t.destroy();
                Destroy(particle.gameObject);
            });
            flow.play();
        }

        GoTweenFlow FadeAndScaleTween(Transform tra)
        {
            var ret = new GoTweenFlow();
            ret.insert(0, tra.scaleTo(.5f, 2f, GoEaseType.CircOut, false));
            ret.insert(0, tra.GetComponent<Image>().colorTo(.5f, new Color(1, 1, 1, 0)));
            return ret;
        }
    }
}
