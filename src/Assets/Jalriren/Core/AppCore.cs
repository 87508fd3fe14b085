/*
 * Shared state reached as App.core: the player's data lists, the current battle and matching, and
 * read-only views onto the master tables held by MasterVO.Instance. Fields are public and written
 * by other code; the lists start empty, while badgeVO, gameStartStoryVO, the battle objects and
 * currentMatchingVO start null until assigned. The master properties cache nothing and read
 * MasterVO.Instance on every access, so they show whatever the masters hold at that moment.
 */
using System.Collections.Generic;
using Jalriren.Battle;
using Jalriren.SceneController;
using Jalriren.VO;
using UniRx;

namespace Jalriren.Core
{
	/// <summary>
	/// App.core：プレイヤーの状態、現在のバトル・マッチング、マスター（MasterVO.Initializeで作る辞書）への入口
	/// </summary>
	public class AppCore
	{
		// プレイヤー
		public PlayerVO playerVO = new PlayerVO();
		public ConfigVO configVO = new ConfigVO();
		public BadgeVO badgeVO;
		public List<UnitVO> unitVOs = new List<UnitVO>();
		public List<ItemVO> items = new List<ItemVO>();
		public List<PartyVO> partyVOs = new List<PartyVO>();
		public List<PartyVO> selectedPartyVOs = new List<PartyVO>();
		/// <summary>
		/// Starts as the enum's default (zero) value until a party kind is chosen.
		/// </summary>
		public PartyVO.KINDS selectedPartyKind;
		public List<GardenObjectVO> gardenObjectVOs = new List<GardenObjectVO>();
		public List<PresentVO> presentVOs = new List<PresentVO>();
		public List<MessageVO> messageVOList = new List<MessageVO>();
		public List<GroupChatVO> currentGroupChatVOs = new List<GroupChatVO>();
		public StoryVO gameStartStoryVO;
		public List<StoryVO> functionStoryVOs = new List<StoryVO>();
		/// <summary>
		/// Observers subscribed to this property are notified when its Value changes.
		/// </summary>
		public ReactiveProperty<bool> isCompleteQuest = new ReactiveProperty<bool>();
		public Tips tips = new Tips();
		public bool isCancelLoadAssetBundle;

		// バトル・マッチング
		public BattleVO currentBattleVO = new BattleVO();
		public SoloBattle currentSoloBattle;
		public RaidBattle currentRaidBattle;
		public int battle_message_id;
		public MatchingVO currentMatchingVO;
		/// <summary>
		/// A ReactiveCollection, so subscribers see matchings added or removed without polling.
		/// </summary>
		public ReactiveCollection<MatchingVO> currentMatchingList = new ReactiveCollection<MatchingVO>();

		/// <summary>currentBattleVOの種類に応じた実行中のバトル</summary>
		public BaseBattle currentBattle {
			// Only BattleType.RAID picks currentRaidBattle; every other battle type yields
			// currentSoloBattle, which stays null if no solo battle was set.
			get { return currentBattleVO.battleType == BattleVO.BattleType.RAID ? (BaseBattle)currentRaidBattle : currentSoloBattle; }
		}

		/// <summary>現在のバトルでの自分のパーティ</summary>
		public BattlePartyVO playerBattlePartyVO {
			// Looks the party up by the player's id, so it needs playerVO.id to be loaded first.
			get { return currentBattleVO.GetBattlePartyVO(playerVO.id); }
		}

		// マスター
		static MasterVO master { get { return MasterVO.Instance; } }
		public GameInfoVO gameInfoVO { get { return master.GameInfoVO; } }
		public LoginBonusVO loginBonusVO { get { return master.LoginBonusVO; } }
		public List<PaymentCampaignVO> PaymentCampaignVOList { get { return master.PaymentCampaignVOs; } }
		public Dictionary<int, ItemMasterVO> itemMasters { get { return master.ItemMasterDic; } }
		public Dictionary<int, ShikihimeMasterVO> shikihimeMasters { get { return master.ShikihimeMasterDic; } }
		public Dictionary<int, JobMasterVO> jobMasters { get { return master.JobMasterDic; } }
		public Dictionary<int, int> jobExpGroupMasters { get { return master.JobExpGroupMasterDic; } }
		public Dictionary<int, Dictionary<int, int>> nextJobExpMasters { get { return master.NextJobExpMasterDic; } }
		public Dictionary<int, Dictionary<int, JobAttributeMasterVO>> jobAttributeMasters { get { return master.JobAttributeMasterDic; } }
		public Dictionary<int, EnhancementMasterVO> enhancementMasterDic { get { return master.EnhancementMasterDic; } }
		public Dictionary<int, EnhancementGradeMasterVO> enhancemetnGradeMasterDic { get { return master.EnhancementGradeMasterDic; } }
		public Dictionary<int, KeyRingMasterVO> keyRingMasterDic { get { return master.KeyRingMasterDic; } }
		public Dictionary<int, RegionMasterVO> regionMasterDic { get { return master.RegionMasterDic; } }
		public Dictionary<int, AreaMasterVO> areaMasterDic { get { return master.AreaMasterDic; } }
		public Dictionary<int, VoiceMasterVO> voiceMasterDic { get { return master.VoiceMasterDic; } }
		public Dictionary<int, NpcMasterVO> npcMasterDic { get { return master.NpcMasterDic; } }
		public Dictionary<int, MissionMasterVO> missionMasters { get { return master.MissionMasterDic; } }
		public Dictionary<int, QuestMasterVO> questMasters { get { return master.QuestMasterDic; } }
		public Dictionary<int, EnemyGroupMasterVO> enemyGroupMasterVOs { get { return master.EnemyGroupMasterDic; } }
		public Dictionary<int, EnemyUnitMasterVO> enemyUnitMasterDic { get { return master.EnemyUnitMasterDic; } }
		public Dictionary<string, StampMasterVO> stampMasters { get { return master.StampMasterDic; } }
		public Dictionary<int, ActiveAbilityMasterVO> activeAbilityMasterDic { get { return master.ActiveAbilityMasterDic; } }
		public Dictionary<int, PassiveAbilityMasterVO> passiveAbilityMasterDic { get { return master.PassiveAbilityMasterDic; } }
		public Dictionary<int, GachaMasterVO> gachaMasterDic { get { return master.GachaMasterDic; } }
		public Dictionary<int, ShopMasterVO> shopMasterDic { get { return master.ShopMasterDic; } }
	}
}
