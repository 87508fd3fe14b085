/*
 * Builds and runs a garden view in which each building and unit exists twice: a 2D UI object under
 * the scroll content and a 3D object under an instantiated garden model whose light and mesh
 * renderers are switched off. Initialize creates the buildings with their place spots, then the
 * units, from value objects. Update then eases pan and zoom, runs each pair's Execute and reorders
 * the 2D siblings from the 3D state. In edit mode, building clicks, long taps and drags lead to
 * selection, the floating Reverse/PutAway buttons, coloured footprint tiles and a tweened drop
 * onto a free grid cell. Building changes are written into App.core.gardenObjectVOs, and place
 * spot ids are shared between _placeSpots and _usePlaceSpots for ReservePlaceSpot and
 * ReleasePlaceSpot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.Sound;
using UniLinq;

namespace Scenes.Garden
{
    /// <summary>
    /// Unity calls Awake, Start and Update; Awake must run before Update, because Update walks
    /// _goNodes, which Awake creates.
    /// </summary>
    public class GardenManager : MonoBehaviour
    {
        [SerializeField] private GameObject _scrollRectGO = null;

        [SerializeField] private GameObject _contentGO = null;

        /// <summary>
        /// Parent of every 2D building, unit and footprint tile; UpdateObjects rewrites the sibling
        /// order of the paired objects under it each frame.
        /// </summary>
        [SerializeField] private GameObject _contentSubGO = null;

        [SerializeField] private GameObject _unitPrefab = null;

        [SerializeField] private GameObject _buildingPrefab = null;

        [SerializeField] private GameObject _buildingTilePrefab = null;

        /// <summary>
        /// Instantiated once per Initialize; every 3D building, unit and place spot ends up beneath
        /// that instance.
        /// </summary>
        [SerializeField] private GameObject _garden3dPrefab = null;

        [SerializeField] private GameObject _unit3dPrefab = null;

        [SerializeField] private GameObject _building3dPrefab = null;

        [SerializeField] private GameObject _gardenPlaceSpotPrefab = null;

        [SerializeField] private Material _unitMat = null;

        [SerializeField] private Material _buildingMat = null;

        [SerializeField] private HaveBuildingWindow _haveBuildingWindow = null;

        [SerializeField] private GameObject _buildingButtonGroup = null;

        /// <summary>
        /// Tile texture shown when the building reports ableToSet; the next field is used
        /// otherwise.
        /// </summary>
        [SerializeField] private Texture2D _ableToSetTileTexture = null;

        [SerializeField] private Texture2D _disableToSetTileTexture = null;

        [SerializeField] private SEContainer _grabSE = null;

        [SerializeField] private SEContainer _releaseSE = null;

        /// <summary>
        /// World y of the instantiated garden model, handed to every 2D object's Initialize.
        /// </summary>
        public float _baseHeight { private set; get; }

        /// <summary>
        /// Found by the name "MenuCamera" in Start; it is null if no camera has that name, and
        /// Initialize passes whatever value it holds to each 2D object.
        /// </summary>
        public Camera _menuCamera { private set; get; }

        /// <summary>
        /// Write-only. Turning edit on shows the guide on every building and hides every unit's 2D
        /// object; turning it off does the reverse. The 3D units stay active either way.
        /// </summary>
        public bool enableEdit
        {
            set {
                _enableEdit = value;
                foreach(GardenBuilding g in _createBuildings)
                {
                    g.enableEdit = value;
                    g.SetGuideActive(value);
                }
                foreach(GardenUnit g in _createUnits)
                {
                    g.gameObject.SetActive(!value);
                }
            }
        }

        /// <summary>
        /// True from the start of a StartSettingMove tween until its final drop completes; the
        /// click, long-tap, inverse, put-away and inventory-icon handlers return early while it is
        /// set.
        /// </summary>
        private bool isAnimation { set; get; }

        private List<GardenUnit> _createUnits = new List<GardenUnit>();

        private List<GardenBuilding> _createBuildings = new List<GardenBuilding>();

        /// <summary>
        /// Footprint tiles for the building being moved; UpdateBuildingTiles matches them to a
        /// building through the shared value object.
        /// </summary>
        private List<Tile> _createTiles = new List<Tile>();

        /// <summary>
        /// Passed to SetSiblingIndex so that each new tile is placed after the other children of
        /// _contentSubGO as they stand when it is created.
        /// </summary>
        private const int BUILDING_TILE_INDEX = 999999;

        //プレイス置き場
        private Dictionary<int, GardenPlaceSpot> _placeSpots = new Dictionary<int, GardenPlaceSpot>();

        //使用されているプレイス置き場
        private Dictionary<int, Node > _usePlaceSpots = new Dictionary<int, Node >();

        /// <summary>
        /// One entry per created building or unit, pairing its 2D and 3D objects; it drives
        /// Execute, draw order, lookups by index and teardown.
        /// </summary>
        private List<GoNode> _goNodes = null;

        /// <summary>
        /// Next place-spot id. It only ever grows, so ids freed by DestroyPlaceSpot are never
        /// handed out again.
        /// </summary>
        private int _createdSpotsId = 0;

        private Texture2D tex;

        /// <summary>
        /// Current eased scale of the content; the next field is the target, which SetZoomValue
        /// keeps within 1 to 2.
        /// </summary>
        private float _zoom;
        private float _zoomTarget;
        
        /// <summary>
        /// The running two-step placement tween, if any; DisposeTween destroys it before a new one
        /// is built.
        /// </summary>
        private GoTweenChain _currentChain = null;

        /// <summary>
        /// Given to one unit chosen at random in CreateUnits; every other unit gets 0.
        /// </summary>
        private int _haveAp = 0;

        /// <summary>
        /// Creates _goNodes and caches the content RectTransform before Start, Update or Initialize
        /// use them.
        /// </summary>
        void Awake()
        {
            _goNodes = new List<GoNode>();
            _contentRT = _contentGO.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Starts with no zoom and the content's current position as the focus. _clampSize is half
        /// the size gap between mask and content; for example, a 1136-wide mask over 2000-wide
        /// content gives 432.
        /// </summary>
        void Start()
        {
            _menuCamera = Camera.allCameras.FirstOrDefault((c) => c.name == "MenuCamera");
            _zoom = 1f;
            _zoomTarget = 1f;
            _focusPosition = _contentRT.anchoredPosition;
            RectTransform maskRect = _scrollRectGO.GetComponent<RectTransform>();
            _clampSize.x = Mathf.Abs(maskRect.sizeDelta.x - _contentRT.sizeDelta.x) / 2f;
            _clampSize.y = Mathf.Abs(maskRect.sizeDelta.y - _contentRT.sizeDelta.y) / 2f;
        }

        /// <summary>
        /// Pan and zoom are settled first, then the objects run and are re-sorted.
        /// </summary>
        void Update()
        {
            UpdateBackground();
            UpdateObjects();
        }

        #region 背景関連

        RectTransform _contentRT = null;
        
        bool _enableEdit = false;

        bool _enableBGLerp = false;

        Vector2 _clampSize;

        Vector2 _focusPosition = default(Vector2);

        Action<UnitVO> _onClickUnit = null;

        /// <summary>
        /// While a focus lerp is on, moves the content toward _focusPosition at 3.5 × deltaTime per
        /// frame. It stops once the squared distance is below about 0.01 (roughly 0.1 units), or
        /// when StopBGLerp is called.
        /// </summary>
        void UpdateBackground()
        {
            if (_enableBGLerp)
            {
                Debug.Log(_focusPosition.x);
                _contentRT.anchoredPosition = Vector3.Lerp(_contentRT.anchoredPosition, _focusPosition, Time.deltaTime * 3.5f);
                if (Vector2.SqrMagnitude(_contentRT.anchoredPosition - _focusPosition) < 0.010000001f)
                {
                    _enableBGLerp = false;
                }
            }
            // Zoom always eases toward its target. The position is clamped with the new _zoom
            // before that scale is applied on the following line, so both change in the same
            // frame.
            _zoom = Mathf.Lerp(_zoom, _zoomTarget, Time.deltaTime * 5f);
            FixContentPos();
            _contentGO.transform.localScale = new Vector3(_zoom, _zoom, 1f);
        }

        /// <summary>
        /// Clamps the pan so that the scaled content stays within a 1136 × 640 view. For example,
        /// content 2000 wide gives xmin = |2000 − 1136| / 2 = 432 at zoom 1, so x is held in [−432,
        /// 432]; at zoom 2 the limit is |4000 − 1136| / 2 = 1432.
        /// </summary>
        void FixContentPos()
        {
            float x = _contentRT.anchoredPosition.x;
            float xmin = Mathf.Abs(_contentRT.sizeDelta.x * _zoom - 1136f) * 0.5f;
            if (xmin < x)
            {
                x = xmin;
            }
            else if (x < -1f * xmin)
            {
                x = -1f * xmin;
            }

            float y = _contentRT.anchoredPosition.y;
            float ymin = Mathf.Abs(_contentRT.sizeDelta.y * _zoom - 640f) * 0.5f;
            if (ymin < y)
            {
                y = ymin;
            }
            else if (y < -1f * ymin)
            {
                y = -1f * ymin;
            }
            _contentRT.anchoredPosition = new Vector2(x, y);
        }

        #endregion


        #region ゲーム関連
        /// <summary>
        /// Root of all 3D objects. Destroying it in OnQuitCompleteLocal also destroys the 3D
        /// buildings, units and place spots parented under it.
        /// </summary>
        GameObject _garden3d = null;

        /// <summary>
        /// The garden must exist first, because buildings and units parent to it and read
        /// _baseHeight. Buildings, and so their place spots, are created before units.
        /// DisableMeshRenderer runs last so that it also reaches the meshes of every object just
        /// created.
        /// </summary>
        public void Initialize(List<UnitVO> unitVOs, List<GardenObjectVO> gardenObjectVOs, Action<UnitVO> onClickUnit, int haveAp)
        {

            _onClickUnit = onClickUnit;
            _haveAp = haveAp;

            _garden3d = Instantiate(_garden3dPrefab);

            _baseHeight = _garden3d.transform.position.y;

            CreateBuildings(gardenObjectVOs);

            InitializeHaveBuildingWindow();

            CreateUnits(unitVOs);

            DisableMeshRenderer();
        }

        #region 建物
        void CreateBuildings(List<GardenObjectVO> gardenObjectVOs)
        {
            foreach (var vo in gardenObjectVOs)
            {
                CreateBuilding(vo);
            }
        }

        /// <summary>
        /// Creates the 2D object under the content and the 3D object under the garden, and links
        /// each to the other. Both are added to _goNodes and _createBuildings; put-away removes the
        /// building from both. Each drag step notifies units about the building's spots and moves
        /// its tiles. A drag end plays the release sound and removes all tiles.
        /// </summary>
        GardenBuilding CreateBuilding(GardenObjectVO vo)
        {
            var gb2dGO = Instantiate(_buildingPrefab);
            var gb3dGO = Instantiate(_building3dPrefab);

            gb2dGO.transform.SetParent(_contentSubGO.transform, false);
            gb3dGO.transform.SetParent(_garden3d.transform, false);

            GardenBuilding gb = gb2dGO.GetComponent<GardenBuilding>();
            GardenBuilding3d gb3d = gb3dGO.GetComponent<GardenBuilding3d>();
            gb.gb3d = gb3d;
            gb3d.gb2d = gb;

            gb.Initialize(vo, _menuCamera, _baseHeight);
            gb3d.Initialize(vo);

            gb.onClickCallBack = OnClickBuilding;
            gb.onLongTapCallBack = OnLongTapBuilding;
            gb.onDragEndCallBack = () => { 
                _releaseSE.PlaySE(); 
                ClearBuildingTile(); 
            };
            gb.onDragCallBack = a => { 
                OnChangeGardenBuilding(a.gb3d); 
                UpdateBuildingTiles(a.gardenObjectVO); 
            };

            CreatePlaceSpots(gb3d);

            _goNodes.Add(new GoNode(gb, gb3d));
            _createBuildings.Add(gb);
            return gb;
        }

        void InitializeHaveBuildingWindow()
        {
            // Only items whose master kind is 7 are listed; picking one of them calls
            // OnClickHaveBuildingIcon.
            List<ItemVO> buildingVOs = App.core.items.FindAll((vo) => vo.master.kind == 7);
            _haveBuildingWindow.Initialize(buildingVOs, OnClickHaveBuildingIcon);
        }

        #endregion

        #region キャラチップ
        /// <summary>
        /// index falls in [0, Count), so exactly one unit gets _haveAp. With an empty list,
        /// Range(0, 0) returns 0 and the loop never runs.
        /// </summary>
        void CreateUnits(List<UnitVO> unitVOs)
        {
            int index = UnityEngine.Random.Range(0, unitVOs.Count);
            int counter = 0;
            foreach (var unitVO in unitVOs)
            {
                int useAp = ((index == counter) ? _haveAp : 0);

                var go2d = Instantiate(_unitPrefab);
                go2d.transform.SetParent(_contentSubGO.transform, false);

                // The unit's chip asset is looked up by its chip_path in the scene loader's asset
                // map, and its MovieClipAsset goes to the 2D unit.
                var prefab = (GameObject)SceneLoader.Instance.assetBundleNameToAssetMap[unitVO.chip_path];
                var go3d = Instantiate(_unit3dPrefab);
                go3d.transform.SetParent(_garden3d.transform, false);

                GardenUnit gu = go2d.GetComponent<GardenUnit>();
                GardenUnit3d gu3d = go3d.GetComponent<GardenUnit3d>();
                gu.Initialize(gu3d, unitVO, OnClickUnit, prefab.GetComponent<MovieClipAsset>(), _menuCamera, _baseHeight, useAp);
                // The 3D unit starts at a random x and z within [−10, 10] on the garden plane.
                gu3d.Initialize(this, gu, unitVO, new Vector3(UnityEngine.Random.Range(-10f, 10f), 0f, UnityEngine.Random.Range(-10f, 10f)), Quaternion.identity, useAp);
                go2d.GetComponentInChildren<RawImage>().material = _unitMat;
                _goNodes.Add(new GoNode(gu, gu3d));
                _createUnits.Add(gu);
                counter++;
            }
        }
        #endregion

        /// <summary>
        /// Hides the first Light found and every MeshRenderer under the garden. The 3D objects keep
        /// moving and supply positions and depth while only the 2D objects are seen.
        /// </summary>
        void DisableMeshRenderer()
        {
            _garden3d.GetComponentInChildren<Light>().gameObject.SetActive(false);
            foreach (MeshRenderer node in _garden3d.GetComponentsInChildren<MeshRenderer>())
            {
                node.enabled = false;
            }
        }

        /// <summary>
        /// Destroys the garden root and both objects of every pair, then empties the building, unit
        /// and node lists.
        /// </summary>
        public void OnQuitCompleteLocal()
        {
            Destroy(_garden3d);
            foreach (var g in _goNodes)
            {
                Destroy(g._go2dGo);
                Destroy(g._go3dGo);
            }

            _createBuildings.Clear();
            _createUnits.Clear();
            _goNodes.Clear();
        }

        /// <summary>
        /// In each pair, the 3D object runs Execute before the 2D object, so the 2D object sees the
        /// updated 3D state in the same frame.
        /// </summary>
        void UpdateObjects()
        {
            if (_goNodes.Count > 0)
            {
                foreach (var g in _goNodes)
                {
                    g._go3d.Execute();
                    g._go2d.Execute();
                }

                {
                    // Each OrderBy is a full stable re-sort, so the last key wins. Non-ITEM
                    // objects come before ITEM objects; within each group, carpets come before the
                    // rest; ties keep the order of descending 3D z.
                    var sorted = _goNodes.OrderByDescending(node => node._go3d.transform.position.z).
                        OrderByDescending(node => 
                        node._go3d is GardenBuilding3d && 
                        ((GardenBuilding3d)node._go3d).gardenObjectVO.type == GardenObjectVO.TYPE.CARPET).
                        OrderBy(node =>
                        node._go3d is GardenBuilding3d &&
                        ((GardenBuilding3d)node._go3d).gardenObjectVO.type == GardenObjectVO.TYPE.ITEM).ToList();
                    // Indices start at 1, so whatever child sits at index 0 stays first.
                    int siblingIndex = 1;
                    foreach (var node in sorted)
                    {
                        node._go2d.transform.SetSiblingIndex(siblingIndex);
                        siblingIndex++;
                    }
                }
            }
        }
        #endregion

        #region ボタン系
        /// <summary>
        /// For example, 2.7 becomes 2 and 0.5 becomes 1. Any zoom input also cancels a running
        /// focus lerp.
        /// </summary>
        public void SetZoomValue(float value)
        {
            _zoomTarget = Mathf.Clamp(value, 1f, 2f);
            StopBGLerp();
        }

        /// <summary>
        /// Adds to the current eased zoom, not to the target. With _zoom 1.2 while easing toward
        /// 1.5, adding 0.5 sets the target to 1.7.
        /// </summary>
        public void AddZoomValue(float value)
        {
            SetZoomValue(_zoom + value);
        }

        /// <summary>
        /// Places a new building from an inventory item. Its index is one more than the largest
        /// existing index, or 1 if none exist; with indexes 1 and 4 it gets 5. The value object is
        /// added to App.core.gardenObjectVOs before the window refresh and before creation. The
        /// building is then selected, moved to the pointer, dropped by StartSettingMove and shown
        /// with tiles and guide.
        /// </summary>
        public void OnClickHaveBuildingIcon(ItemVO itemVO, PointerEventData poinerEvent)
        {
            if (isAnimation)
            {
                return;
            }

            SetAllBuildingUnSelected();

            GardenObjectVO vo = new GardenObjectVO(itemVO.master);
            vo.index = (App.core.gardenObjectVOs.Count == 0) ? 1 : App.core.gardenObjectVOs.Max(a => a.index) + 1;
            App.core.gardenObjectVOs.Add(vo);

            _haveBuildingWindow.UpdateScrollView(-1);

            GardenBuilding gardenBuilding = CreateBuilding(vo);
            gardenBuilding.enableEdit = true;
            gardenBuilding.isSelected = true;
            gardenBuilding.Update3DPos(poinerEvent.position);
            StartSettingMove(gardenBuilding.gb3d);
            UpdateBuildingTiles(vo);
            gardenBuilding.SetGuideActive(true);
            _buildingButtonGroup.SetActive(false);
        }

        /// <summary>
        /// Ignored outside edit mode or during a placement tween. All other buildings are
        /// deselected; the menu opens only if the clicked building's own isSelected is true.
        /// </summary>
        public void OnClickBuilding(GardenBuilding gardenBuilding)
        {
            if (!_enableEdit)
            {
                return;
            }

            if (isAnimation)
            {
                return;
            }

            SetAllBuildingUnSelected(gardenBuilding);
            if (gardenBuilding.isSelected)
            {
                ShowBuildingMenu(gardenBuilding);
            }
        }

        /// <summary>
        /// Moves the button group onto the building. Old listeners are removed before new ones are
        /// added, so each button acts only on the building shown last.
        /// </summary>
        void ShowBuildingMenu(GardenBuilding gardenBuilding)
        {
            _buildingButtonGroup.SetActive(true);
            (_buildingButtonGroup.transform as RectTransform).anchoredPosition = (gardenBuilding.transform as RectTransform).anchoredPosition;
            var inverseButton = _buildingButtonGroup.FindDeep("Reverse", false).GetComponent<Button>();
            inverseButton.onClick.RemoveAllListeners();
            inverseButton.onClick.AddListener(() => OnClickInverseButton(gardenBuilding));
            var putOffButton = _buildingButtonGroup.FindDeep("PutAway", false).GetComponent<Button>();
            putOffButton.onClick.RemoveAllListeners();
            putOffButton.onClick.AddListener(() => OnClickPutOffButton(gardenBuilding));
        }

        /// <summary>
        /// Starts a move: plays the grab sound, hides the menu, deselects every building, including
        /// this one, and shows its footprint tiles.
        /// </summary>
        public void OnLongTapBuilding(GardenBuilding gardenBuilding)
        {
            if (!_enableEdit)
            {
                return;
            }

            if (isAnimation)
            {
                return;
            }

            _grabSE.PlaySE();
            _buildingButtonGroup.SetActive(false);
            SetAllBuildingUnSelected();
            CreateBuildingTiles(gardenBuilding);

        }

        /// <summary>
        /// Any previous tiles are cleared first, so only one building's footprint is shown. The
        /// name "BuildingTile" is what ClearBuildingTile looks for when it removes tiles.
        /// </summary>
        public void CreateBuildingTiles(GardenBuilding gardenBuilding)
        {
            ClearBuildingTile();

            List<Vector2> tile2DPosList = gardenBuilding.GetTile2DPosList();

            foreach (var pos in tile2DPosList)
            {
                GameObject tileGO = Instantiate(_buildingTilePrefab);
                tileGO.name = "BuildingTile";
                Tile tile = tileGO.GetComponent<Tile>();
                tile.Initialize(gardenBuilding.gardenObjectVO);
                _createTiles.Add(tile);
                tileGO.transform.SetParent(_contentSubGO.transform, false);
                (tileGO.transform as RectTransform).anchoredPosition = pos;
                tileGO.transform.SetSiblingIndex(BUILDING_TILE_INDEX);
                if (gardenBuilding.ableToSet)
                {
                    tileGO.GetComponent<RawImage>().texture = _ableToSetTileTexture;
                }
                else
                {
                    tileGO.GetComponent<RawImage>().texture = _disableToSetTileTexture;
                }
            }
        }

        /// <summary>
        /// Finds the building by reference to the same value object, then moves its tiles and
        /// recolours them. Tiles and positions are paired by list order, matching the order in
        /// which CreateBuildingTiles made them. With no tiles, nothing changes.
        /// </summary>
        public void UpdateBuildingTiles(GardenObjectVO gardenObjectVO)
        {
            GardenBuilding gardenBuilding = _createBuildings.FirstOrDefault((gb) => gb.gardenObjectVO == gardenObjectVO);
            List<Tile> tiles = _createTiles.Where((gb) => gb.gardenObjectVO == gardenBuilding.gardenObjectVO).ToList();
            List<Vector2> poses = gardenBuilding.GetTile2DPosList();
            for (int i = 0; i < tiles.Count; i++)
            {
                (tiles[i].transform as RectTransform).anchoredPosition = poses[i];
                if (gardenBuilding.ableToSet)
                {
                    tiles[i].GetComponent<RawImage>().texture = _ableToSetTileTexture;
                }
                else
                {
                    tiles[i].GetComponent<RawImage>().texture = _disableToSetTileTexture;
                }
            }

        }

        /// <summary>
        /// Removes tiles by name under the content. Destroy takes effect at the end of the frame,
        /// so destroying while iterating the children does not disturb the loop.
        /// </summary>
        public void ClearBuildingTile()
        {
            foreach (Transform transform in _contentSubGO.transform)
            {
                if (transform.gameObject.name == "BuildingTile")
                {
                    Destroy(transform.gameObject);
                }
            }
            _createTiles.Clear();
        }

        /// <summary>
        /// Animates a building onto the grid in at most two passes. On the first pass it is lifted
        /// 2 units above its rounded position and set back down, taking 0.1 s per step.
        /// </summary>
        public void StartSettingMove(GardenBuilding3d gb3d, bool isFirst = true, bool selectAfterAnim = true)
        {
            DisposeTween();

            Vector3 targetPos_1 = Vector3.zero;
            Vector3 toPos = Vector3.zero;
            Vector3 startPos = gb3d.RoundPos();
            if (isFirst)
            {
                targetPos_1 = (startPos + (new Vector3(0f, 2f, 0f)));
                toPos = startPos;
            }
            else
            {
                // Second pass: arcs through the midpoint at height 2 to the nearest free cell
                // found, ending at y 0.5. From (3, 0, 4) to a free (5, 0, 4), the mid point is (4,
                // 2, 4) and the end point is (5, 0.5, 4).
                Vector3 ableToSetPos = GetAbleToSetPos(gb3d.gardenObjectVO, startPos);
                targetPos_1 = new Vector3((ableToSetPos.x + startPos.x) * 0.5f, 2f, (ableToSetPos.z + startPos.z) * 0.5f);
                toPos = new Vector3(ableToSetPos.x, 0.5f, ableToSetPos.z);
            }

            isAnimation = true;
            _currentChain = new GoTweenChain();
            _currentChain.append(gb3d.transform.localPositionTo(
                0.1f, targetPos_1, false));
            _currentChain.append(gb3d.transform.localPositionTo(
                0.1f, toPos, false));
            // If the first pass lands on a blocked spot, the second pass is started; it always
            // passes selectAfterAnim as true. Otherwise a 0.025 s drop to y 0 follows, and only
            // after it completes is isAnimation cleared and the building optionally clicked, which
            // opens its menu.
            _currentChain.setOnCompleteHandler((t) =>
            {
                DisposeTween();
                if(isFirst && !gb3d.AbleToSet())
                {
                    StartSettingMove(gb3d, false, true);
                }
                else
                {
                    GoTween chain = gb3d.transform.localPositionTo(
                        0.025f, new Vector3(toPos.x, 0f, toPos.z), false);
                    chain.play();
                    chain.setOnCompleteHandler((t2) => 
                    {
                        isAnimation = false;
                        if (selectAfterAnim)
                        {
                            OnClickBuilding(gb3d.gb2d);
                        }
                        t2.destroy();
                    });
                }
            });
            _currentChain.play();
        }

        /// <summary>
        /// Also called when the chain completes, so _currentChain is null during the final drop.
        /// That drop tween is not stored; its own handler destroys it.
        /// </summary>
        void DisposeTween()
        {
            if (_currentChain != null)
            {
                _currentChain.destroy();
                _currentChain = null;
            }
        }
        /// <summary>
        /// Tries square rings of growing size i around basePos. In each ring, only offsets where x
        /// or z equals i − 1 are tested. Ring 1 tests basePos itself; ring 2 tests (1, −1), (1, 0),
        /// (1, 1), (−1, 1) and (0, 1). The ring limit is 1 more than the largest distance to x −30
        /// / 24.5 or z −29 / 12.5; for (0, 0, 0) that is 31. If no cell fits, basePos is returned.
        /// </summary>
        Vector3 GetAbleToSetPos(GardenObjectVO vo, Vector3 basePos)
        {
            List<Vector3> usePoses = CurrentUsePoses(vo.type, vo);
            int i = 1;
            int maxRange = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(basePos.x + 30f), Mathf.Abs(basePos.x - 24.5f),
                Mathf.Abs(basePos.z + 29f), Mathf.Abs(basePos.z - 12.5f))) + 1;

            while (i <= maxRange)
            {
                for (int x = (-1)*(i) + 1; x < i; x = x + 1)
                {
                    for (int z = (-1)*(i) + 1; z < i; z = z + 1)
                    {
                        if (!((x == Mathf.Abs((-1) * (i) + 1)) || (z == Mathf.Abs((-1) * (i) + 1))))
                        {
                            continue;
                        }
                        if (AbleToSet(vo, usePoses, basePos + new Vector3(x, 0f, z)))
                        {
                            return basePos + new Vector3(x, 0f, z);
                        }
                    }
                }
                i = i + 1;
            }
            return basePos;
        }

        /// <summary>
        /// Checks every cell of a footprint that is collision.x by collision.y after rounding. Odd
        /// widths give integer offsets (3 → −1, 0, 1); even widths give half offsets (2 → −0.5,
        /// 0.5; 4 → −1.5 … 1.5). Each cell must fall outside alreadyUsePoses, by exact x and z, and
        /// inside the area. A zero-sized footprint returns true.
        /// </summary>
        bool AbleToSet(GardenObjectVO vo, List<Vector3> alreadyUsePoses, Vector3 targetPos)
        {
            var collision = vo.collision;
            int x = Mathf.RoundToInt(collision.x);
            int z = Mathf.RoundToInt(vo.collision.y);
            for (int i = 0; i < x; i = i + 1)
            {
                for (int j = 0; j < z; j = j + 1)
                {
                    float xi = 0f;
                    float zi = 0f;
                    if (x % 2 == 0)
                    {
                        xi = (-(((x - 1) / 2)) - 0.5f + i);
                    }
                    else
                    {
                        xi = -(x / 2) + i;
                    }
                    if (z % 2 == 0)
                    {
                        zi = (-(((z - 1) / 2)) - 0.5f + j);
                    }
                    else
                    {
                        zi = -(z / 2) + j;
                    }

                    Vector3 pos = new Vector3(targetPos.x + xi, targetPos.y, targetPos.z + zi);
                    if (alreadyUsePoses.Exists((a) => (a.x == pos.x) && (a.z == pos.z)))
                    {
                        return false;
                    }

                    if (!AbleToSetArea(pos))
                    {
                        return false;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// The placeable area is the union of three inclusive rectangles and a diagonal band. The
        /// band lies inside x −30..0, z −29..5, where x + z is between −32 and −29. For example,
        /// (−15, y, −15) sums to −30 and is accepted.
        /// </summary>
        bool AbleToSetArea(Vector3 pos)
        {
            if( (-17f <= pos.x && pos.x <= 16f) && 
                (-1f <= pos.z && pos.z <= 12.5))
            {
                return true;
            }
            if ((16f <= pos.x && pos.x <= 24.5) &&
                (-5.5 <= pos.z && pos.z <= 4.5))
            {
                return true;
            }
            if ((-17f <= pos.x && pos.x <= 16f) &&
                (-12f <= pos.z && pos.z <= -5f))
            {
                return true;
            }
            if ((-30f <= pos.x && pos.x <= 0f) &&
                (-29f <= pos.z && pos.z <= 5f))
            {
                var sa = pos.x + pos.z;
                if (-32 <= sa && sa <= -29)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the cells of every created building of the given type, including the building
        /// being placed. It uses the same offset rule as AbleToSet, so the exact float comparisons
        /// there line up. Buildings of other types do not block, and each cell's y is floored.
        /// </summary>
        List<Vector3> CurrentUsePoses(GardenObjectVO.TYPE type, GardenObjectVO vo)
        {
            List<Vector3> poses = new List<Vector3>();
            var gb3ds = _createBuildings.Where(gb => gb.gardenObjectVO.type == type);
            if (gb3ds == null)
            {
                return poses;
            }
            var list = gb3ds.Select(a => a.gb3d).ToList();
            foreach (GardenBuilding3d gb3d in list)
            {
                var collision = gb3d.gardenObjectVO.collision;
                int x = Mathf.RoundToInt(collision.x);
                int z = Mathf.RoundToInt(gb3d.gardenObjectVO.collision.y);
                for (int i = 0; i < x; i = i + 1)
                {
                    for (int j = 0; j < z; j = j + 1)
                    {
                        float xi = 0f;
                        float zi = 0f;
                        if (x % 2 == 0)
                        {
                            xi = (-(((x - 1) / 2)) - 0.5f + i);
                        }
                        else
                        {
                            xi = -(x / 2) + i;
                        }
                        if (z % 2 == 0)
                        {
                            zi = (-(((z - 1) / 2)) - 0.5f + j);
                        }
                        else
                        {
                            zi = -(z / 2) + j;
                        }
                        poses.Add(new Vector3(gb3d.transform.localPosition.x + xi, Mathf.FloorToInt(gb3d.transform.localPosition.y), gb3d.transform.localPosition.z + zi));
                    }
                }
            }

            return poses;
        }

        /// <summary>
        /// Flips the building's inversed flag and refreshes its 2D view. Units are told about its
        /// spots, and the placement tween runs again from its current position, so it may move to a
        /// free cell and be selected afterwards.
        /// </summary>
        void OnClickInverseButton(GardenBuilding gardenBuilding)
        {
            if (isAnimation)
            {
                return;
            }


            _buildingButtonGroup.SetActive(false);
            gardenBuilding.gardenObjectVO.inversed = !gardenBuilding.gardenObjectVO.inversed;
            gardenBuilding.UpdateReverse();
            OnChangeGardenBuilding(gardenBuilding.gb3d);
            StartSettingMove(gardenBuilding.gb3d);
        }

        /// <summary>
        /// Matches by index to remove the value object from App.core and refresh the inventory. It
        /// then destroys both objects and drops the node. Units are notified before
        /// DestroyPlaceSpot, while the building's spot ids can still be looked up.
        /// </summary>
        void OnClickPutOffButton(GardenBuilding gardenBuilding)
        {
            if (isAnimation)
            {
                return;
            }

            var vo =  App.core.gardenObjectVOs.FirstOrDefault(a => a.index == gardenBuilding.gardenObjectVO.index);
            if (vo != null)
            {
                App.core.gardenObjectVOs.Remove(vo);
                _haveBuildingWindow.UpdateScrollView(-1);
            }

            GoNode goNode = _goNodes.FirstOrDefault(node => node._go2d is GardenBuilding && (node._go2d as GardenBuilding).gardenObjectVO.index == gardenBuilding.gardenObjectVO.index);
            if (goNode != null)
            {
                Destroy(goNode._go2dGo);
                Destroy(goNode._go3dGo);
                _goNodes.Remove(goNode);
            }
            OnChangeGardenBuilding(gardenBuilding.gb3d);
            _createBuildings.Remove(gardenBuilding);
            _buildingButtonGroup.SetActive(false);
            DestroyPlaceSpot(gardenBuilding.gardenObjectVO);
        }

        /// <summary>
        /// Collects the ids of spots that belong to this building, matched by value-object index,
        /// and gives the list to every unit.
        /// </summary>
        public void OnChangeGardenBuilding(GardenBuilding3d gb3d)
        {
            List<int> spotids = _usePlaceSpots.Where((node) => node.Value._gb3d.gardenObjectVO.index == gb3d.gardenObjectVO.index).
                Select((node) => node.Value._index).
                ToList();
            foreach (var id in _createUnits)
            {
                id.OnChangeGardenBuilding(spotids);
            }
        }

        /// <summary>
        /// Copies each building's 3D local position into the pos_3d of its value object, matched by
        /// index; value objects with no created object are left unchanged.
        /// </summary>
        public void UpdateGardenBuildingPos()
        {
            for (int i = 0; i < App.core.gardenObjectVOs.Count; i++)
            {
                GoNode goNode = _goNodes.FirstOrDefault(a => 
                    a._go2d is GardenBuilding && (a._go2d as GardenBuilding).gardenObjectVO.index == App.core.gardenObjectVOs[i].index);
                if (goNode != null)
                {
                    var trans = goNode._go3dGo.transform;
                    App.core.gardenObjectVOs[i].pos_3d = new Vector3(trans.localPosition.x, trans.localPosition.y, trans.localPosition.z);
                }
            }
        }

        /// <summary>
        /// Forwards only the unit to the callback from Initialize; haveAp is not passed on.
        /// </summary>
        void OnClickUnit(UnitVO unitVO, int haveAp)
        {
            if (_onClickUnit != null) { _onClickUnit(unitVO); }

        }

        /// <summary>
        /// Returns the nearest other unit within distance, comparing squared lengths (distance 3 →
        /// 9), or null if there is none. On equal distances, the earlier node in _goNodes is kept.
        /// </summary>
        public GardenUnit3d GetNearCharChip3d(GardenUnit3d src, float distance)
        {
            GardenUnit3d retGU3d = null;

            float min = float.MaxValue;
            if (_goNodes.Count(node => node._go2d is GardenUnit) == 0)
            {
                return null;
            }
            var gus = _goNodes.Where((node) => node._go2d is GardenUnit).ToList();
            foreach (GoNode node in gus)
            {
                if ((node._go3d as GardenUnit3d) == src)
                {
                    continue;
                }
                var dis = Vector3.SqrMagnitude(node._go3d.transform.position - src.transform.position);
                if (dis > distance * distance)
                {
                    continue;
                }
                if (dis < min)
                {
                    min = dis;
                    retGU3d = node._go3d as GardenUnit3d;
                }

            }
            return retGU3d;
        }
        /// <summary>
        /// SIT gives one spot at the building's centre. SIT_OPPOSITE and ATTACK give 2x + 2z spots
        /// along the four sides, each facing its own direction; other actions give none. For a 2 ×
        /// 2 footprint, the side spots sit at x −0.25 and 0, z ±0.25, and the reverse arrangement
        /// along the other axis.
        /// </summary>
        public void CreatePlaceSpots(GardenBuilding3d gardenBuilding3d)
        {
            const int step = 1;
            int x;
            int z;
            switch (gardenBuilding3d.gardenObjectVO.action)
            {
                case GardenObjectVO.ACTION.SIT:
                    CreatePlaceSpot(gardenBuilding3d, Vector3.zero);
                    break;
                case GardenObjectVO.ACTION.SIT_OPPOSITE:
                case GardenObjectVO.ACTION.ATTACK:

                    var collision = gardenBuilding3d.gardenObjectVO.collision;
                    x = Mathf.RoundToInt(collision.x);
                    z = Mathf.RoundToInt(gardenBuilding3d.gardenObjectVO.collision.y);
                    for (int i = 0; i < x; i = i + step)
                    {
                        CreatePlaceSpot(gardenBuilding3d, new Vector3((-x * 0.5f + 0.5f + i * 0.5f), 0f, z * 0.5f) * 0.5f, GardenUnit3d.Direction.LEFT_DOWN);
                        CreatePlaceSpot(gardenBuilding3d, new Vector3((-x * 0.5f + 0.5f + i * 0.5f), 0f, -z * 0.5f) * 0.5f, GardenUnit3d.Direction.RIGHT_UP);
                    }
                    for (int i = 0; i < z; i = i + step)
                    {
                        CreatePlaceSpot(gardenBuilding3d, new Vector3(x * 0.5f, 0f, -z * 0.5f + 0.5f + i * 0.5f) * 0.5f, GardenUnit3d.Direction.LEFT_UP);
                        CreatePlaceSpot(gardenBuilding3d, new Vector3(-x * 0.5f, 0f, -z * 0.5f + 0.5f + i * 0.5f) * 0.5f, GardenUnit3d.Direction.RIGHT_DOWN);
                    }
                    break;
            }
        }

        /// <summary>
        /// The spot is parented to the building's 3D object, so it moves with the building. The
        /// same new id keys both dictionaries, and the reservation record starts unused.
        /// </summary>
        public void CreatePlaceSpot(GardenBuilding3d gardenBuilding3d, Vector3 localPos, GardenUnit3d.Direction direction = GardenUnit3d.Direction.NONE)
        {
            var goNode = Instantiate(_gardenPlaceSpotPrefab).transform;
            goNode.SetParent(gardenBuilding3d.transform, false);
            goNode.localPosition = localPos;
            GardenPlaceSpot gardenPlaceSpot = goNode.GetComponent<GardenPlaceSpot>();
            gardenPlaceSpot.direction = direction;

            _placeSpots.Add(_createdSpotsId, gardenPlaceSpot);
            Node node = new Node(_createdSpotsId, gardenBuilding3d);
            _usePlaceSpots.Add(_createdSpotsId, node);
            _createdSpotsId++;
        }

        /// <summary>
        /// Picks a random unused spot other than prevId, marks it used and returns its id, world
        /// position, rotation, direction and owning building. It returns −1 and defaults when no
        /// spot qualifies. A caller hands the id back through ReleasePlaceSpot.
        /// </summary>
        public int ReservePlaceSpot(int prevId, out Vector3 pos, out Quaternion rot, out GardenBuilding3d gardenBuilding3d, out GardenUnit3d.Direction direction)
        {
            if (_usePlaceSpots == null || _usePlaceSpots.Count == 0)
            {
                pos = Vector3.zero;
                rot = Quaternion.identity;
                direction = GardenUnit3d.Direction.NONE;
                gardenBuilding3d = null;
                return -1;
            }

            KeyValuePair<int, Node>[] unuse = _usePlaceSpots.Where((node) => !node.Value._used && 
                node.Value._index != prevId).ToArray();
            if (unuse.Length == 0)
            {
                pos = Vector3.zero;
                rot = Quaternion.identity;
                direction = GardenUnit3d.Direction.NONE;
                gardenBuilding3d = null;
                return -1;
            }
            Debug.Log("Reserved");
            int rnd = UnityEngine.Random.Range(0, unuse.Length);
            int id = unuse[rnd].Value._index;
            pos = _placeSpots[id].transform.position;
            rot = _placeSpots[id].transform.rotation;
            direction = _placeSpots[id].direction;
            gardenBuilding3d = _usePlaceSpots.FirstOrDefault((node) => node.Value._index == id).Value._gb3d;
            unuse[rnd].Value._used = true;
            return id;
        }

        /// <summary>
        /// Ignores −1 and ids that no longer exist, such as those removed by DestroyPlaceSpot.
        /// </summary>
        public void ReleasePlaceSpot(int id)
        {
            if (id == -1 || !_usePlaceSpots.Keys.Contains(id))
            {
                return;
            }
            _usePlaceSpots[id]._used = false;
        }

        /// <summary>
        /// Ids are copied into a list first, so the dictionaries are not changed while they are
        /// being enumerated. Both the spot object and its record are removed.
        /// </summary>
        public void DestroyPlaceSpot(GardenObjectVO gardenObjectVO)
        {
            if (_usePlaceSpots.Count(node => node.Value._gb3d.gardenObjectVO.index == gardenObjectVO.index) == 0)
            {
                return;
            }
            var ids = _usePlaceSpots.Where((node) => node.Value._gb3d.gardenObjectVO.index == gardenObjectVO.index).
                Select((node) => node.Value._index).
                ToList();
            foreach (int id in ids)
            {
                Destroy(_placeSpots[id].gameObject);
                _placeSpots.Remove(id);
                _usePlaceSpots.Remove(id);
            }
        }

        /// <summary>
        /// Always hides the building menu. The building to keep is matched by value-object index
        /// rather than by reference.
        /// </summary>
        public void SetAllBuildingUnSelected(GardenBuilding exceptGardenBuilding = null)
        {
            var gardenBuildingGoNodes = _goNodes.Where((node) => node._go2d is GardenBuilding).ToList();

            _buildingButtonGroup.SetActive(false);
            foreach (GoNode goNode in gardenBuildingGoNodes)
            {
                GardenBuilding gardenBuilding = goNode._go2d as GardenBuilding;
                if (exceptGardenBuilding != null && gardenBuilding.gardenObjectVO.index == exceptGardenBuilding.gardenObjectVO.index)
                {
                    continue;
                }

                gardenBuilding.isSelected = false;
            }
        }

        /// <summary>
        /// Pairs a 2D object with its 3D twin. The GameObjects are cached so both can be destroyed
        /// together; _collider is whatever SphereCollider the 3D object has.
        /// </summary>
        class GoNode
        {

            public GameObject _go2dGo;

            public GameObject _go3dGo;

            public GardenObject _go2d;

            public GardenObject3d _go3d;

            public SphereCollider _collider;

            public GoNode(GardenObject go2d, GardenObject3d go3d)
            {
                _go2d = go2d;
                _go3d = go3d;
                _go2dGo = _go2d.gameObject;
                _go3dGo = _go3d.gameObject;
                _collider = _go3dGo.GetComponent<SphereCollider>();
            }
        }

        /// <summary>
        /// Reservation record for one place spot; _index equals its key in _usePlaceSpots and
        /// _placeSpots.
        /// </summary>
        class Node
        {
            public int _index;

            public bool _used;

            public GardenBuilding3d _gb3d;

            public Node(int index, GardenBuilding3d gardenBuilding3d)
            {
                _index = index;
                _gb3d = gardenBuilding3d;
            }
        }
        #endregion

        /// <summary>
        /// Negates the content's anchored position to give the content point at the view centre;
        /// the zoom scale is not taken into account.
        /// </summary>
        Vector2 GetLocalPosFromScreenCenterPos()
        {
            return -1f * _contentRT.anchoredPosition;
        }

        public void StopBGLerp()
        {
            _enableBGLerp = false;
        }

        public void CloseHaveBuildingWindow()
        {
            _haveBuildingWindow.CloseTween();
        }

    }
}
