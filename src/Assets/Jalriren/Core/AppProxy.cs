/*
 * Gives one shared place to reach every API proxy. The singleton creates one instance of each
 * proxy when it is first accessed, so all callers share the same proxy objects and any state they
 * hold.
 */
using Jalriren.Proxy;

namespace Jalriren.Core
{
	public class AppProxy
	{
		/// <summary>
		/// Created on first access to Instance; the private constructor keeps other code from
		/// making a second set of proxies.
		/// </summary>
		private static AppProxy _instance;

		public GameProxy 				gameProxy 				= new GameProxy();
		public UserProxy				userProxy				= new UserProxy();
		public BattleProxy				battleProxy				= new BattleProxy();
		/// <summary>
		/// Also reachable as realtimeBattleProxy, so both names refer to this same object.
		/// </summary>
		public FayeProxy				fayeProxy				= new FayeProxy();
		public MatchingProxy			matchingProxy			= new MatchingProxy();
		public UnitProxy				unitProxy				= new UnitProxy();
		public PlayerProxy				playerProxy				= new PlayerProxy();
		public EnhancementProxy			enhancementProxy		= new EnhancementProxy();
		public InventoryProxy			inventoryProxy			= new InventoryProxy();
		public DebugProxy				debugProxy				= new DebugProxy();
		public EvoloveProxy				evolveProxy				= new EvoloveProxy();
		public QuestProxy				questProxy				= new QuestProxy();
		public ShopProxy				shopProxy				= new ShopProxy();
		public StoryProxy				storyProxy				= new StoryProxy();
		public GachaProxy				gachaProxy				= new GachaProxy();
		public PresentBoxProxy			presentBoxProxy			= new PresentBoxProxy();
		public PaymentShopProxy			paymentShopProxy		= new PaymentShopProxy();
		public GroupChatProxy			groupChatProxy			= new GroupChatProxy();
		public GardenProxy				gardenProxy				= new GardenProxy();
		public ExchangeProxy			exchangeProxy			= new ExchangeProxy();
		public AreaProxy				areaProxy				= new AreaProxy();
		public MessageProxy				messageProxy			= new MessageProxy();
		public PartyProxy				partyProxy				= new PartyProxy();
		public KeyRingProxy				keyRingProxy			= new KeyRingProxy();
		public TowerProxy				towerProxy		        = new TowerProxy();
		public TutorialProxy			tutorialProxy			= new TutorialProxy();
		public InheritProxy				inheritProxy			= new InheritProxy();

		private AppProxy()
		{
		}

		public static AppProxy Instance
		{
			get
			{
				if (_instance == null) _instance = new AppProxy();
				return _instance;
			}
		}

		/// <summary>
		/// Returns fayeProxy through the IRealtimeBattleProxy interface, so realtime battle code
		/// depends only on that interface and still shares the instance held in fayeProxy.
		/// </summary>
		public IRealtimeBattleProxy realtimeBattleProxy
		{
			get { return fayeProxy; }
		}

	}
}
