/*
 * Drives the matching flow: listing open matchings, listing enemies one can be opened for,
 * creating or joining one, cancelling or quitting, and sending stamps and polls while in one. The
 * joined matching is held in App.core.currentMatchingVO, which Create and Join set and Quit
 * clears. Those three methods also open or close that matching's channel on fayeProxy alongside
 * the change. poll depends on this state and does nothing when no matching is current.
 */
using UnityEngine;
using LitJson;
using System;
using UniRx;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy {
    public class MatchingProxy : BaseProxy
    {
        public MatchingProxy()
        {

        }

        // 募集中の募集を一覧で取得する
        public void Load(System.Action callback, bool showTips = false)
        {
            // Clears the shared ReactiveCollection and refills it in place instead of assigning a
            // new one, so subscribers to currentMatchingList stay attached and receive UniRx
            // collection events. showTips is only forwarded to the loader.
            loader.GetJSON("/api/matchings.json", null, (data) => {
                App.core.currentMatchingList.Clear();
                BuildMatchingVOs(data["matchings"], App.core.currentMatchingList);

                if (callback != null) {
                    callback();
                }
            }, showTips: showTips);
        }


        public void LoadOpenPossibleEnemyList(System.Action<List<EnemyPopVO>> callback, AppLoader.ErrorCallback errorCallback = null)
        {
            JsonData jsonData = new JsonData();
            // drop_type is always sent as 0. The reply is an array turned into EnemyPopVOs in
            // order.
            jsonData["drop_type"] = 0;
            loader.PostJSON("/api/matchings/open_possible_enemy_list.json", jsonData, (data) => {
                List<EnemyPopVO> enemyPopVOs = new List<EnemyPopVO>();
                for (int i = 0; i < data.Count; i++) {
                    EnemyPopVO enemyPopVO = BuildEnemyPopVO(data[i]);
                    enemyPopVOs.Add(enemyPopVO);
                }
                callback(enemyPopVOs);
            }, errorCallback);
        }
        // 募集を作成する
        public void Create(EnemyPopVO enemyPopVO, int difficulty, int partyIndex, System.Action<MatchingVO> callback)
        {
            JsonData json = new JsonData();
            json["code"] = enemyPopVO.code;
            json["password"] = String.Empty;
            json["party_index"] = partyIndex;
            json["difficulty"] = difficulty;
            loader.PostJSON("/api/matchings.json", json, (data) => {
                // After the reply is built into a MatchingVO, enemyPopVO and difficulty are
                // overwritten with the caller's values, so those two fields do not come from the
                // reply.
                MatchingVO cmatchingVO = BuildMatchingVO(data);
                cmatchingVO.enemyPopVO = enemyPopVO;
                cmatchingVO.difficulty = difficulty;
                App.core.currentMatchingVO = cmatchingVO;
                App.proxy.fayeProxy.OpenMatchingCh(cmatchingVO.id);
                if (callback != null) {
                    callback(App.core.currentMatchingVO);
                }
            });
        }

        // 募集に参加する
        public void Join(MatchingVO matchingVO, int partyIndex, System.Action<MatchingVO> callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData json = new JsonData();
            json["party_index"] = partyIndex;
            loader.PostJSON("/api/matchings/" + matchingVO.id + "/join.json", json, (data) => {
                // The channel is opened for the id passed in before the reply is parsed. Only
                // enemyPopVO is carried over from the argument; difficulty is not overwritten
                // here.
                App.proxy.fayeProxy.OpenMatchingCh(matchingVO.id);
                MatchingVO newMatchingVO = BuildMatchingVO(data);
                newMatchingVO.enemyPopVO = matchingVO.enemyPopVO;
                App.core.currentMatchingVO = newMatchingVO;
                if (callback != null) {
                    callback(App.core.currentMatchingVO);
                }
            }, errorCallBack);
        }

        // 作ったマッチングをキャンセルする
        public void Cancel(System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            // Leaves currentMatchingVO and the matching channel unchanged; only Quit resets them.
            loader.PostJSON("/api/matchings/cancel.json", null, (data) => {
                if (callback != null) {
                    callback();
                }
            }, error_callback);
        }

        // マッチングから退室する
        public void Quit(System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.PostJSON("/api/matchings/quit.json", null, (data) => {
                // The null check lets Quit complete without a current matching. The channel is
                // closed before the field is cleared because the close needs its id.
                if (App.core.currentMatchingVO != null) {
                    App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                    App.core.currentMatchingVO = null;
                }
                if (callback != null) {
                    callback();
                }
            }, error_callback);
        }

        // マッチングにスタンプを送信する
        public void Stamp(string stampName, System.Action callback = null)
        {
            JsonData json = new JsonData();
            json["stamp_name"] = stampName;
            loader.PostJSON("/api/matchings/stamp.json", json, (data) => {
                if (callback != null) {
                    callback();
                }
            }, isShowModal: false);
        }

        // マッチングをpollする
        public void poll(System.Action callback = null, AppLoader.ErrorCallback error_callback = null)
        {
            // With no current matching, returns without sending a request and without calling
            // callback, so a caller waiting on callback receives nothing.
            if (App.core.currentMatchingVO == null) {
                return;
            }
            JsonData json = new JsonData();
            json["matching_id"] = App.core.currentMatchingVO.id;
            loader.PostJSON("/api/matchings/poll.json", json, (data) => {
                if (callback != null) {
                    callback();
                }
            }, error_callback, isShowModal: false);
        }

        private ReactiveCollection<MatchingVO> BuildMatchingVOs(JsonData json, ReactiveCollection<MatchingVO> vos)
        {
            for (int i = 0; i < json.Count; i++) {
                // 必要ランクがプレイヤーのランク以下の募集のみ作成する
                if (App.core.playerVO != null && (int)json[i]["required_rank"] <= App.core.playerVO.rank) {
                    MatchingVO matchingVO = BuildMatchingVO(json[i]);
                    vos.Add(matchingVO);
                }

            }
            return vos;
        }
    }
}
