/*
 * Plays frame-based sprite-sheet motions parsed from JSON: MotionData holds a header with the
 * texture size, a table of texture patterns, and named motions whose frames point at a pattern
 * plus an anchor. Each Update picks the latest frame at or before the current frame count, hands
 * it to the subclass's Draw, fires the motion's event callback once, and advances the count by fps
 * times elapsed time times speed. At the end of a motion it either restarts it or stops on its
 * last frame. Initialize must supply the motion data before anything is drawn, and GotoAndPlay
 * chooses the motion by name.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public abstract class SwfMovieClipBase : MonoBehaviour
    {
        protected const int PIXEL_PER_UNIT = 100;
        /// <summary>
        /// Read by Draw in subclasses to mirror the frame horizontally.
        /// </summary>
        public bool reverse;

        [Serializable]
        public class MotionData
        {
            public string resourceType;
            public Header header;
            public Pattern[] patterns;
            public Motion[] motions;
        }

        [Serializable]
        public class Header
        {
            public string name;
            public int scaling;
            public int minBoundX;
            public int maxBoundX;
            public int minBoundY;
            public int maxBoundY;
            public int maxWidth;
            public int maxHeight;
            public int textureWidth;
            public int textureHeight;
            public int? blendMode;
        }

        [Serializable]
        public class Pattern
        {
            public int tx;
            public int ty;
            public int width;
            public int height;
        }

        [Serializable]
        public class Motion
        {
            public string name;
            public int totalFrames;
            public Frame[] frames;
            public Event[] events;
        }

        [Serializable]
        public class Frame
        {
            public int frame;
            /// <summary>
            /// An index into MotionData.patterns, or -1 for a frame with nothing to draw.
            /// </summary>
            public int pattern;
            public int anchorx;
            public int anchory;
        }

        // deprecated
        // SWF2.0 からマルチパーツがなくなったため
        [Serializable]
        public class Cell
        {
            public int pattern;
            public int anchorx;
            public int anchory;
        }

        [Serializable]
        public class Event
        {
            /// <summary>
            /// Reaching this frame fires the callback set with SetEvent, at most once per
            /// playthrough.
            /// </summary>
            public int frame;
            public string name;
        }

        public abstract void Initialize(Texture2D texture2D, MotionData motionData);

        protected bool _stop;
        protected Texture2D _texture2D;
        protected MotionData _motionData;
        public float fps = 30;
        
        public Material material { get; set; }

        protected bool _loop = true;
        protected float _speed = 1.0f;

        protected Motion _currentMotion;
        protected float _currentFrameCount;

        protected System.Action _onEvent;
        bool _isCalledEvent;

        protected System.Action _onFinish;

        private string _currentLabel = string.Empty;
        public string currentLabel { get { return _currentLabel; } }
        public System.Action onFinish { get { return _onFinish; } }
        public bool loop { get { return _loop; } }
        public float speed { get { return _speed; } }            
        public float currentFrameCount { get { return _currentFrameCount; } }   

        public virtual void Clear()
        {
            _texture2D = null;
            _motionData = null;
            _currentMotion = null;

            _onEvent = null;
            _onFinish = null;
        }
            
        protected virtual void Awake()
        {
            /* do nothing */
        }

        protected virtual void Start()
        {
            /* do nothing */
        }

        protected virtual void Update()
        {
            if (_motionData == null)
                return;

            // A null motion, from no GotoAndPlay yet or from an unknown label, falls back to the
            // first motion.
            if (_currentMotion == null)
                _currentMotion = _motionData.motions.First();

            // Frames hold start numbers, so the last one not past the count is active; if none
            // qualifies, Last throws.
            var frame = _currentMotion.frames.Last(f => f.frame <= _currentFrameCount);

            Draw(frame);

            // Drawing happens before the stop check, so a stopped clip keeps showing its held
            // frame.
            if (_stop)
                return;

            EventProcess();

            // フレーム数を進める
            _currentFrameCount += fps * Time.deltaTime * _speed;

            // At 30 fps, speed 1 and 0.02 s per update, the count grows by 0.6 per update. Looping
            // with totalFrames 60 and a count of 61.7 restarts at frame 1 with the same speed and
            // finish callback.
            if (_currentFrameCount >= _currentMotion.totalFrames)
            {
                // Both branches end in _onFinish, so a looping motion calls it once per lap.
                if (_loop)
                {
                    _isCalledEvent = false;

                    // 表現のため、超えたフレームを考慮して開始フレームを調整する
                    var frameOffset = Mathf.FloorToInt(_currentFrameCount - _currentMotion.totalFrames);
                    GotoAndPlay(_currentMotion.name, true, frameOffset, _speed, _onFinish);

                }
                else
                {
                    // Without looping, the count is clamped to totalFrames and playback halts
                    // there.
                    _stop = true;
                    _isCalledEvent = false;

                    _currentFrameCount = _currentMotion.totalFrames;
                }

                // 再生完了時のコールバック呼び出し
                if (_onFinish != null)
                    _onFinish();
            }
        }

        protected abstract void Draw(Frame frame);

        protected virtual void GotoAndPlay(string label, bool loop = true, int frameOffset = 0, float speed = 1.0f, System.Action callback = null)
        {
            // Resets the count, loop, speed, stop flag, event flag and finish callback together,
            // so a new motion never inherits the old one's state.
            _currentMotion = _motionData.motions.FirstOrDefault(motion => motion.name == label);
            _currentFrameCount = (float)frameOffset;

            _loop = loop;
            _speed = speed;
            _stop = false;
            _isCalledEvent = false;
            _onFinish = callback;
            _currentLabel = label;
        }

        public void SetEvent(Action callback)
        {
            _onEvent = callback;
        }

        void EventProcess()
        {
            if (_onEvent == null)
                return;

            if (_isCalledEvent)
                return;

            var events = _currentMotion.events;
            if (events == null)
                return;

            foreach (var ev in events)
            {
                // Any event at or before the current whole frame fires _onEvent once; later events
                // in the same playthrough are not reported separately.
                if (ev.frame <= (int)_currentFrameCount)
                {
                    _onEvent();
                    _isCalledEvent = true;
                    break;
                }
            }
        }


        public void Play()
        {
            _stop = false;
        }

        public void Stop()
        {
            _stop = true;
        }

        // ラベル指定してムービー再生
        public virtual void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {
            // Always starts from frame 0; only the loop restart in Update passes a nonzero offset.
            GotoAndPlay(label, loop, 0, speed, callback);
        }
    }
}
