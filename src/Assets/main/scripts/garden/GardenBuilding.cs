/*
 * Drives the 2D screen-space chip of a garden object and keeps it paired with a GardenBuilding3d
 * that holds the position and collision. Initialize loads the icon, sizes the chip and lifts it
 * above its footprint, then applies mirroring. The 3D partner must already be assigned through
 * gb3d, because UpdateReverse uses it. A long tap arms dragging and records the 3D start position.
 * OnDrag turns the pointer into a snapped 3D position, and OnEndDrag either keeps that spot or
 * restores the start, depending on the 3D overlap check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Util;

namespace Scenes.Garden
{
    public class GardenBuilding : GardenObject
    {
        /// <summary>
        /// Screen size of one tile, with TILE_X twice TILE_Y. TILE_Y drives the chip height math in
        /// Initialize and the projection in GetTile2DPosList.
        /// </summary>
        private const float TILE_X = 72.32f;
        private const float TILE_Y = 36.16f;

        [SerializeField]
        RawImage _chipImage;
        [SerializeField]
        GameObject _guideGO;
        [SerializeField]
        Transform _guideImageTra;

        [SerializeField]
        LongTap _longTap;

        [SerializeField]
        CanvasGroup _canvasGroup;

        GardenBuilding3d _gb3d;
        private GardenObjectVO _gardenObjectVO;

        private bool _isDrag;
        private bool _isSelected;
        private bool _isSetting;

        Vector2 _basePos = Vector2.zero;

        GoTweenChain _currentTween;

        public GardenBuilding3d gb3d
        {
            get { return _gb3d; }
            set { _gb3d = value; }
        }

        public GardenObjectVO gardenObjectVO { get { return _gardenObjectVO; } }

        public bool isDrag { get { return _isDrag; } }
        public bool isSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool isSetting
        {
            get { return _isSetting; }
            set { _isSetting = value; }
        }

        public bool ableToSet { get { return _gb3d.AbleToSet(); } }

        public bool enableEdit { get; set; }

        public void Initialize(GardenObjectVO gardenObjectVO, Camera uiCamera, float baseHeight)
        {
            Initialize(uiCamera, baseHeight);

            name = "Building";

            _gardenObjectVO = gardenObjectVO;

            _longTap.onLongTap = OnLongTap;
            _longTap.onRelease = OnReleaseLongTap;

            SceneLoader.Instance.LoadAssetBundleAsync(gardenObjectVO.itemMaster.asset_bundle_icon_path,
               (asset) =>
               {
                   _chipImage.texture = (Texture2D)asset;
               });
                
            RectTransform tra = _chipImage.transform as RectTransform;
            tra.sizeDelta = gardenObjectVO.texPixel;

            // halfFix is the screen height of the footprint diamond. A 1x1 footprint gives 36.16,
            // and each extra tile on either axis adds half a tile, so 2x2 gives 36.16 + 2 * 18.08
            // = 72.32.
            float halfFix = TILE_Y + (_gardenObjectVO.collision.y - 1 + _gardenObjectVO.collision.x - 1) * TILE_Y * 0.5f;
            // tallFix is half of the texture height that rises above the diamond. A 100-pixel-tall
            // texture on a 2x2 footprint gives (100 - 72.32) * 0.5 = 13.84.
            float tallFix = (gardenObjectVO.texPixel.y - halfFix) * 0.5f;
            tra.anchoredPosition += new Vector2(tra.anchoredPosition.x, tra.anchoredPosition.y + tallFix);

            // The rest position that DisposeShakeTween restores after every shake.
            _basePos = tra.anchoredPosition;

            if (gardenObjectVO.isUnitObject)
            {
                _guideImageTra.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                _guideImageTra.localScale = new Vector3(1, 1, 1);
            }

            UpdateReverse();

            SubscribeBlinkingImage(_chipImage.gameObject);
        }

        public void Set3DPos(Vector2 pos)
        {
            if (_gb3d == null)
            {
                return;
            }
                
            Update3DPos(pos);
        }

        public Action<GardenBuilding> onClickCallBack { private get; set; }
        public Action<GardenBuilding> onLongTapCallBack { private get; set; }
        public Action<GardenBuilding> onDragCallBack { private get; set; }
        public Action onDragEndCallBack { private get; set; }

        /// <summary>
        /// While the object is dragged or selected, the child named Image pulses between grey 0.25
        /// and white 1.0 (0.625 ± 0.375) about every 1.57 seconds. Otherwise the timer resets, so
        /// the next pulse starts at mid grey. Nothing is subscribed if that child has no RawImage.
        /// </summary>
        void SubscribeBlinkingImage(GameObject chip)
        {
            var sec = 0f;
            var image = chip.FindDeep("Image").GetComponent<RawImage>();
            if (image == null)
            {
                return;
            }
                
            transform.UpdateAsObservable().Subscribe(_ =>
                {
                    if (_isDrag || _isSelected)
                    {
                        sec += Time.deltaTime;
                        var col = 0.625f + 0.375f * Mathf.Sin(sec * 4);;
                        image.color = new Color(col, col, col, 1); 
                    }
                    else
                    {
                        sec = 0;
                        image.color = Color.white;
                    }
                });
        }

        public override void Execute ()
        {
        }

        /// <summary>
        /// Places the chip at the 2D projection of the given world position.
        /// GardenBuilding3d.Execute passes its own transform here, so the chip follows the 3D
        /// object.
        /// </summary>
        public void UpdatePosture(Transform src)
        {
            var pos = src.position;

            transform.localPosition = Calculate2D(pos);
        }

        /// <summary>
        /// Toggles selection only when editing is on and no drag is active, then reports the
        /// change.
        /// </summary>
        public void OnClick()
        {
            if (_isDrag || !enableEdit)
            {
                return;
            }

            _isSelected = !_isSelected;

            if (onClickCallBack != null)
            {
                onClickCallBack(this);
            }
        }

        /// <summary>
        /// Saves the 3D position so OnEndDrag can put the object back if the drop spot is blocked.
        /// </summary>
        public void OnLongTap()
        {
            if (!enableEdit)
            {
                return;
            }

            _isDrag = true;

            _gb3d.SetDragStartPos();

            if (onLongTapCallBack != null)
            {
                onLongTapCallBack(this);
            }
        }

        /// <summary>
        /// Ends the drag without the placement check that OnEndDrag makes. The object stays
        /// wherever the last OnDrag snapped it.
        /// </summary>
        public void OnReleaseLongTap()
        {
            if (!enableEdit)
            {
                return;
            }

            _isDrag = false;

            if (onDragEndCallBack != null)
            {
                onDragEndCallBack();
            }
        }

        public override void OnBeginDrag(PointerEventData pointerEventData)
        {
        }

        /// <summary>
        /// Does nothing until a long tap has armed _isDrag.
        /// </summary>
        public override void OnDrag(PointerEventData pointerEventData)
        {
            if (!_isDrag || !enableEdit)
            {
                return;
            }

            Update3DPos(pointerEventData.position);

            if (onDragCallBack != null)
            {
                onDragCallBack(this);
            }
        }

        public override void OnEndDrag(PointerEventData pointerEventData)
        {
            if (!_isDrag || !enableEdit)
            {
                return;
            }

            // AbleToSet reflects the overlaps at the last snapped position. When that spot is
            // blocked, the object returns to where the long tap started.
            if (_gb3d.AbleToSet())
            {
                Update3DPos(pointerEventData.position);
            }
            else
            {
                _gb3d.ApplyDragStartPos();
            }

            if (onDragEndCallBack != null)
            {
                onDragEndCallBack();
            }

            _isDrag = false;
        }

        /// <summary>
        /// basePos is the centre of the first tile. A 2x2 object at local (1, 0, 1) starts at (0.5,
        /// 0, 0.5), giving tiles at x and z of 0.5 and 1.5. Each tile maps to (TILE_Y(x + z),
        /// TILE_Y/2 (z - x)), so (0.5, 0.5) becomes (36.16, 0).
        /// </summary>
        public List<Vector2> GetTile2DPosList()
        {
            int x = Mathf.RoundToInt(_gardenObjectVO.collision.x);
            int y = Mathf.RoundToInt(_gardenObjectVO.collision.y);
            var basePos = _gb3d.transform.localPosition - new Vector3(x * 0.5f, 0, y * 0.5f) + new Vector3(0.5f, 0, 0.5f);

            var posList = new List<Vector2>();

            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    var pos = basePos + new Vector3(i, 0, j);

                    var tile2DPos = new Vector2(TILE_Y * pos.x + TILE_Y * pos.z,
                        -TILE_Y / 2 * pos.x + TILE_Y / 2 * pos.z);

                    posList.Add(tile2DPos);
                }
            }

            return posList;
        }

        /// <summary>
        /// Snaps right after moving, so the raw projected position never stays in place.
        /// </summary>
        public void Update3DPos(Vector2 pos)
        {
            var calcPos = Calculate3D(pos);

            _gb3d.transform.position = calcPos;

            _gb3d.RoundPos();
        }

        /// <summary>
        /// Mirrors the chip by the sign of its x scale while keeping the magnitude. It then
        /// rescales the 3D collider and snaps again, since footprint parity changes the snap
        /// offset.
        /// </summary>
        public void UpdateReverse()
        {
            if (_gardenObjectVO.inversed)
            {
                transform.localScale = new Vector3(-1 * Mathf.Abs(transform.localScale.x),
                    transform.localScale.y, transform.localScale.z);
            }
            else
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x),
                    transform.localScale.y, transform.localScale.z);
            }

            _gb3d.SetCollision(gardenObjectVO);

            _gb3d.RoundPos();
        }

        public void Shake()
        {
            // Clears any running shake and resets to _basePos, so repeated shakes do not add up.
            // The four relative steps that follow sum to zero over 0.15 seconds.
            DisposeShakeTween();

            var icon = _chipImage.transform as RectTransform;

            _currentTween = new GoTweenChain();

            _currentTween.append(icon.anchoredPositionTo(0.025f, new Vector2(-10, 0), GoEaseType.Linear, true));
            _currentTween.append(icon.anchoredPositionTo(0.05f, new Vector2(20, 0), GoEaseType.Linear, true));
            _currentTween.append(icon.anchoredPositionTo(0.05f, new Vector2(-20, 0), GoEaseType.Linear, true));
            _currentTween.append(icon.anchoredPositionTo(0.025f, new Vector2(10, 0), GoEaseType.Linear, true));

            _currentTween.setOnCompleteHandler((t) =>
                {
                    DisposeShakeTween();
                });
            _currentTween.play();
        }

        void DisposeShakeTween()
        {
            if (_currentTween != null)
            {
                _currentTween.destroy();
                _currentTween = null;
            }

            var icon = _chipImage.transform as RectTransform;
            icon.anchoredPosition = _basePos;
        }

        public void SetGuideActive(bool active)
        {
            _guideGO.SetActive(active);
        }
    }
}
