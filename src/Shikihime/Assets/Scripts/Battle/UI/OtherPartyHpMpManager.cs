/*
 * Shows summary panels for up to two other players in the battle HUD. InitOtherPartyInfo picks a
 * panel by side, records it under the player id and writes the rank and name. It then fills the
 * HP/MP gauges and favourite-unit icon through UpdateOtherPartyInfo, which finds the panel again
 * through that id map. Dispose empties the map and hides both panels.
 */
using Jalriren.Battle.Unit;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class OtherPartyHpMpManager : MonoBehaviour
    {
        private Dictionary<int, GameObject> _playeridToGameObjectDic = new Dictionary<int, GameObject>();

        [SerializeField]
        private GameObject _otherParty1GO;

        [SerializeField]
        private GameObject _otherParty2GO;

        /// <summary>
        /// 結成したばかりの時。
        /// </summary>
        /// <param name="infoList"></param>
        /// <param name="playerName"></param>
        public void InitOtherPartyInfo(bool right, List<PlayerBattleUnitInfo> infoList, int playerId, string playerName, int playerRank, int favoriteAppearanceCode)
        {

            GameObject otherPartyGO = null;
            if (right)
                otherPartyGO = _otherParty1GO;
            else
                otherPartyGO = _otherParty2GO;

            otherPartyGO.SetActive(true);

            // Only the first panel registered for a player id is kept. A later call with the same
            // id but the other side activates and labels the new panel, while the gauges still go
            // to the first one.
            if (!_playeridToGameObjectDic.Keys.Contains(playerId))
                _playeridToGameObjectDic.Add(playerId, otherPartyGO);

            otherPartyGO.FindDeep("RankText").GetComponent<Text>().text = "Rank" + playerRank;
            otherPartyGO.FindDeep("NameText").GetComponent<Text>().text = playerName;

            UpdateOtherPartyInfo(infoList, playerId, favoriteAppearanceCode);
        }

        /// <summary>
        /// パーティーの情報更新
        /// </summary>
        private void UpdateOtherPartyInfo(List<PlayerBattleUnitInfo> infoList,int playerId,int favoriteAppearanceCode)
        {
            // Returns quietly for a player id that was never initialised.
            if (!_playeridToGameObjectDic.Keys.Contains(playerId))
                return;

            GameObject otherPartyGO = _playeridToGameObjectDic[playerId];

            // The gauges show the party total, not an average of ratios: units at 50/100 and 30/60
            // give 80/160 = 0.5. An empty list gives 0/0, which is NaN.
            float hp = (float)infoList.Sum(vo => vo.real_hp) / (float)infoList.Sum(vo => vo.max_hp);
            float mp = (float)infoList.Sum(vo => vo.real_mp) / (float)infoList.Sum(vo => vo.max_mp);

            otherPartyGO.FindDeep("HpGauge").FindDeep("Image").GetComponent<Image>().fillAmount = hp;
            otherPartyGO.FindDeep("MpGauge").FindDeep("Image").GetComponent<Image>().fillAmount = mp;

            RawImage faceImage = otherPartyGO.FindDeep("FavoriteUnitFaceIcon").FindDeep("UnitIcon").GetComponent<RawImage>();
            // The icon and its mask material are built only once. A panel that already has a
            // texture keeps it even if favoriteAppearanceCode changes.
            if (faceImage.texture == null)
            {
                string imageName = UnitVO.GetImageNameFromAppearanceCode(favoriteAppearanceCode);
                Texture2D faceIconTexture = BattleAssets.Instance.GetAsset<Texture2D>(AssetBundlePaths.face_icon_path + imageName);
                Texture2D faceIconMaskTexture = BattleAssets.Instance.GetAsset<Texture2D>(AssetBundlePaths.face_icon_mask_path + imageName);
                string materialPath = "UI/GradiateMask";
                Shader shader = Shader.Find(materialPath);
                Material material = new Material(shader);
                material.SetTexture("_MaskTex", faceIconMaskTexture);
                faceImage.texture = faceIconTexture;
                faceImage.material = material;
            }
        }

        public void Dispose()
        {
            _playeridToGameObjectDic.Clear();

            _otherParty1GO.SetActive(false);
            _otherParty2GO.SetActive(false);
        }
    }
}
