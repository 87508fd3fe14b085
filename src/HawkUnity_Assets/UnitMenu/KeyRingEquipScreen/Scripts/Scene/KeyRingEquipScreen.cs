/*
 * Builds the row of equip slots for one unit. The player's key rings are filtered to those on the
 * unit and placed into a fixed list of MAX_EQUIP_KEYRING_NUM entries by their position, with null
 * meaning an empty slot. The slot items are then destroyed and recreated. Clicking a slot opens
 * KeyRingScreen for that position, and KeyRingScreen later calls Initialize here to rebuild.
 * Unequipping goes through the proxy and also rebuilds via Initialize. Awake shows a modal image
 * found by name, and OnDestroy hides it again.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.UnitMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class KeyRingEquipScreen : ScreenBase
    {
        /// <summary>
        /// Number of slots built per unit; slot positions must fall in 0 to this value minus 1.
        /// </summary>
        public static int MAX_EQUIP_KEYRING_NUM = 4;
        [SerializeField] GameObject _keyRingPrefab;
        [SerializeField] GameObject _keyRingList;
        UnitVO _unitVO;
        private List<KeyRingVO> _keyRingEquips = new List<KeyRingVO>();
        private List<KeyRingVO> _keyRingVOs;
        private Transform _keyRingEquipScreenModal;
        /// <summary>
        /// Kept across calls, because Initialize only replaces it when a non-null callback is
        /// passed.
        /// </summary>
        private System.Action<UnitVO> _callback = null;
        [SerializeField]
        GameObject _keyRingScreenPrefab;
        /// <summary>
        /// Passed to each slot so only a just-equipped ring animates; it goes back to -1 whenever
        /// Initialize is called without it.
        /// </summary>
        private int _equipedKeyRingId = -1;
        private void Awake()
        {
            // Only the "Image" child of the named modal object is toggled.
            var equipScreenModal = GameObject.Find("KeyRingEquipScreenModal");
            if (equipScreenModal != null)
                _keyRingEquipScreenModal = equipScreenModal.transform.Find("Image");
            if (_keyRingEquipScreenModal != null)
                _keyRingEquipScreenModal.gameObject.SetActive(true);
        }
        private void OnDestroy()
        {
            if (_keyRingEquipScreenModal != null)
                _keyRingEquipScreenModal.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds everything and then invokes the stored callback, even when this call passed
        /// none.
        /// </summary>
        public void Initialize(UnitVO unitVO, List<KeyRingVO> keyRingVOs, int equipedKeyRingId = -1, System.Action<UnitVO> callback = null)
        {
            if (callback != null)
                _callback = callback;
            _equipedKeyRingId = equipedKeyRingId;
            _unitVO = unitVO;
            _keyRingVOs = keyRingVOs;
            CreateKeyRingEquips();
            CreateKeyRingEquipsList();
            if (_callback != null)
                _callback(unitVO);
        }

        public void OnClickUnitsListItem(UnitVO unitVO)
        {
            _unitVO = unitVO;
            CreateKeyRingEquips();
            CreateKeyRingEquipsList();
        }

        void CreateKeyRingEquips()
        {
            // Reads _keyRingVOs, so Initialize must run before OnClickUnitsListItem.
            var unitKeyRingVOs = _keyRingVOs.FindAll(x => x.unit_id == _unitVO.id);
            _keyRingEquips.Clear();
            // Refills with nulls so every slot starts empty before rings are placed.
            for (var i = 0; MAX_EQUIP_KEYRING_NUM > i; i++)
            {
                _keyRingEquips.Add(null);
            }
            foreach (var itemKeyRingVO in unitKeyRingVOs)
            {
                // Position is used directly as the index, so a position of MAX_EQUIP_KEYRING_NUM
                // or more throws.
                _keyRingEquips[itemKeyRingVO.position] = itemKeyRingVO;
            }
        }

        void CreateKeyRingEquipsList()
        {
            foreach (Transform child in _keyRingList.transform)
            {
                // Destroy is deferred by Unity, so destroying children inside this loop does not
                // disturb the iteration.
                Destroy(child.gameObject);
            }
            var i = 0;
            foreach (var itemKeyRingVO in _keyRingEquips)
            {
                var keyRingEquipListItem_go = Instantiate(_keyRingPrefab) as GameObject;
                var keyRingEquipListItem = keyRingEquipListItem_go.GetComponent<KeyRingEquipListItem>();
                // Both listeners are attached to every item, but only the panel Initialize makes
                // visible can be clicked.
                AddOnClickInstallIcon(keyRingEquipListItem, i);
                if (itemKeyRingVO != null)
                    AddOnClickUnEquipButton(keyRingEquipListItem, itemKeyRingVO.id);
                // A slot is locked when its index is at or above the unit's max_key_ring_count.
                // For example, with a max of 2, slots 2 and 3 are locked.
                keyRingEquipListItem.Initialize(itemKeyRingVO, _unitVO.max_key_ring_count <= i, i, _equipedKeyRingId);
                keyRingEquipListItem.transform.SetParent(_keyRingList.transform, false);
                i += 1;
            }
        }
        private void AddOnClickInstallIcon(KeyRingEquipListItem keyRingEquipListItem, int i)
        {
            // i is captured per item and _keyRingEquips[i] is read at click time, so the ring
            // passed is whatever that slot holds when clicked.
            keyRingEquipListItem._keyRingImage.GetComponent<Button>().onClick.AddListener(() => OnClickKeyRingListItem(i, _keyRingEquips[i]));
            keyRingEquipListItem._install.GetComponent<Button>().onClick.AddListener(() => OnClickKeyRingListItem(i));
        }
        private void AddOnClickUnEquipButton(KeyRingEquipListItem keyRingEquipListItem, int keyRing_id)
        {
            keyRingEquipListItem._unEquipButton.GetComponent<Button>().onClick.AddListener(() => OnClickUnEquipButton(_unitVO.id, keyRing_id));
        }
        /// <summary>
        /// After unequipping, the rebuild passes no ring id, so no slot animates.
        /// </summary>
        public void OnClickUnEquipButton(int unit_id, int keyRing_id)
        {
            App.proxy.keyRingProxy.UnEquipKeyRing(unit_id, keyRing_id, () =>
            {
                Initialize(_unitVO, App.core.playerVO.keyRings);
            });
        }

        public void OnClickKeyRingListItem(int position, KeyRingVO keyRingVO = null)
        {
            var keyRingScreen_go = Instantiate(_keyRingScreenPrefab) as GameObject;
            var keyRingScreen = keyRingScreen_go.GetComponent<KeyRingScreen>();
            // Passes itself so KeyRingScreen can call Initialize after equipping.
            keyRingScreen.Initialize(_unitVO, position, GetComponent<KeyRingEquipScreen>(), keyRingVO);
            ScreenManager.Open(keyRingScreen);
        }
    }
}
