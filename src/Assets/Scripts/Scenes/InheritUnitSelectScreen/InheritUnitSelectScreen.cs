/*
 * Lets the player choose, for each of three rarity slots, one unit built from the job codes in an
 * inheritor VO, then passes the choices to an inherit confirm window. Initialize must run first:
 * it stores the VO, hides the overlay's content list buttons, builds the candidate units and wires
 * each slot button to rebuild the list for its rarity. Clicking a list item shows that unit's
 * details, starts loading its face image, records it as the choice for its rarity and updates the
 * selection frames and slot icon. The decide button hands the inherit code and the chosen units to
 * the confirm window, whose callback closes this screen. Dispose drops any pending face load and
 * shows the overlay buttons again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
    // 移し代選択時の継承後のユニット選択画面
    public class InheritUnitSelectScreen : ScreenBase
    {
        /// <summary>
        /// List view that is refilled on every slot tap, each time with only the units of the
        /// tapped rarity.
        /// </summary>
        [SerializeField] private Scenes.UnitMenu.UnitsList.UnitsListScrollView _unitsListScrollView;
        /// <summary>
        /// Holds the slot objects "Unit1" to "Unit3"; the click wiring and SetSelectUnit both find
        /// them by "Unit" plus the rarity, so these names must match the rarity values.
        /// </summary>
        [SerializeField] private GameObject _selectUnitGroupGO;
        [SerializeField] private GameObject _unitInfoGO;
        /// <summary>
        /// A fresh instance of this prefab is made on every decide click.
        /// </summary>
        [SerializeField] private GameObject _inheritConfirmWindowPrefab;

        /// <summary>
        /// Shown in place of the list when the tapped rarity has no candidates.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text		_text;


		/// <summary>
		/// Parent of the loaded face image; its children are destroyed before each new load.
		/// </summary>
		[SerializeField]
        private CutInOut _faceSceneCutin;

        /// <summary>
        /// Keyed by rarity, so it holds at most one chosen unit per slot and a later pick of the
        /// same rarity replaces the earlier one.
        /// </summary>
        private Dictionary<int, UnitVO> _selectUnits = new Dictionary<int, UnitVO>();

        /// <summary>
        /// Set by Initialize; every other method reads it, so Initialize must come first.
        /// </summary>
        private UtsushiyoInheritorVO _utsushiyoInheritorVO;
        /// <summary>
        /// Candidates built only from master data in InitUnitVOs; the list is appended to, never
        /// cleared.
        /// </summary>
        private List<UnitVO> _unitVOs = new List<UnitVO>();

        /// <summary>
        /// The last unit clicked in any slot; a list rebuild flags only this one instance as
        /// selected.
        /// </summary>
        private UnitVO _currentSelectUnitVO;
        /// <summary>
        /// Handle of the face image load in progress; it is disposed before the next load starts
        /// and when the screen is disposed.
        /// </summary>
        private IDisposable _faceSceneLoadSubscription;

        /// <summary>
        /// Returns false unconditionally for this screen.
        /// </summary>
        public override bool tapModalToClose
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Call once, right after instantiating the prefab; a second call would add a second
        /// listener to each slot button and append a second copy of every candidate.
        /// </summary>
        public void Initialize(UtsushiyoInheritorVO utsushiyoInheritorVO)
        {
            _utsushiyoInheritorVO = utsushiyoInheritorVO;

            // Paired with ShowContentListButotns in Dispose.
            SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().HideContentListButotns();
            // 式姫VO生成
            InitUnitVOs();

            // それぞれの合成箱にイベントを登録
            for (int i = 1; i <= 3; i++)
            {
                // A C# for loop shares one variable across iterations, so without this copy all
                // three lambdas would read i after the loop ends, which is 4.
                int rarity = i; // ローカル変数にキャプチャさせる
                Button button = _selectUnitGroupGO.FindDeep("Unit" + i).GetComponent<Button>();
                button.onClick.AddListener(() => UpdateUnitList(rarity));
            }
        }

        /// <summary>
        /// Builds one UnitVO per job code, in the VO's order, so a repeated code gives a repeated
        /// candidate. Rarity is set to the master's first rarity, and UpdateUnitList filters on
        /// that, so a unit is offered only in the slot whose number equals its first rarity.
        /// </summary>
        private void InitUnitVOs()
        {
            foreach (int jobCode in _utsushiyoInheritorVO.job_codes)
            {
                UnitVO vo = new UnitVO();
                JobMasterVO masterVO = App.core.jobMasters[jobCode];
                vo.shikihime_code = masterVO.shikihime_code;
                vo.rarity = vo.shikihime_master.first_rarity;
                vo.appearance_code = vo.shikihime_master.appearance_code;
                vo.job_kind = masterVO.kind;
                vo.attribute_kind = masterVO.attribute_kind;
                _unitVOs.Add(vo);
            }
        }

        /// <summary>
        /// Makes one list item per candidate whose rarity equals the argument; for candidates of
        /// rarity 1, 2 and 2, tapping slot 2 lists two items. An empty result hides the list
        /// content behind the "no shikihime held" message.
        /// </summary>
        private void UpdateUnitList(int rarity)
        {
            List<Scenes.UnitMenu.UnitsList.UnitsListItemVO> unitsListItemVOs = new List<Scenes.UnitMenu.UnitsList.UnitsListItemVO>();
            foreach (UnitVO unitVO in _unitVOs.Where(a => a.rarity == rarity))
            {
                Scenes.UnitMenu.UnitsList.UnitsListItemVO vo = new Scenes.UnitMenu.UnitsList.UnitsListItemVO();

                vo.unitVO = unitVO;
                vo.onClick = OnClickUnitsListItem;
                // Compares by reference, which works because both sides come from the same
                // _unitVOs instances.
                vo.isSelected = unitVO == _currentSelectUnitVO;
                vo.onSelected = (GameObject go) => SetSelectFrame(go, true);
                unitsListItemVOs.Add(vo);
            }

            if (unitsListItemVOs.Count > 0)
            {
				_text.gameObject.SetActive(false);
            }
            else
            {
				_text.gameObject.SetActive(true);
				_text.text = "対象となる式姫を所持していません。";
            }

			// Every tap replaces the list contents, even when the same slot is tapped again.
			_unitsListScrollView.Init(unitsListItemVOs, true);
        }

        /// <summary>
        /// Fills the name, ruby and description texts, removes the previous face, then loads the
        /// new face asynchronously. When the asset arrives, the container is placed at (-700, -30)
        /// and faded in toward that position plus 700 to the right, (0, -30), with 0.3 as the first
        /// argument.
        /// </summary>
        private void UpdateUnitInfo(UnitVO unitVO)
        {
            _unitInfoGO.FindDeep("Name").GetComponent<Text>().text = unitVO.shikihime_master.name;
            _unitInfoGO.FindDeep("Ruby").GetComponent<Text>().text = unitVO.shikihime_master.ruby;
            _unitInfoGO.FindDeep("Description").GetComponent<Text>().text = unitVO.shikihime_master.full_description;

            // 前のキャラの描画物が残っていたら消す
            DisposeSubscription();
            // Unity's Destroy is deferred to the end of the frame, so the child list is not
            // changed while it is being looped over.
            foreach (Transform trans in _faceSceneCutin.transform)
            {
                Destroy(trans.gameObject);
            }

            // The handle is kept so the next selection or Dispose can dispose it.
            _faceSceneLoadSubscription = SceneLoader.Instance.LoadAssetBundleAsync(unitVO.face_scene_image_path, asset =>
            {
                // The loaded asset must be a GameObject prefab, or this cast throws.
                GameObject instance = UnityEngine.Object.Instantiate((GameObject)asset);
                instance.transform.SetParent(_faceSceneCutin.transform, false);
                _faceSceneCutin.transform.GetRectTransform().anchoredPosition = Vector2.up * -30 + Vector2.left * 700;
                _faceSceneCutin.StartFadeIn(0.3f, _faceSceneCutin.transform.GetRectTransform().anchoredPosition + Vector2.right * 700, true);
            });
        }

        /// <summary>
        /// Finds the slot by the unit's rarity, hides its "please select" background and shows the
        /// unit's face icon there.
        /// </summary>
        private void SetSelectUnit(UnitVO unitVO)
        {
            GameObject go = _selectUnitGroupGO.FindDeep("Unit" + unitVO.rarity);
            // 「選択してください」の背景
            go.FindDeep("NoSelect", true).SetActive(false);
            // 式姫のアイコン
            Scenes.Shared.UnitFaceIcon icon = go.FindDeep("UnitFaceIcon", true).GetComponent<Scenes.Shared.UnitFaceIcon>();
            icon.gameObject.SetActive(true);
            icon.Initialize(unitVO, 0, null, null);
        }

        // ユニットリストとユニットアイコンの選択枠
        private void SetSelectFrame(GameObject go, bool active)
        {
            // Used both for list items, through onSelected, and for the frame loop in
            // OnClickUnitsListItem.
            go.FindDeep("SelectUnitFrame", true).SetActive(active);
        }

        //--------------------- Events ---------------------

        // ユニットリストのユニットアイコンクリック時
        private void OnClickUnitsListItem(UnitVO vo)
        {
            // ユニット情報更新
            UpdateUnitInfo(vo);

            // メモリ上に選択した式姫を保存する
            if (_selectUnits.Keys.Contains(vo.rarity))
            {
                // Dictionary.Add throws on a duplicate key, so the old choice for this rarity is
                // removed first.
                _selectUnits.Remove(vo.rarity);
            }
            _selectUnits.Add(vo.rarity, vo);

            // ユニットリストの更新
            _unitsListScrollView.UpdateTableDataIsSelected(vo);

            // Turns on the frame only for the child whose unitVO is the clicked instance; each
            // child under "Content" must carry a UnitsListItem, or GetComponent returns null here.
            foreach (Transform trans in _unitsListScrollView.FindDeep("Content").transform)
            {
                SetSelectFrame(trans.gameObject, trans.GetComponent<Scenes.UnitMenu.UnitsList.UnitsListItem>().unitVO == vo);
            }
            SetSelectUnit(vo);

            // Set last, so the next rebuild of a list flags this unit as selected.
            _currentSelectUnitVO = vo;
        }

        // ユニット作成ボタンクリック時
        public void OnClickDecideButton()
        {
            // 確定ダイアログ遷移
            GameObject go = UnityEngine.Object.Instantiate(_inheritConfirmWindowPrefab);

            InheritConfirmWindow window = go.GetComponent<InheritConfirmWindow>();
            // ToList copies the current choices, from zero to three units, one per rarity; the
            // callback closes this screen once the confirm window reports completion.
            window.Initialize(_utsushiyoInheritorVO.inherit_code, _selectUnits.Values.ToList(), () =>
            {
                Close();
            });
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// Nulls the field after disposing it, so calling this again does nothing.
        /// </summary>
        private void DisposeSubscription()
        {
            if (_faceSceneLoadSubscription != null)
            {
                _faceSceneLoadSubscription.Dispose();
                _faceSceneLoadSubscription = null;
            }
        }

        /// <summary>
        /// Drops the pending face load and restores the overlay buttons before the base cleanup
        /// runs.
        /// </summary>
        protected override void Dispose()
        {
            DisposeSubscription();
            SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().ShowContentListButotns();
            base.Dispose();
        }
    }
}
