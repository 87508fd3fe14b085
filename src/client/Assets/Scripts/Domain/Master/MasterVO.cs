/*
 * Holds the game's master data tables as serialized lists on a ScriptableObject and builds lookup
 * dictionaries from them. The dictionaries are not serialized, so they stay null until Initialize
 * runs on the object in use. The usual order is to assign Instance (or let the getter create an
 * empty object), fill the lists, and then call Initialize before reading any field ending in Dic.
 * Most tables become one flat dictionary keyed by code, name or level. Job levels, job attributes
 * and key ring composing rows go through private builders that group rows into nested dictionaries
 * or lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.VO
{
	[Serializable]
	public class MasterVO : ScriptableObject {



		#region private members

		/// <summary>
		/// Shared backing field for Instance; null until the setter runs or the getter is first
		/// read.
		/// </summary>
		private static MasterVO _instace;
		
		#endregion


		#region public members

		public static MasterVO Instance {
			get {
				// On the first read with nothing assigned, this creates and caches a new MasterVO.
				// Later reads return that same object until the setter replaces it.
				var temp = _instace ?? ScriptableObject.CreateInstance<MasterVO>();
				_instace = temp;
				return temp;
			}
			set {
				_instace = value;
			}
		}

		/// <summary>
		/// These static readonly fields are initialized in textual order, so ASSET_NAME and
		/// MASTER_ASSET_DIR must stay above the two fields built from them.
		/// </summary>
		public static readonly string ASSET_NAME = "masters";
		public static readonly string MASTER_ASSET_DIR = "masters/";
		/// <summary>
		/// Resolves to "Assets/BundleAssets/masters/masters.asset".
		/// </summary>
		public static readonly string MASTER_ASSET_PATH = "Assets/BundleAssets/"+MASTER_ASSET_DIR+ASSET_NAME+".asset";
		/// <summary>
		/// Resolves to "masters/masters".
		/// </summary>
		public static readonly string ASSET_BUNDLE_NAME = MASTER_ASSET_DIR+ASSET_NAME;

		/// <summary>
		/// Serialized source tables. Initialize reads the lists it uses, and LINQ ToDictionary
		/// throws if one of those lists is null.
		/// </summary>
		public List<ShikihimeMasterVO> ShikihimeMasterVOs;
		public List<JobMasterVO> JobMasterVOs;
		public List<JobAttributeMasterVO> JobAttributeMasterVOs;
		public List<JobLevelMasterVO> JobLevelMasterVOs;
		public List<ItemMasterVO> ItemMasterVOs;
		public List<EnhancementMasterVO> EnhancementMasterVOs;
		public List<KeyRingMasterVO> KeyRingMasterVOs;
		public List<RegionMasterVO> RegionMasterVOs;
		public List<AreaMasterVO> AreaMasterVOs;
		public List<VoiceMasterVO> VoiceMasterVOs;
		public List<NpcMasterVO> NpcMasterVOs;
		public List<MissionMasterVO> MissionMasterVOs;
		public List<QuestMasterVO> QuestMasterVOs;
		public List<EnemyGroupMasterVO> EnemyGroupMasterVOs;
		public List<EnemyUnitMasterVO> EnemyUnitMasterVOs;
		public List<StampMasterVO> StampMasterVOs;
		public List<GachaMasterVO> GachaMasterVOs;
		public List<PaymentCampaignVO> PaymentCampaignVOs;
		public List<BattleEffectVO> BattleEffectVOs;
		public List<EventBannerVO> EventBannerVOs;
		public List<TipsVO> TipsVOs;
		public List<ShopMasterVO> ShopMasterVOs;
		public List<ActiveAbilityMasterVO> ActiveAbilityMasterVOs;
		public List<PassiveAbilityMasterVO> PassiveAbilityMasterVOs;
		public List<KeyRingComposingMasterVO> KeyRingComposingMasterVOs;
		public List<EnhancementGradeMasterVO> EnhancementGradeMasterVOs;

		public LoginBonusVO LoginBonusVO;

		public GameInfoVO GameInfoVO;

		public DateTime ChangeBackGroundTime;

		/// <summary>
		/// Runtime lookups filled only by Initialize; they are not saved with the asset.
		/// </summary>
		[NonSerialized]
		public Dictionary<int, ShikihimeMasterVO> ShikihimeMasterDic;
		[NonSerialized]
		public Dictionary<int, int> JobExpGroupMasterDic;
		[NonSerialized]
		public Dictionary<int, Dictionary<int, int>> NextJobExpMasterDic;
		[NonSerialized]
		public Dictionary<int, Dictionary<int, JobAttributeMasterVO>> JobAttributeMasterDic;
		[NonSerialized]
		public Dictionary<int, ItemMasterVO> ItemMasterDic;
		[NonSerialized]
		public Dictionary<int, EnhancementMasterVO> EnhancementMasterDic;
		[NonSerialized]
		public Dictionary<int, KeyRingMasterVO> KeyRingMasterDic;
		[NonSerialized]
		public Dictionary<int, RegionMasterVO> RegionMasterDic;
		[NonSerialized]
		public Dictionary<int, AreaMasterVO> AreaMasterDic;
		[NonSerialized]
		public Dictionary<int, VoiceMasterVO> VoiceMasterDic;
		[NonSerialized]
		public Dictionary<int, NpcMasterVO> NpcMasterDic;
		[NonSerialized]
		public Dictionary<int, MissionMasterVO> MissionMasterDic;
		[NonSerialized]
		public Dictionary<int, QuestMasterVO> QuestMasterDic;
		[NonSerialized]
		public Dictionary<int, EnemyGroupMasterVO> EnemyGroupMasterDic;
		[NonSerialized]
		public Dictionary<int, EnemyUnitMasterVO> EnemyUnitMasterDic;
		/// <summary>
		/// Keyed by stamp name rather than by code.
		/// </summary>
		[NonSerialized]
		public Dictionary<string, StampMasterVO> StampMasterDic;
		[NonSerialized]
		public Dictionary<int, ActiveAbilityMasterVO> ActiveAbilityMasterDic;
		[NonSerialized]
		public Dictionary<int, PassiveAbilityMasterVO> PassiveAbilityMasterDic;
		[NonSerialized]
		public Dictionary<int, GachaMasterVO> GachaMasterDic;
		[NonSerialized]
		public Dictionary<string, BattleEffectVO> BattleEffectDic;
		[NonSerialized]
		public Dictionary<int, ShopMasterVO> ShopMasterDic;
		[NonSerialized]
		public Dictionary<int, List<KeyRingComposingMasterVO>> KeyRingComposingMasterDic;
		[NonSerialized]
		public Dictionary<int, EnhancementGradeMasterVO> EnhancementGradeMasterDic;
		[NonSerialized]
		public Dictionary<int, JobMasterVO> JobMasterDic;
		
		#endregion



		#region public methods

		/// <summary>
		/// Rebuilds every lookup from the current lists, replacing the previous dictionaries.
		/// ToDictionary throws on a duplicate key or a null string key. An exception leaves the
		/// lookups assigned before it rebuilt and the rest unchanged.
		/// </summary>
		public void Initialize() {
			BattleEffectDic =  BattleEffectVOs.ToDictionary(vo => vo.name);
			ShikihimeMasterDic = ShikihimeMasterVOs.ToDictionary(vo => vo.code);
			ItemMasterDic = ItemMasterVOs.ToDictionary(vo => vo.code);
			EnhancementMasterDic = EnhancementMasterVOs.ToDictionary(vo => vo.code);
			KeyRingMasterDic = KeyRingMasterVOs.ToDictionary(vo => vo.code);
			RegionMasterDic = RegionMasterVOs.ToDictionary(vo => vo.code);
			AreaMasterDic = AreaMasterVOs.ToDictionary(vo => vo.code);
			VoiceMasterDic = VoiceMasterVOs.ToDictionary(vo => vo.code);
			NpcMasterDic = NpcMasterVOs.ToDictionary(vo => vo.code);
			MissionMasterDic = MissionMasterVOs.ToDictionary(vo => vo.code);
			QuestMasterDic = QuestMasterVOs.ToDictionary(vo => vo.code);
			EnemyGroupMasterDic = EnemyGroupMasterVOs.ToDictionary(vo => vo.code);
			EnemyUnitMasterDic = EnemyUnitMasterVOs.ToDictionary(vo => vo.code);
			GachaMasterDic = GachaMasterVOs.ToDictionary(vo => vo.code);
			// For example, a job row with code 5 and exp_group 2 gives JobExpGroupMasterDic[5] =
			// 2. NextJobExpMasterDic[2][level] then gives that job's next_exp.
			JobExpGroupMasterDic = JobMasterVOs.ToDictionary(vo => vo.code, vo => vo.exp_group);
			StampMasterDic = StampMasterVOs.ToDictionary(vo => vo.name);
			ShopMasterDic = ShopMasterVOs.ToDictionary(vo => vo.code);
			ActiveAbilityMasterDic = ActiveAbilityMasterVOs.ToDictionary(vo => vo.code);
			PassiveAbilityMasterDic = PassiveAbilityMasterVOs.ToDictionary(vo => vo.code);
			KeyRingComposingMasterDic = BuildKeyRingComposingMasterDic(KeyRingComposingMasterVOs);
			// Keyed by level, so two grade rows with the same level make this call throw.
			EnhancementGradeMasterDic = EnhancementGradeMasterVOs.ToDictionary(vo => vo.level);
			NextJobExpMasterDic =  BuildNextJobExpMasterDic(JobLevelMasterVOs);
			JobAttributeMasterDic =  BuildJobAttributeMasterDic(JobAttributeMasterVOs);
			JobMasterDic = JobMasterVOs.ToDictionary(vo => vo.code);
		}
		
		/// <summary>
		/// Groups rows by exp_group and then by level. The indexer assignment means a repeated
		/// (exp_group, level) pair overwrites silently, and the last row wins. For example, rows
		/// (1, 1, 100) and (1, 2, 250) give dic[1] = {1: 100, 2: 250}.
		/// </summary>
		private Dictionary<int, Dictionary<int, int>> BuildNextJobExpMasterDic(List<JobLevelMasterVO> jobLevelMasterVOs) {
			var dic = new Dictionary<int, Dictionary<int, int>>();
			foreach(var vo in jobLevelMasterVOs) {
				if(!dic.ContainsKey(vo.exp_group)) {
					dic[vo.exp_group] = new Dictionary<int, int>();
				}
				dic[vo.exp_group][vo.level] = vo.next_exp;
			}
			return dic;
		}

		/// <summary>
		/// Groups rows under the value of JobAttributeMasterVO.GetBaseCode(code), keyed within each
		/// group by level. Unlike the job level builder, this uses Add, so a repeated level within
		/// one base code throws.
		/// </summary>
		private Dictionary<int, Dictionary<int, JobAttributeMasterVO>> BuildJobAttributeMasterDic(List<JobAttributeMasterVO> jobAttributeMasterVOs) {
			var dic = new Dictionary<int, Dictionary<int, JobAttributeMasterVO>>();
			foreach(var vo in jobAttributeMasterVOs) {
				var baseCode = JobAttributeMasterVO.GetBaseCode(vo.code);
				if(dic.ContainsKey(baseCode)) {
					dic[baseCode].Add(vo.level, vo);
				} else {
					dic[baseCode] = new Dictionary<int, JobAttributeMasterVO>();
					dic[baseCode].Add(vo.level, vo);
				}
			}
			return dic;
		}

		/// <summary>
		/// Collects every composing row for a key ring code into a list, keeping the rows in their
		/// source order. A code with no rows has no entry at all, not an empty list.
		/// </summary>
		private Dictionary<int, List<KeyRingComposingMasterVO>> BuildKeyRingComposingMasterDic(List<KeyRingComposingMasterVO> keyRingComposingMasterVOs) {
			var dic = new Dictionary<int, List<KeyRingComposingMasterVO>>();
			foreach(var keyRingComposingMasterVO in keyRingComposingMasterVOs) {
				if( ! dic.ContainsKey(keyRingComposingMasterVO.key_ring_code)) {
					dic[keyRingComposingMasterVO.key_ring_code] = new List<KeyRingComposingMasterVO>();
				}
				dic[keyRingComposingMasterVO.key_ring_code].Add(keyRingComposingMasterVO);
			}
			return dic;
		}
		
		#endregion
	}
}
