/*
 * Fills a screen with a raid boss's details and its reward drops for one difficulty. Initialize
 * sets the name, tribe, required AP and difficulty icon, then looks up the enemy group for that
 * difficulty. Its drops are split by drop_type into organizer and participant lists, with
 * duplicate item codes merged. Each list is sorted by item_code in descending order and gets one
 * DropListItem per entry. The next button returns the stored boss and difficulty to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using JetBrains.Annotations;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {
public class RaidBossRewardScreen : ScreenBase {

    [SerializeField]
    private Text _bossNameText;
    [SerializeField]
    private Text _tribeText;
    [SerializeField]
    private Text _requireAPText;
    [SerializeField]
    private RawImage _difficulutyImage;
    [SerializeField]
    private EnemyUnitAssignment _enemyUnitAssignment;
    [SerializeField]
    private EnemyUnitIcon _enemyBossIcon;
    [SerializeField]
    private Material _alphaMaterial;
    [SerializeField]
    private Material _textAlphaMaterial;

    [SerializeField]
    private GameObject _dropListItem;
    [SerializeField]
    private Transform _organizerDropListParent;
    [SerializeField]
    private Transform _participantDropListParent;

    private int _difficulty;
    private EnemyPopVO _enemyPopVO;
    /// <summary>
    /// Stored by Initialize and called only by OnClickNextButton.
    /// </summary>
    private Action<EnemyPopVO, int> _onClickNextButtonCallBack;

    public void Initialize(EnemyPopVO enemyPopVO, int difficulty, Action<EnemyPopVO, int> onClickNextButtonCallBack) {
        _difficulty = difficulty;
        _enemyPopVO = enemyPopVO;
        _onClickNextButtonCallBack = onClickNextButtonCallBack;
        // Group codes in difficulty order, so difficulty is 1-based: 1 selects easy and 5 selects
        // super_hard via the index difficulty − 1 below. Any other value throws
        // ArgumentOutOfRangeException.
        List<int> enemyGroupIds = new List<int>()
            {_enemyPopVO.easy_enemy_group_code, _enemyPopVO.normal_enemy_group_code, _enemyPopVO.hard_enemy_group_code, _enemyPopVO.very_hard_enemy_group_code, _enemyPopVO.super_hard_enemy_group_code};
        _enemyUnitAssignment.SetData(_enemyPopVO.enemyUnitMaster);
        _bossNameText.text = _enemyPopVO.enemyUnitMaster.name;
        _tribeText.text = "種族：" + GameInfoVO.TRIBE_KIND_LABEL[_enemyPopVO.enemyUnitMaster.tribe_kind];
        _requireAPText.text = _enemyPopVO.required_ap.ToString();
        // Unlike the group lookup, the icon array is indexed by difficulty itself, not difficulty
        // − 1.
        _difficulutyImage.texture = SceneLoader.Instance.uiAssets._raidDifficultyIcons[_difficulty];
        _enemyBossIcon.Initialize(_enemyPopVO.enemyUnitMaster);
        EnemyGroupMasterVO rewardData = App.core.enemyGroupMasterVOs[enemyGroupIds[_difficulty - 1]];
        List<DropItem> organizerDropList = new List<DropItem>();
        List<DropItem> participantDropList = new List<DropItem>();
        // Drops with drop_type 0 go to the organizer list and all others to the participant list.
        // isSame stays true only when no entry with that item_code exists yet. A match is replaced
        // only if the new drop_ratio is higher. Example: (code 10, ratio 5), (10, 20), (7, 1) give
        // [(10, 20), (7, 1)]; an equal ratio keeps the first.
        foreach (DropItem dropItem in rewardData.drop_item_array) {
            if (dropItem.drop_type == 0) {
                bool isSame = true;
                for (int i = 0; i < organizerDropList.Count; i++) {
                    var organizerItem = organizerDropList[i];
                    if (organizerItem.item_code == dropItem.item_code) {
                        if (organizerItem.drop_ratio < dropItem.drop_ratio) {
                            organizerDropList[i] = dropItem;
                        }
                        isSame = false;
                    }
                }
                if (isSame) {
                    organizerDropList.Add(dropItem);
                }
            } else {
                bool isSame = true;
                for (int i = 0; i < participantDropList.Count; i++) {
                    var participantItem = participantDropList[i];
                    if (participantItem.item_code == dropItem.item_code) {
                        if (participantItem.drop_ratio < dropItem.drop_ratio) {
                            participantDropList[i] = dropItem;
                        }
                        isSame = false;
                    }
                }
                if (isSame) {
                    participantDropList.Add(dropItem);
                }
            }
        }
        // b − a orders by descending item_code, so the list above stays [(10, …), (7, …)].
        organizerDropList.Sort((DropItem a, DropItem b) => { return b.item_code - a.item_code; });
        foreach (DropItem dropItem in organizerDropList) {
            Transform dropListItem = Instantiate(_dropListItem).transform;
            dropListItem.GetComponent<DropListItem>().Initialize(dropItem, _alphaMaterial, _textAlphaMaterial);
            // SetParent with false keeps the prefab's local position and scale inside the layout
            // parent.
            dropListItem.SetParent(_organizerDropListParent, false);
        }
        participantDropList.Sort((DropItem a, DropItem b) => { return b.item_code - a.item_code; });
        foreach (DropItem dropItem in participantDropList) {
            Transform dropListItem = Instantiate(_dropListItem).transform;
            dropListItem.GetComponent<DropListItem>().Initialize(dropItem, _alphaMaterial, _textAlphaMaterial);
            dropListItem.SetParent(_participantDropListParent, false);
        }
    }

    public void OnClickNextButton() {
        // Hands back the exact boss and difficulty given to Initialize.
        _onClickNextButtonCallBack(_enemyPopVO, _difficulty);
    }
}
}
