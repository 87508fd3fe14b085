/*
 * Counts a battle time limit down on screen. Awake binds the seconds value to the text, StartTimer
 * sets the value, and Update subtracts frame time while playing.
 */
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Jalriren.Battle.UI {
    public class BattleTimer : MonoBehaviour {
        ReactiveProperty<float> _sec = new ReactiveProperty<float>(0);

        [SerializeField] Text _timerText;

        bool _isPlaying = false;

        void Awake() {
            _sec
                .Select(a => Utils.ConvertSecToTimeString(a, false, true))
                .SubscribeToText(_timerText);
        }

        public void StartTimer(int limit_mili_sec) {
            // Converts milliseconds to seconds and adds one, e.g. 30000 becomes 31s.
            _sec.Value = limit_mili_sec * .001f + 1;
            _isPlaying = true;
        }

        public void Play() {
            _isPlaying = true;
        }

        public void Pause() {
            _isPlaying = false;
        }

        public bool isTimeUp() {
            // The last frame can push the value slightly below zero, so the check uses a small
            // threshold.
            return _sec.Value < .01f;
        }

        void Update() {
            if (_isPlaying && _sec.Value > 0) {
                _sec.Value -= Time.deltaTime;
            }
        }
    }
}
