/*
 * Animates a UI element's scale and color from a start value to an end value over CycleTime
 * seconds, either once or repeating. Each component caches its target component in Awake and snaps
 * everything to the start values in Start through Initialize. Each Update then adds the frame time
 * and interpolates by elapsed / CycleTime. Lerp clamps that ratio to [0,1], so a non-looping
 * animation holds its end values once the cycle is over. Calling Initialize again restarts from
 * the start values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
    /// <summary>
    /// UIWaveGraphic.
    /// </summary>
    public class UIWaveGraphic : MonoBehaviour
    {
        [SerializeField] public bool IsLoop = false;
        [SerializeField] public Vector2 FromScale = Vector2.zero;
        [SerializeField] public Vector2 ToScale = Vector2.one;
        [SerializeField] public Color FromColor = Color.white;
        [SerializeField] public Color ToColor = Color.clear;
        [SerializeField] public float CycleTime = 1.0f;

        /// <summary>
        /// Seconds since the last Initialize, kept below CycleTime only when looping.
        /// </summary>
        private float _elapsedTime = 0f;
        private RawImage _image;

        void Awake()
        {
            // May be null when no RawImage is attached, and then only the scale is animated.
            _image = GetComponent<RawImage>();
        }

        void Start()
        {
            Initialize();

        }

        void Update()
        {
            _elapsedTime += Time.deltaTime;

            // Example: CycleTime 2 and elapsed 0.5 give t = 0.25, a quarter of the way from the
            // From values to the To values.
            float t = _elapsedTime / CycleTime;
            // The Vector2 result is assigned to a Vector3, so the z scale is set to 0.
            transform.localScale = Vector2.Lerp(FromScale, ToScale, t);
            if (_image != null)
            {
                _image.color = Color.Lerp(FromColor, ToColor, t);
            }

            // The wrap runs after interpolation, so the frame that crosses the boundary shows the
            // clamped end values. Example: CycleTime 1 and elapsed 1.2 draw the end state, then
            // elapsed becomes 0.2 for the next frame.
            if (IsLoop && _elapsedTime >= CycleTime)
            {
                _elapsedTime %= CycleTime;
            }
        }

        /// <summary>
        /// Puts the element back at the start values and zeroes the clock, so the next Update
        /// begins a fresh cycle.
        /// </summary>
        public void Initialize()
        {
            transform.localScale = FromScale;
            if (_image != null)
            {
                _image.color = FromColor;
            }
            _elapsedTime = 0f;
        }
    }

    /// <summary>
    /// UIWaveText.
    /// </summary>
    public class UIWaveText : MonoBehaviour
    {
        [SerializeField] public bool IsLoop = false;
        [SerializeField] public Vector2 FromScale = Vector2.zero;
        [SerializeField] public Vector2 ToScale = Vector2.one;
        [SerializeField] public Color FromTextColor = Color.white;
        [SerializeField] public Color ToTextColor = Color.clear;
        [SerializeField] public Color FromOutlineColor = Color.white;
        [SerializeField] public Color ToOutlineColor = Color.clear;
        [SerializeField] public float CycleTime = 1.0f;

        private float _elapsedTime = 0f;
        private Text _text;
        private Outline[] _outLines;

        void Awake()
        {
            _text = GetComponent<Text>();
            // Every Outline on the object is collected, so all of them fade together.
            _outLines = GetComponents<Outline>();
        }

        void Start()
        {
            Initialize();
        }

        void Update()
        {
            _elapsedTime += Time.deltaTime;

            // Text and outline colors share the same t as the scale, which keeps all three in
            // step.
            float t = _elapsedTime / CycleTime;
            transform.localScale = Vector2.Lerp(FromScale, ToScale, t);
            if (_text != null)
            {
                _text.color = Color.Lerp(FromTextColor, ToTextColor, t);
            }
            // With no Outline components the array is empty and this loop does nothing.
            foreach (Outline outLine in _outLines)
            {
                outLine.effectColor = Color.Lerp(FromOutlineColor, ToOutlineColor, t);
            }

            if (IsLoop && _elapsedTime >= CycleTime)
            {
                _elapsedTime %= CycleTime;
            }
        }

        public void Initialize()
        {
            transform.localScale = FromScale;
            if (_text != null)
            {
                _text.color = FromTextColor;
            }
            foreach (Outline outLine in _outLines)
            {
                outLine.effectColor = FromOutlineColor;
            }
            _elapsedTime = 0f;
        }
    }
}
