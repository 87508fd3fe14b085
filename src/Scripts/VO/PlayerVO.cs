using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO {
	public class PlayerVO {

	    public static int STATUS_PROLOGUE = 1;
        public enum OS_TYPE{
            EDITOR = 0, IOS = 1, ANDROID = 2
		}
		public int id;
		public string player_ch;
		public string player_battle_ch;
		public string name;
		public int display_id;
		public int ap;
		public int max_ap;
		public string last_login;        //最終ログイン時刻
        public DateTime last_accessed_at; //マスターデータのバージョン不一致チェックを行うタイミングの判断に用いる
		public int money;
		public int point;
		public int rank;
		public int rank_exp;
		public int current_rank_exp;
		public int next_rank_up_exp;
		public int unit_max_num;
        public int max_key_ring_count;

		private int _favorite_appearance_code;
		private ShikihimeMasterVO _favoriteShikihimeMasterVO;
		public int favorite_appearance_code {
			get { return _favorite_appearance_code; }
            set {
				_favorite_appearance_code = value;
				_favoriteShikihimeMasterVO = null;
			}
		}
		public ShikihimeMasterVO favoriteShikihimeMasterVO {
			get {
				if( _favoriteShikihimeMasterVO != null ) { return _favoriteShikihimeMasterVO; }

				var list = MasterVO.Instance.ShikihimeMasterVOs;
				var result = list.Find((a) => 
					a.appearance_code == _favorite_appearance_code || a.super_appearance_code == _favorite_appearance_code
				);
				return _favoriteShikihimeMasterVO = result;
			}
		}

		public List<RegionVO> charRegions = new List<RegionVO>();
		public Dictionary<int,TowerVO> towers = new Dictionary<int,TowerVO>();
        public int current_scenario_code;
        public int current_area_code;
        public List<AreaVO> areas = new List<AreaVO>();

		public List<KeyRingVO> keyRings = new List<KeyRingVO>();

		public Dictionary<int,GachaVO> gachas = new Dictionary<int,GachaVO>();

		public Dictionary<int, int> paymentLog = new Dictionary<int, int>();

		public const int TOWER_UNLOCK_RANK = 10;

		#region バトルチュートリアル
		public const int TUTORIAL_FIRST_STEP = 100;
		public const int TUTORIAL_UNIT = 101;
		public const int TUTORIAL_SHOP = 102;
		public const int TUTORIAL_WORKSHOP = 103;
		public const int TUTORIAL_SHIKIHIME_AREA = 104;
		public const int TUTORIAL_MAX_PARTIES = 105;
		public const int TUTORIAL_TOWER = 106;
		public const int TUTORIAL_GACHA = 107;

		public const int TUTORIAL_REGION = 201;
		public const int TUTORIAL_HOME = 202;

		public bool isFirst;
        public bool soloBattleTutorialComplete;
        public Dictionary<string, bool> unlocked_tutorials = new Dictionary<string, bool>();
		public void UnlockTutorial(int kind) {
			unlocked_tutorials[kind.ToString()] = true;

			if( kind == TUTORIAL_HOME ) {
				AppsFlyerManager.Instance.trackTutorial(kind);
			}
		}
		public bool IsUnlockTutorial(int kind) {
			return unlocked_tutorials[kind.ToString()];
		}
		#endregion

        public int tutorial_step {
			get;
			set;
		}
		public int client_tutorial_step {
			get;
			set;
		}
        public bool is_tutorial {
			get{ return false; }
		}

        public int rank_up_exp {
            get { return next_rank_up_exp - (rank_exp - current_rank_exp); }
        }

        public static OS_TYPE osType {
            get {
                #if UNITY_IOS
                return OS_TYPE.IOS;
                #elif UNITY_ANDROID
                return OS_TYPE.ANDROID;
                #else
				return OS_TYPE.EDITOR;
                #endif
            }
        }
        public static string osTypeKey {
            get {
                return osType.ToString();
            }
        }

		/// <summary>
		/// ホーム初回再生の種火のシナリオ
		/// </summary>
        public RegionMasterVO LatestMainRegionMaster() {
			var ret = App.core.areaMasterDic.Values.Where(vo => vo.region_kind == (int)RegionMasterVO.KIND.MAIN
			                                                    && vo.code <= current_area_code);
			var max_region_code = ret.Max(vo => vo.region_code);
			
			var retRegion = App.core.regionMasterDic[max_region_code];
			if (retRegion == null) {
				retRegion = App.core.regionMasterDic[App.core.regionMasterDic.Count - 1];
			}
			return retRegion;
		}

        public bool npcAbleToApperHome(int npcCode) {
			if(npcCode == 3) {
				return current_area_code >= 25;
			}
			if(npcCode == 4) {
				return current_area_code >= 46;
			}
			return true;
		}

		/// <summary>
		/// ステータスの上限をオーバーして保持しているかチェックし、上限値に丸める
		/// </summary>
		public void CheckLimitOver() {
			if(ap > App.core.gameInfoVO.max_ap) {
				ap = App.core.gameInfoVO.max_ap;
			}
			if(money > App.core.gameInfoVO.limit_money) {
				money = App.core.gameInfoVO.limit_money;
			}
		}
	}
}
