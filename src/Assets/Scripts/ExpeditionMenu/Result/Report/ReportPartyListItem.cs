/*
 * Fills one party card in the battle report. It creates one unit row per entry, shows player info
 * only for raids and picks the frame and background sprites by party index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.ExpeditionMenu.Result
{
    public class ReportPartyListItem : MonoBehaviour
    {
        [SerializeField]
        Image _frameImage;
        [SerializeField]
        Image _backImage;
        [SerializeField]
        GameObject _reportUnitListItemPrefab;
        [SerializeField]
        Transform _reportUnitList;
        [SerializeField]
        GameObject _userInfoGO;
        [SerializeField]
        ProfileFaceIcon _faceIcon;
        [SerializeField]
        Text _userName;
        [SerializeField]
        Text _userRank;

        /// <summary>
        /// index selects entries in partyFrame and partyBG and must lie within both arrays;
        /// battlePartyVO is read only when isRaid is true.
        /// </summary>
        public void Initialize(List<ReportUnitListItem.ReportUnitListItemVO> reportUnitListItemVOList, int index, BattlePartyVO battlePartyVO, bool isRaid)
        {
            if (isRaid)
            {
                _faceIcon.SetUnitFaceIcon(battlePartyVO.favorite_appearance_code);
                _userRank.text = battlePartyVO.player_rank.ToString();
                _userName.text = battlePartyVO.player_name.ToString();
            }
			// Outside raids the player info block is hidden and its fields keep whatever they held
			// before.
			_userInfoGO.SetActive(isRaid);

            foreach (var vo in reportUnitListItemVOList)
            {
                // Rows are appended under _reportUnitList in list order; existing children are not
                // cleared, so a second call adds a second set of rows.
                var reportUnitListItem = Instantiate(_reportUnitListItemPrefab).GetComponent<ReportUnitListItem>();
                reportUnitListItem.transform.SetParent(_reportUnitList, false);
                reportUnitListItem.Initialize(vo);
            }

            _frameImage.sprite = SceneLoader.Instance.uiAssets.partyFrame[index];
            _backImage.sprite = SceneLoader.Instance.uiAssets.partyBG[index];
        }
    }
}
