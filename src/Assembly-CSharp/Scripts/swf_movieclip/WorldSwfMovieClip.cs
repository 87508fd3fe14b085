/*
 * Draws one frame of a sprite-sheet motion in world space by rewriting a four-vertex quad on this
 * object's mesh. Positions come from the pattern size and frame anchor, converted at 100 pixels
 * per unit, and UVs cut the pattern out of the shared texture. Initialize picks a shader from the
 * header's blend mode and sets up the renderer, which stays hidden until Draw meets a frame with a
 * pattern; the base Update calls Draw every frame.
 */
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class WorldSwfMovieClip : SwfMovieClipBase
    {
        Mesh _mesh;
        float _offsetX = -64.0f;
        float _offsetY = 96.0f; 

        public override void Initialize(Texture2D texture2D, MotionData motionData)
        {
            var shaderName = "Sprites/ZTestOff";

            if (motionData.header.blendMode != null)
            {
                // Blend modes 1, 2 and 3 select the additive, multiply and subtract variants; a
                // missing or other value keeps the plain shader.
                switch (motionData.header.blendMode)
                {
                    // 加算
                    case 1:
                        shaderName = "Sprites/ZTestOff/Additive";
                        break;

                    // 乗算
                    case 2:
                        shaderName = "Sprites/ZTestOff/Multiply";
                        break;
                    // 減算
                    case 3:
                        shaderName = "Sprites/ZTestOff/Subtract";
                        break;
                }
            }

            Initialize(texture2D, motionData, shaderName);
        }

        public void Initialize(Texture2D texture2D, MotionData motionData, string shaderName)
        {
            _motionData = motionData;
            _texture2D = texture2D;

            var renderer = this.GetComponent<Renderer>();
            var shader = Shader.Find(shaderName);
            if (shader == null)
                throw new System.Exception("[WoldSwfMovieClip] shader == null");
            
            material = new Material(shader);
            renderer.material = material;

            renderer.material.mainTexture = texture2D;

            // meshを取る
            _mesh = this.GetComponent<MeshFilter>().mesh;
            renderer.material.color = Color.white;

            // Character layer at order 1; UnitMovieClip.SetSortingOrder and EffectMovieClip can
            // change the order later.
            renderer.sortingLayerName = "Character";
            renderer.sortingOrder = 1;

            renderer.enabled = false;
        }

        public void SetRenderMaterial(Material material) {
            var renderer = this.GetComponent<Renderer>();

            // 作り直さないとshaderが変更されない
            var texture = renderer.material.mainTexture;
            // The texture is read from the old material first and put on the new one, so the
            // caller's material needs none.
            renderer.material = material;
            renderer.material.mainTexture = texture;
        }

        public void OffSet(float x, float y)
        {
            // EffectMovieClip sets both to 0; the defaults -64 and 96 are added to every frame's
            // anchor in Draw.
            _offsetX = x;
            _offsetY = y;
        }
            
        public override void Clear()
        {
            material = null;
            _mesh = null;

            base.Clear();
        }

        protected override void Awake()
        {
            var renderer = this.GetComponent<Renderer>();
            // Keeps the mesh hidden until Initialize and the first Draw.
            renderer.enabled = false;
        }

        protected override void Start()
        {
            /* do nothing */
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void Draw(Frame frame)
        {
            var pattern = frame.pattern;
            if (pattern == -1)
            {
                this.GetComponent<Renderer>().enabled = false;
                return;
            }
            else
            {
                this.GetComponent<Renderer>().enabled = true;

                var p = _motionData.patterns[pattern];

                var x = p.tx;
                var y = p.ty;
                var width = p.width;
                var height = p.height;

                float tx;
                float ty;
                float tw;
                float th;

                var anchorx = frame.anchorx;
                var anchory = frame.anchory;

                var textureWidth = (float)_motionData.header.textureWidth;
                var textureHeight = (float)_motionData.header.textureHeight;

                // V runs from the texture bottom, so ty is flipped: a pattern at y 100, height 50
                // in a 512-high texture starts at v 0.707.
                tx = (float)x / textureWidth;
                ty = (textureHeight - (y + height)) / textureHeight;
                tw = (float)width / textureWidth;
                th = (float)height / textureHeight;

                var _width = (float)width / PIXEL_PER_UNIT;
                var _height = (float)height / PIXEL_PER_UNIT;

                // With the default offset -64 and anchor x 80, the left edge sits at 0.16 units.
                // With offset 96 and anchor y 40, the top edge sits at 0.56 units, and a 50-pixel
                // pattern reaches down to 0.06.
                var _anchor_x = (_offsetX + (float)anchorx) / PIXEL_PER_UNIT;
                var _anchor_y = (_offsetY - (float)anchory) / PIXEL_PER_UNIT;
                
                Vector3[] vertices;
                if (reverse)
                {
                    // Mirroring negates every x, so the quad spans leftward from -_anchor_x while
                    // the UVs stay as they are, which flips the image.
                    vertices = new[]
                    {
                        new Vector3(-_anchor_x, _anchor_y - _height, 0),
                        new Vector3(-_anchor_x - _width, _anchor_y, 0),
                        new Vector3(-_anchor_x - _width, _anchor_y - _height, 0),
                        new Vector3(-_anchor_x, _anchor_y, 0)
                    };
                }
                else
                {
                    vertices = new[]
                    {
                        new Vector3(_anchor_x, _anchor_y - _height, 0),
                        new Vector3(_anchor_x + _width, _anchor_y, 0),
                        new Vector3(_anchor_x + _width, _anchor_y - _height, 0),
                        new Vector3(_anchor_x, _anchor_y, 0)
                    };
                }
                // Unmirrored, the order is bottom-left, top-right, bottom-right, top-left; each uv
                // below belongs to the vertex at the same index.
                _mesh.vertices = vertices;

                // uv座標の更新
                // 画像の切り出し座標を指定
                // 2引数目のfloatは0.0~1.0の範囲で指定（画像の横:tx、画像の下:ty）を座標にする
                var uv = new[] {
                    new Vector2(tx, ty),
                    new Vector2(tx + tw, ty + th),
                    new Vector2(tx + tw, ty),
                    new Vector2(tx, ty + th)
                };
                _mesh.uv = uv; 
            }
        }
    }
}
