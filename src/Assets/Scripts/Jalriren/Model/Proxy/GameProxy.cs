/*
 * Bootstraps the game against the server: it resolves the API host, runs the init call that picks
 * the starting mode, and downloads every master table into the MasterVO singleton. GetAccessPoint
 * and Init each make one request and branch on status fields in the response. Masters runs
 * LoadMasterWithIterator as a coroutine. Its response handler assigns each master list through the
 * generic BuildVOs or one of the private builders here, and calls MasterVO.Instance.Initialize
 * only after every list is set. The builders share one pattern: map each array element with
 * json2vo, then fill the nested arrays or objects by hand.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.Proxy
{
    public class GameProxy : BaseProxy
    {
		public GameProxy() : base() {
		}

        /// <summary>
        /// サーバーリストを取得
        /// </summary>
        public void GetAccessPoint(string host, string version, string buildNumber, Action<string> callback)
        {
            // Sends the version, build number and OS key to the access point endpoint on the host
            // passed in, not on the configured one. The callback only fires in the default branch;
            // for statuses 500 and 501 a modal is shown and the callback is never called.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["version"] = version;
            parameters["build_number"] = buildNumber;
            parameters["os_type_key"] = PlayerVO.osTypeKey;

            loader.GetJSON("/api/access_points", parameters, (json) =>
            {
                AccessPointVO accessPointVO = BuildVO<AccessPointVO>(json);

                switch (accessPointVO.status)
                {
                    // Shows the server's message with no action on confirm.
                    case 501:
                        WindowManager.OpenWithModal(ConfirmWindow.Build("情報", accessPointVO.message, null), true);
                        break;

                    // Same modal, but confirming it opens an external URL.
                    case 500:
                        // バージョン違い
                        WindowManager.OpenWithModal(ConfirmWindow.Build("情報", accessPointVO.message, delegate ()
                        {
                            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
                        }), true);

                        break;

                    default:
                        // Any other status counts as success: the server config is replaced from
                        // the response, and the resulting apiHost is handed back.
                        ServerConfig.Instance.SetConfigFrom(accessPointVO);

                        //現在のサーバーを使用する
                        if (callback != null)
                        {
                            callback(ServerConfig.Instance.apiHost);
                        }

                        break;
                }
            }, null, host);
        }

        /// <summary>
        /// Posts the init call and picks a mode from the response. A prologue status selects mode
        /// 10 and reports false. Otherwise client_id is stored on the loader; then player_created
        /// true selects mode 40 and reports true, and anything else selects mode 30 and reports
        /// false. The callback is invoked directly, so it must be non-null.
        /// </summary>
        public void Init(Action<bool> callback)
        {
            loader.PostJSON("/api/games/init.json", null, delegate (JsonData json)
            {
                // This branch returns before client_id is read, so the loader keeps whatever
                // client_id it already had.
                if (json.Keys.Contains("status") && (int)json["status"] == PlayerVO.STATUS_PROLOGUE)
                {
                    //プロローグ開始
                    App.main.setMode(10);
                    callback(false);
                    return;
                }
                else
                {
                    App.loader.client_id = (string)json["client_id"];
                    // キャラクター作成済
                    if (json.Keys.Contains("player_created") && (bool)json["player_created"])
                    {
                        App.main.setMode(40);
                        callback(true);
                        return;
                    }else
                    {
                        App.main.setMode(30);
                        callback(false);
                        return;
                    }
                }
            }, null);
        }

        //ここからイテレータはじめ
        public void Masters(Action callback)
        {
            // Starts the download on App.Instance's coroutine runner and returns at once.
            // Initialize and then the callback run only after every master list below has been
            // assigned.
            App.Instance.StartCoroutine(LoadMasterWithIterator(delegate ()
            {
                MasterVO.Instance.Initialize();

                if (callback != null)
                {
                    callback();
                }
            }));
        }

        /// <summary>
        /// Not an iterator itself: it logs at once and returns the loader's enumerator, so the
        /// request only runs when a caller drives that enumerator, as Masters does through
        /// StartCoroutine. isShowModal is passed on to the loader.
        /// </summary>
        public IEnumerator LoadMasterWithIterator(Action callback, bool isShowModal = true)
        {
            Debug.logger.Log("url: /api/games/masters.json\ntype: GET");
            return loader.GetJsonWithIterator("/api/games/masters.json", null, (json1) =>
            {
                // The top-level response object itself is mapped onto GameInfoVO; the named arrays
                // below are read from that same object.
                MasterVO.Instance.GameInfoVO = new GameInfoVO();
                json2vo(MasterVO.Instance.GameInfoVO, json1);

                MasterVO.Instance.BattleEffectVOs = BuildVOs<BattleEffectVO>(json1["battle_effects"]);
                MasterVO.Instance.EnemyUnitMasterVOs = BuildEnemyUnitMasterVOs(json1["enemy_unit_masters"]);

                MasterVO.Instance.ShikihimeMasterVOs = BuildVOs<ShikihimeMasterVO>(json1["shikihime_masters"]);
                MasterVO.Instance.StampMasterVOs = BuildStampMasterVOs(json1["stamp_masters"]);

                MasterVO.Instance.RegionMasterVOs = BuildVOs<RegionMasterVO>(json1["region_masters"]);

                MasterVO.Instance.MissionMasterVOs = BuildVOs<MissionMasterVO>(json1["mission_masters"]);
                MasterVO.Instance.QuestMasterVOs = BuildQuestMasterVOs(json1["quest_masters"]);
                MasterVO.Instance.GachaMasterVOs = BuildGachaMasterVOs(json1["gacha_masters"]);
                MasterVO.Instance.VoiceMasterVOs = BuildVOs<VoiceMasterVO>(json1["voice_masters"]);
                MasterVO.Instance.NpcMasterVOs = BuildVOs<NpcMasterVO>(json1["npc_masters"]);


                MasterVO.Instance.ItemMasterVOs = BuildVOs<ItemMasterVO>(json1["item_masters"]);
                MasterVO.Instance.KeyRingMasterVOs = BuildVOs<KeyRingMasterVO>(json1["key_ring_masters"]);
                MasterVO.Instance.KeyRingComposingMasterVOs = BuildVOs<KeyRingComposingMasterVO>(json1["key_ring_composing_masters"]);

                MasterVO.Instance.TipsVOs = BuildVOs<TipsVO>(json1["tips_masters"]);
                MasterVO.Instance.JobMasterVOs = BuildJobMasterVOs(json1["job_masters"]);
                MasterVO.Instance.JobLevelMasterVOs = BuildVOs<JobLevelMasterVO>(json1["job_level_masters"]);
                MasterVO.Instance.JobAttributeMasterVOs = BuildJobAttributeMasterVOs(json1["job_attribute_masters"]);

                MasterVO.Instance.AreaMasterVOs = BuildAreaMasterVOs(json1["area_masters"]);
                MasterVO.Instance.EnhancementMasterVOs = BuildEnhancementMasters(json1["enhancement_masters"]);
                MasterVO.Instance.EnemyGroupMasterVOs = BuildEnemyGroupVOs(json1["enemy_group_masters"]);

                MasterVO.Instance.LoginBonusVO = BuildLoginBonusVO(json1["login_bonus_masters"]);
                MasterVO.Instance.ShopMasterVOs = BuildShopMasterVOs(json1["shop_masters"]);
                MasterVO.Instance.ActiveAbilityMasterVOs = BuildActiveAbilityMasterVOs(json1["active_ability_masters"]);
                MasterVO.Instance.PassiveAbilityMasterVOs = BuildPassiveAbilityMasterVOs(json1["passive_ability_masters"]);

                MasterVO.Instance.EnhancementGradeMasterVOs = BuildVOs<EnhancementGradeMasterVO>(json1["enhancement_grade_masters"]);

                // Invoked directly, so this method needs a non-null callback; Masters always
                // passes one.
                callback();

            }, null, null, isShowModal);
        }

        //ここまでイテレータ

        private List<StampMasterVO> BuildStampMasterVOs(JsonData json)
        {
            // The categories array is optional on each element; when it is absent, categoris is
            // not assigned here.
            List<StampMasterVO> vos = new List<StampMasterVO>();

            for (int k = 0; k < json.Count; k++)
            {
                JsonData _jsonData = json[k];
                StampMasterVO vo = new StampMasterVO();
                json2vo(vo, _jsonData);

                if (_jsonData.Keys.Contains("categories"))
                {
                    vo.categoris = new List<int>();

                    for (int c = 0; c < _jsonData["categories"].Count; c++)
                    {
                        vo.categoris.Add((int)_jsonData["categories"][c]);
                    }
                }
                vos.Add(vo);
            }
            return vos;
        }
        /// <summary>
        /// The active_ability_codes array is optional on each element; when present it becomes a
        /// fresh int list, and when absent the field is not assigned here.
        /// </summary>
        private List<JobMasterVO> BuildJobMasterVOs(JsonData json)
        {
            List<JobMasterVO> vos = new List<JobMasterVO>();

            for (int k = 0; k < json.Count; k++)
            {
                JsonData _jsonData = json[k];
                JobMasterVO vo = new JobMasterVO();
                json2vo(vo, _jsonData);

                if (json[k].Keys.Contains("active_ability_codes"))
                {
                    vo.active_ability_codes = new List<int>();
                    for (int c = 0; c < _jsonData["active_ability_codes"].Count; c++)
                    {
                        vo.active_ability_codes.Add((int)_jsonData["active_ability_codes"][c]);
                    }
                }

                vos.Add(vo);
            }

            return vos;
        }

        /// <summary>
        /// The update_times array is optional, but every element must carry a categories array.
        /// Each of its entries becomes a ShopCategoryMasterVO, in array order.
        /// </summary>
        private List<ShopMasterVO> BuildShopMasterVOs(JsonData json)
        {
            List<ShopMasterVO> vos = new List<ShopMasterVO>();

            for (int k = 0; k < json.Count; k++)
            {
                JsonData _jsonData = json[k];
                ShopMasterVO vo = new ShopMasterVO();
                json2vo(vo, _jsonData);

                if (json[k].Keys.Contains("update_times"))
                {
                    List<string> updateTimes = new List<string>();
                    for (int c = 0; c < _jsonData["update_times"].Count; c++)
                    {
                        updateTimes.Add((string)_jsonData["update_times"][c]);
                    }
                    vo.update_times = updateTimes;
                }

                vo.categories = new List<ShopCategoryMasterVO>();
                for (int i = 0; i < _jsonData["categories"].Count; i++)
                {
                    JsonData categoryJsonData = _jsonData["categories"][i];
                    ShopCategoryMasterVO categoryVO = new ShopCategoryMasterVO();
                    json2vo(categoryVO, categoryJsonData);
                    vo.categories.Add(categoryVO);
                }
                vos.Add(vo);
            }
            return vos;
        }

        /// <summary>
        /// Every element must carry recommended_item_codes. The open and close times are copied as
        /// raw strings only when their key exists and is non-null; the opening time is read from
        /// the key opend_at as it stands.
        /// </summary>
        private List<GachaMasterVO> BuildGachaMasterVOs(JsonData json)
        {
            List<GachaMasterVO> vos = new List<GachaMasterVO>();

            for (int i = 0; i < json.Count; i++)
            {
                GachaMasterVO vo = new GachaMasterVO();
                json2vo(vo, json[i]);

                List<int> recommended_item_codes = new List<int>();
                for (int j = 0; j < json[i]["recommended_item_codes"].Count; j++)
                {
                    recommended_item_codes.Add((int)json[i]["recommended_item_codes"][j]);
                }
                vo.recommended_item_codes = recommended_item_codes;

                if (json[i].Keys.Contains("opend_at") && json[i]["opend_at"] != null)
                {
                    vo.open_at_str = (string)json[i]["opend_at"];
                }
                if (json[i].Keys.Contains("closed_at") && json[i]["closed_at"] != null)
                {
                    vo.closed_at_str = (string)json[i]["closed_at"];
                }

                vos.Add(vo);
            }
            return vos;
        }

        /// <summary>
        /// The VO is added to the list before its attacks are filled, which still works because the
        /// list holds the same reference. The attacks value is read as a JSON object and walked by
        /// key, so the order follows key enumeration and the keys themselves are discarded.
        /// </summary>
        private List<EnemyUnitMasterVO> BuildEnemyUnitMasterVOs(JsonData json)
        {
            List<EnemyUnitMasterVO> vos = new List<EnemyUnitMasterVO>();

            for (int i = 0; i < json.Count; i++)
            {
                EnemyUnitMasterVO vo = new EnemyUnitMasterVO();
                json2vo(vo, json[i]);
                vos.Add(vo);

                vo.attacks = new List<Attack>();
                foreach (var key in json[i]["attacks"].Keys)
                {
                    Attack attack = new Attack();
                    json2vo(attack, json[i]["attacks"][key]);
                    vo.attacks.Add(attack);
                }
            }
            return vos;
        }

        /// <summary>
        /// Each element must carry both drop_item_masters and enemy_unit_codes. Drop items become
        /// DropItem objects and the enemy codes are cast to int, each kept in array order.
        /// </summary>
        private List<EnemyGroupMasterVO> BuildEnemyGroupVOs(JsonData json)
        {
            List<EnemyGroupMasterVO> vos = new List<EnemyGroupMasterVO>();

            for (int i = 0; i < json.Count; i++)
            {
                JsonData _jsonData = json[i];
                EnemyGroupMasterVO vo = new EnemyGroupMasterVO();
                json2vo(vo, _jsonData);

                vo.drop_item_array = new List<DropItem>();
                for (int j = 0; j < _jsonData["drop_item_masters"].Count; j++)
                {
                    JsonData dropItemJson = _jsonData["drop_item_masters"][j];
                    DropItem vo_ = new DropItem();
                    json2vo(vo_, dropItemJson);
                    vo.drop_item_array.Add(vo_);
                }
                vo.enemy_unit_codes = new List<int>();
                for (int j = 0; j < _jsonData["enemy_unit_codes"].Count; j++)
                {
                    int enemyUnitCode = (int)_jsonData["enemy_unit_codes"][j];
                    vo.enemy_unit_codes.Add(enemyUnitCode);
                }

                vos.Add(vo);
            }
            return vos;
        }

        /// <summary>
        /// Delegates each element to BuildActiveAbilityMaster, keeping array order.
        /// </summary>
        private List<ActiveAbilityMasterVO> BuildActiveAbilityMasterVOs(JsonData json)
        {
            List<ActiveAbilityMasterVO> vos = new List<ActiveAbilityMasterVO>();
            for (int i = 0; i < json.Count; i++)
            {
                vos.Add(BuildActiveAbilityMaster(json[i]));
            }
            return vos;
        }

        /// <summary>
        /// Public, unlike the other builders. pos is set only when both x and y exist. The
        /// enemy_group_codes array and the wall_master object are optional and stay unassigned when
        /// absent; wall_master also stays unassigned when it is null.
        /// </summary>
        public List<AreaMasterVO> BuildAreaMasterVOs(JsonData json)
        {
            List<AreaMasterVO> vos = new List<AreaMasterVO>();

            for (int i = 0; i < json.Count; i++)
            {
                AreaMasterVO vo = new AreaMasterVO();
                json2vo(vo, json[i]);

                if (json[i].Keys.Contains("x") && json[i].Keys.Contains("y"))
                {
                    vo.pos = new Vector2((int)json[i]["x"],
                                         (int)json[i]["y"]);
                }

                if (json[i].Keys.Contains("enemy_group_codes"))
                {
                    var enemyGroupCodes = new List<int>();

                    for (int k = 0; k < json[i]["enemy_group_codes"].Count; k++)
                    {
                        enemyGroupCodes.Add((int)json[i]["enemy_group_codes"][k]);
                    }

                    vo.enemy_group_codes = enemyGroupCodes;
                }

                if (json[i].Keys.Contains("wall_master") && json[i]["wall_master"] != null)
                {
                    WallMasterVO wallVO = new WallMasterVO();
                    json2vo(wallVO, json[i]["wall_master"]);
                    vo.wall_master = wallVO;
                }

                vos.Add(vo);
            }

            return vos;
        }

        /// <summary>
        /// Each required item entry becomes an EnhanceItemVO that wraps an ItemVO with only num and
        /// item_code set, plus its own area_codes list. statusVO is mapped from the same master
        /// record, so the status fields sit beside the other master fields in the JSON.
        /// </summary>
        private List<EnhancementMasterVO> BuildEnhancementMasters(JsonData masters)
        {
            List<EnhancementMasterVO> vos = new List<EnhancementMasterVO>();

            for (int i = 0; i < masters.Count; i++)
            {
                EnhancementMasterVO vo = new EnhancementMasterVO();
                json2vo(vo, masters[i]);

                vo.requireItemVOs = new List<EnhanceItemVO>();
                for (int j = 0; j < masters[i]["required_item_masters"].Count; j++)
                {
                    EnhanceItemVO itemVO = new EnhanceItemVO();

                    ItemVO menu = new ItemVO();
                    menu.num = (int)masters[i]["required_item_masters"][j]["quantity"];
                    menu.item_code = (int)masters[i]["required_item_masters"][j]["item_code"];
                    itemVO.itemVO = menu;

                    itemVO.area_codes = new List<int>();
                    for (int area = 0; area < masters[i]["required_item_masters"][j]["area_codes"].Count; area++)
                    {
                        itemVO.area_codes.Add((int)masters[i]["required_item_masters"][j]["area_codes"][area]);
                    }

                    vo.requireItemVOs.Add(itemVO);
                }

                vo.statusVO = new StatusVO();
                json2vo(vo.statusVO, masters[i]);
                vos.Add(vo);
            }

            return vos;
        }

        /// <summary>
        /// Maps each record twice: once onto the VO and once onto vo.statusVO. That object is not
        /// created here, so the VO must already hold one.
        /// </summary>
        private List<JobAttributeMasterVO> BuildJobAttributeMasterVOs(JsonData masters)
        {
            List<JobAttributeMasterVO> vos = new List<JobAttributeMasterVO>();

            for (int i = 0; i < masters.Count; i++)
            {
                JobAttributeMasterVO vo = new JobAttributeMasterVO();
                json2vo(vo, masters[i]);
                json2vo(vo.statusVO, masters[i]);
                vos.Add(vo);
            }

            return vos;
        }

        /// <summary>
        /// Adds one LoginBonusItemVO per element to bonus_list, in array order; that list is not
        /// created here. An empty array yields a VO with nothing added.
        /// </summary>
        private LoginBonusVO BuildLoginBonusVO(JsonData json)
        {
            LoginBonusVO vo = new LoginBonusVO();

            for (int i = 0; i < json.Count; i++)
            {
                LoginBonusItemVO itemVO = new LoginBonusItemVO();
                json2vo(itemVO, json[i]);
                vo.bonus_list.Add(itemVO);
            }

            return vo;
        }
    }
}
