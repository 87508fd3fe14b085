/*
 * Draws one frame of a sprite-sheet motion on a UI canvas by pointing a RawImage's uvRect at the
 * frame's pattern in the shared texture and sizing and placing its RectTransform. The base class's
 * Update picks the current Frame and calls Draw. Initialize must run first to hand over the
 * texture and motion data, and Start must have cached the RectTransform before the first Draw.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SwfMovieClip
{
    [RequireComponent(typeof(RawImage))]
    public class CanvasSwfMovieClip : SwfMovieClipBase
    {
        const float reverseXOffSet = 64.0f;
        RectTransform _rectTransform;
        RawImage _rawImage;

        public Vector2 pos { get; set; }

        Vector2 _sizeDelta = new Vector2();
        Vector2 _pos = new Vector2();
        Rect _rect = new Rect();

        public override void Initialize(Texture2D texture2D, MotionData motionData)
        {
            _motionData = motionData;
            _texture2D = texture2D;

            if (_rawImage == null)
                _rawImage = this.GetComponent<RawImage>();

            _rawImage.texture = _texture2D;
            // Hidden until Draw meets a frame with a real pattern.
            _rawImage.enabled = false;
        }
            
        protected override void Start()
        {
            _rectTransform = this.GetComponent<RectTransform>();
            if (_rawImage == null)
                _rawImage = this.GetComponent<RawImage>();
        }

        public void SetInitPos(Vector2 p)
        {
            pos = p;
        }

        public override void Clear()
        {
            _rawImage = null;
            _rectTransform = null;

            base.Clear();
        }

        protected override void Draw(Frame frame)
        {
            if (frame == null)
                return;

            if (_motionData == null)
                return;

            var pattern = frame.pattern;
            // Pattern -1 marks an empty frame: the image is hidden and nothing else changes.
            if (pattern == -1)
            {
                _rawImage.enabled = false;
                return;
            }

            _rawImage.enabled = true;

            var p = _motionData.patterns[pattern];

            var x = p.tx;
            var y = p.ty;
            var width = p.width;
            var height = p.height;

            var anchorx = frame.anchorx;
            var anchory = frame.anchory;

            var textureWidth = (float)_motionData.header.textureWidth;
            var textureHeight = (float)_motionData.header.textureHeight;

            if (reverse)
            {
                // Mirroring starts the rect at the pattern's right edge with a negative width. The
                // v origin is the texture bottom, so a pattern at y 100, height 50 in a 512-high
                // texture starts at (512 - 150) / 512 ≈ 0.707.
                _rect.Set((x + width) / textureWidth, (textureHeight - (y + height)) / textureHeight, -width / textureWidth, height / textureHeight);
            }
            else
            {
                _rect.Set(x / textureWidth, (textureHeight - (y + height)) / textureHeight, width / textureWidth, height / textureHeight);
            }
            _rawImage.uvRect = _rect;

            _sizeDelta.Set(width, height);
            _rectTransform.sizeDelta = _sizeDelta;

            if (reverse)
            {
                _pos.Set(pos.x - anchorx + reverseXOffSet + 32.0f, pos.y - anchory + 16.0f);
                // A top-right pivot makes the mirrored image extend leftward from the computed
                // position; the anchor x is subtracted here and added in the unmirrored case.
                _rectTransform.pivot = new Vector2(1.0f, 1.0f);
            }
            else
            {
                _pos.Set(pos.x + anchorx - reverseXOffSet + 32.0f, pos.y - anchory + 16.0f);
                _rectTransform.pivot = new Vector2(0.0f, 1.0f);
            }

            _rectTransform.anchoredPosition = _pos;
        }
    }
}
