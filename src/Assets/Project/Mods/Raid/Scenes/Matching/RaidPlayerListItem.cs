/*
 * Draws one row of the raid player list: a face icon at size 110 for each party unit, the player's
 * name and rank, and background and frame sprites picked by party order. The row keeps the player
 * and order for callers to read back.
 */
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching
{
    public class RaidPlayerListItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _unitFaceIconPrefab;
        [SerializeField]
        private Transform _unitFaceIconParent;
        [SerializeField]
        private Image _bgImage;
        [SerializeField]
        private Image _frameImage;
        [SerializeField]
        private Text _playerNameText;
        [SerializeField]
        private Text _playerRankText;

        private int _partyOrder;
        public int partyOrder { get { return _partyOrder; } }

        private PlayerVO _playerVO;
        public PlayerVO playerVO { get { return _playerVO; } }

        /// <summary>
        /// partyOrder is used as an index into both uiAssets.partyBG and uiAssets.partyFrame, so it
        /// must be valid for each. Icons are appended under _unitFaceIconParent without clearing
        /// any that are already there.
        /// </summary>
        public void Initialize(RaidPlayerVO raidPlayerVO, int partyOrder)
        {
            // ユニットのフェイスアイコン
            foreach (var unitVO in raidPlayerVO.partyUnitVOs)
            {
                var unitFaceIcon = Instantiate(_unitFaceIconPrefab).GetComponent<UnitFaceIcon>();
                unitFaceIcon.Initialize(unitVO);
                unitFaceIcon.SetSize(110);
                unitFaceIcon.transform.SetParent(_unitFaceIconParent, false);
            }

            _playerVO = raidPlayerVO.playerVO;
            _partyOrder = partyOrder;
            _playerNameText.text = raidPlayerVO.playerVO.name;
            _playerRankText.text = raidPlayerVO.playerVO.rank.ToString();
            _bgImage.sprite = Jalriren.Core.SceneLoader.Instance.uiAssets.partyBG[partyOrder];
            _frameImage.sprite = Jalriren.Core.SceneLoader.Instance.uiAssets.partyFrame[partyOrder];
        }
    }
}
