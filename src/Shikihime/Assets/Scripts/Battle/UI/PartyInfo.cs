/*
 * Builds and refreshes one row of the party list: player name, a face per unit and an in-battle
 * marker. Initialize pairs child objects named "Face" with PartyInfoFace entries by index and
 * binds each pair to a unit. It also colours the name for the player's own party and applies the
 * in-battle look. UpdatePartyInfo reapplies that look only when the party's InBattle state has
 * changed.
 */
using Jalriren.Battle.BattleInfo;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class PartyInfo : MonoBehaviour
    {
        public Text playerNameText;

        public BattlePartyVO battlePartyVO { get; private set; }

        public List<PartyInfoFace> _faceList;

        public GameObject inBattleIcon;
        public GameObject inBattleFrame;

        private bool bInBattle = false;

        public void Initialize(BattlePartyVO a_battlePartyVO)
        {
            this.battlePartyVO = a_battlePartyVO;

            List<GameObject> faceGOList = new List<GameObject>();
            // GetComponentsInChildren also returns this object's own Transform and, by default,
            // skips inactive children. So only active "Face" objects are collected, in hierarchy
            // order.
            foreach(Transform t in base.GetComponentsInChildren<Transform>())
            {
                if(t.gameObject.name == "Face")
                {
                    faceGOList.Add(t.gameObject);
                    t.gameObject.SetActive(false);
                }
            }

            for(int i=0; i<battlePartyVO.unitVOs.Count;++i)
            {
                var unitvo = battlePartyVO.unitVOs[i];
                // A unit is bound only when both an i-th "Face" object and a non-null i-th
                // _faceList entry exist. Extra units are skipped and their faces stay hidden.
                if(i > faceGOList.Count - 1)
                {
                    continue;
                }
                if (_faceList == null)
                {
                    continue;
                }
                if(i > _faceList.Count - 1)
                {
                    continue;
                }
                PartyInfoFace f = _faceList[i];
                if(f == null)
                {
                    continue;
                }
                f.Init(faceGOList[i], this, unitvo);
                faceGOList[i].SetActive(true);
            }

            playerNameText.text = a_battlePartyVO.player_name;
            // Relies on FindMyParty returning a party; the same comparison decides frame tinting
            // below.
            if (battlePartyVO.player_id == BattlePartyVO.FindMyParty().player_id)
            {
                playerNameText.color = Utils.ConvertHexToColor(0xFFEA00FFu);
            }
            bInBattle = battlePartyVO.InBattle();

            ChangePartyInfoFrameColor(bInBattle);
        }

        public void UpdatePartyInfo()
        {
            // Because the state is a bool, !bInBattle is exactly the new InBattle value, and
            // ChangePartyInfoFrameColor stores it back into bInBattle.
            if(this.bInBattle != this.battlePartyVO.InBattle())
            {
                ChangePartyInfoFrameColor(!bInBattle);
            }
        }

        private void ChangePartyInfoFrameColor(bool in_battle)
        {
            var IMG = base.GetComponent<Image>();
            // 自分以外の場合
            if (battlePartyVO.player_id != BattlePartyVO.FindMyParty().player_id)
            {

                // 戦闘中の場合
                if (in_battle)
                {
                    IMG.color = Utils.ConvertHexToColor(0xBC7957FFu);
                }
                else
                {
                    IMG.color = Utils.ConvertHexToColor(0xB5C4C4FFu);
                }
            }

            // アイコンつける
            if (in_battle)
            {
                inBattleIcon.SetActive(true);
                inBattleFrame.SetActive(true);
            }
            else
            {
                inBattleIcon.SetActive(false);
                inBattleFrame.SetActive(false);
            }

            bInBattle = in_battle;
        }

        void OnDestroy()
        {
            battlePartyVO = null;
        }
    }
}
