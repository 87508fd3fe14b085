/*
 * Reads the player's units from the server and levels a unit up with money. Both load methods pass
 * the response to UpdateUnitVOs and then call back. The level-up path rebuilds the unit from the
 * response, takes the player's money from the server, and swaps the rebuilt unit into
 * App.core.unitVOs at every matching id.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy {
    public class UnitProxy : BaseProxy {
        public UnitProxy () {
        }

        /// <summary>ユニット取得</summary>
        public void LoadSelfUnits (System.Action callback) {
            loader.GetJSON ("/api/units.json", null, (json) => {
                UpdateUnitVOs (json);

                callback ();
            });
        }

        /// <summary>
        /// Same as LoadSelfUnits but reads the detail endpoint and forwards showTips to the loader.
        /// </summary>
        public void LoadSelfUnitsDetail (System.Action callback, bool showTips = true) {
            loader.GetJSON ("/api/units/detail.json", null, (json) => {
                UpdateUnitVOs (json);

                callback ();
            }, null, null, true, true, showTips);
        }

        public void LevelUpWithMoney (UnitVO unitVO, int money, Action<UnitVO> callback, AppLoader.ErrorCallback errorCallback = null) {
            var json = new JsonData ();
            json ["money"] = money;

            loader.PostJSON (string.Format ("/api/units/{0}/level_up_with_money.json", unitVO.id), json, (results) => {
                var updatedUnitVO = BuildOrUpdateUnitVO (results ["unit"], unitVO);
                // Money is set from the response, not decremented locally, so the client follows
                // the server's balance.
                App.core.playerVO.money = (int)results ["money"];

                // 一致するIDを持ったユニットを入れる
                for (int i = 0; i < App.core.unitVOs.Count; i++) {
                    var unit = App.core.unitVOs [i];
                    if (unit.id == updatedUnitVO.id) {
                        App.core.unitVOs [i] = updatedUnitVO;
                    }
                }

                callback (updatedUnitVO);
            }, errorCallback);
        }
    }
}
