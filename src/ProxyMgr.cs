/*
 * Holds one instance of each game proxy and drives their lifecycle in stages: CreateProxys
 * constructs most of them, CreateFileNotDepProxys builds and starts the loading-log proxy on its
 * own, three Init methods start the rest in groups, and DestroyProxys tears them down. The Init
 * and Destroy methods touch fields with no null checks, so they need the matching creation step to
 * have run first. Each of the 41 proxies gets Init from exactly one of the four methods that call
 * Init.
 */
using UnityEngine;
using com.ralvimex.proxy;

public class ProxyMgr :MonoBehaviour {
    /// <summary>
    /// The public fields are null until a creation method assigns them; other code reads the
    /// proxies directly through these fields.
    /// </summary>
    public ApplicationProxy ApplicationProxy;
    public MapProxy MapProxy;
    public LoginProxy LoginProxy;
    public PlayerProxy PlayerProxy;
    public PlayerInfoProxy PlayerInfoProxy; 
    public CityProxy CityProxy;
    public JobProxy JobProxy;
    public BattleUIProxy BattleUIProxy;
    public BookmarkProxy BookmarkProxy;
    public TroopProxy TroopProxy;
    public RequirementProxy RequirementProxy;
    public GeneralProxy GeneralProxy;
    public ResearchProxy ResearchProxy;
    public MailProxy MailProxy;
    public PlayerItemProxy PlayerItemProxy;
    public MarchTeamProxy MarchTeamProxy;
    public BattleProxy BattleProxy;
    public MarchProxy MarchProxy;
    public QuestProxy QuestProxy;
    public RaidRecordProxy RaidRecordProxy;
    public LoadingLogProxy LoadingLogProxy;
    public RankListProxy RankListProxy;
    public SkillGDSProxy SkillGDSProxy;
    public BuffDataProxy BuffDataProxy;
    public TournamentProxy TournamentProxy;
    public IllustrationProxy IllustrationProxy;
    public LoginRewardProxy LoginRewardProxy;
    public ChatProxy ChatProxy;
    public GeneralFragmentProxy GeneralFragmentProxy;
    public AllianceProxy AllianceProxy;
    public LuckyDrawProxy LuckyDrawProxy;
    public DailyActivityProxy DailyActivityProxy;
    public DailyKingdomQuestProxy DailyKingdomQuestProxy;
    public ActivityLoginProxy ActivityLoginProxy;
    public VIPProxy VIPProxy;
    public CityWarProxy CityWarProxy;
    public PaymentProxy PaymentProxy;
    public OuterCityProxy OuterCityProxy;
    public BorderFortressProxy BorderFortressProxy;
    public ActivityLevelGiftProxy ActivityLevelGiftProxy;
    public ActivitySumRechargeProxy ActivitySumRechargeProxy;

    public void CreateProxys() {
        // Covers 40 of the 41 fields; LoadingLogProxy is left for CreateFileNotDepProxys. Proxies
        // are only constructed here and not started. A second call replaces every instance without
        // calling Destroy on the old ones.
        ApplicationProxy = new ApplicationProxy();
        LoginProxy = new LoginProxy();
        MapProxy = new MapProxy();
        PlayerProxy = new PlayerProxy();
        PlayerInfoProxy = new PlayerInfoProxy();
        CityProxy = new CityProxy();
        JobProxy = new JobProxy();
        BookmarkProxy = new BookmarkProxy();
        TroopProxy = new TroopProxy();
        RequirementProxy = new RequirementProxy();
        GeneralProxy = new GeneralProxy();
        ResearchProxy = new ResearchProxy();
        PlayerItemProxy = new PlayerItemProxy();
        MarchTeamProxy = new MarchTeamProxy();
        MailProxy = new MailProxy();
        BattleProxy = new BattleProxy();
        MarchProxy = new MarchProxy();
        QuestProxy = new QuestProxy();
        BattleUIProxy = new BattleUIProxy();
        RaidRecordProxy = new RaidRecordProxy();
        RankListProxy = new RankListProxy();
        SkillGDSProxy = new SkillGDSProxy();
        BuffDataProxy = new BuffDataProxy();
        TournamentProxy = new TournamentProxy();
        IllustrationProxy = new IllustrationProxy();
        LoginRewardProxy = new LoginRewardProxy();
        ChatProxy = new ChatProxy();
        GeneralFragmentProxy = new GeneralFragmentProxy();
        AllianceProxy = new AllianceProxy();
        LuckyDrawProxy = new LuckyDrawProxy();
        DailyActivityProxy = new DailyActivityProxy();
        DailyKingdomQuestProxy = new DailyKingdomQuestProxy();
        ActivityLoginProxy = new ActivityLoginProxy();
        VIPProxy = new VIPProxy();
        CityWarProxy = new CityWarProxy();
        PaymentProxy = new PaymentProxy();
        OuterCityProxy = new OuterCityProxy();
        BorderFortressProxy = new BorderFortressProxy();
        ActivityLevelGiftProxy = new ActivityLevelGiftProxy();
        // After this line every field except LoadingLogProxy is non-null, which the three Init
        // methods below rely on.
        ActivitySumRechargeProxy = new ActivitySumRechargeProxy();
    }

    // 创建 文件 不依赖 gds 的 proxy
    public void CreateFileNotDepProxys() {
        // 加载日志
        LoadingLogProxy = new LoadingLogProxy();
        // Unlike the other proxies, this one is built and initialized in the same method and does
        // not depend on CreateProxys. Calling it twice replaces the proxy without destroying the
        // first one.
        LoadingLogProxy.Init();
    }

	//依赖 gds 的 proxys
    public void InitGDSDependentProxys() {
        // Without a prior CreateProxys, MapProxy is null and this first call throws
        // NullReferenceException, so none of these 16 proxies start. Nothing in this class orders
        // this group against the other Init methods.
        MapProxy.Init();
        CityProxy.Init();
        TroopProxy.Init();
        RequirementProxy.Init();
        GeneralProxy.Init();
        ResearchProxy.Init();
        PlayerItemProxy.Init();
        QuestProxy.Init();
        SkillGDSProxy.Init();
        BuffDataProxy.Init();
        TournamentProxy.Init();
        AllianceProxy.Init();
        OuterCityProxy.Init();
        PaymentProxy.Init();
        BorderFortressProxy.Init();
        ActivityLevelGiftProxy.Init();
    }

    //不依赖GDS的 Protocol
    public void InitNonGDSDependentProxys() {
        // Starts 23 proxies and has the same need for CreateProxys first; it shares no state with
        // the GDS group inside this class, so the two groups can run in either order.
        ApplicationProxy.Init();        
        LoginProxy.Init();        
        PlayerInfoProxy.Init();        
        PlayerProxy.Init();        
        BookmarkProxy.Init();        
        JobProxy.Init();
        MarchTeamProxy.Init();
        BattleProxy.Init();
        MarchProxy.Init();
        RaidRecordProxy.Init();
        BattleUIProxy.Init();
        RankListProxy.Init();
        IllustrationProxy.Init();
        LoginRewardProxy.Init();
        ChatProxy.Init();
        GeneralFragmentProxy.Init();
        LuckyDrawProxy.Init();
        DailyActivityProxy.Init();
        DailyKingdomQuestProxy.Init();
        ActivityLoginProxy.Init();
        VIPProxy.Init();
        CityWarProxy.Init();
        ActivitySumRechargeProxy.Init();
    }

    //依赖 login 的 Protocol
    public void InitLoginDependentProxys() {
        // MailProxy is the only proxy in this group. Together with the other two Init methods and
        // CreateFileNotDepProxys, this gives Init to each field once.
        MailProxy.Init();
    }

    /// <summary>
   /// 销毁所有Proxy
   /// 游戏退出时调用
   /// </summary>
    public void DestroyProxys() {
        // Destroy is called on a proxy before its field is set to null. With no null checks, this
        // needs both creation methods to have run; a second call throws at once because
        // ApplicationProxy is already null.
        ApplicationProxy.Destroy();
        ApplicationProxy = null;
        
        MapProxy.Destroy();
        MapProxy = null;
        
        PlayerInfoProxy.Destroy();
        PlayerInfoProxy = null;
        
        LoginProxy.Destroy();
        LoginProxy = null;
        
        PlayerProxy.Destroy();
        			PlayerProxy = null;
        
        CityProxy.Destroy();
        			CityProxy = null;
        
        JobProxy.Destroy();
        			JobProxy = null;
        
        BattleUIProxy.Destroy();
        				  BattleUIProxy = null;
        
        BookmarkProxy.Destroy();
        			  BookmarkProxy = null;
        
        TroopProxy.Destroy();
        			TroopProxy = null;
        
        RequirementProxy.Destroy();
        				 RequirementProxy = null;
        
        GeneralProxy.Destroy();
        				 GeneralProxy = null;
        
        ResearchProxy.Destroy();
        				ResearchProxy = null;
                        
        MailProxy.Destroy();
        				MailProxy = null;
        
        PlayerItemProxy.Destroy();
        				PlayerItemProxy = null;
        
        MarchTeamProxy.Destroy();
        				MarchTeamProxy = null;
        
        BattleProxy.Destroy();
        				BattleProxy = null;
        
        MarchProxy.Destroy();
        				MarchProxy = null;
        
        RaidRecordProxy.Destroy();
        				RaidRecordProxy = null;

        //销毁LoadingLogProxy
        LoadingLogProxy.Destroy();
        // If CreateFileNotDepProxys never ran, the call above throws here after the earlier
        // proxies have already been destroyed and nulled, leaving the rest still alive.
        LoadingLogProxy = null;

        //销毁RankListProxy
        RankListProxy.Destroy();
        RankListProxy = null;

        //销毁SkillGDSProxy
        SkillGDSProxy.Destroy();
        SkillGDSProxy = null;

        //销毁BuffDataProxy
        BuffDataProxy.Destroy();
        BuffDataProxy = null;
        
        TournamentProxy.Destroy();
        TournamentProxy = null;
        
        IllustrationProxy.Destroy();
        IllustrationProxy = null;

        LoginRewardProxy.Destroy();
        LoginRewardProxy = null;

        ChatProxy.Destroy();
        ChatProxy = null;

        GeneralFragmentProxy.Destroy();
        GeneralFragmentProxy = null;
        
        AllianceProxy.Destroy();
        AllianceProxy = null;
        
        LuckyDrawProxy.Destroy();
        LuckyDrawProxy = null;
        
        DailyActivityProxy.Destroy();
        DailyActivityProxy = null;

        DailyKingdomQuestProxy.Destroy();
        DailyKingdomQuestProxy = null;
        
        ActivityLoginProxy.Destroy();
        ActivityLoginProxy = null;
        
        VIPProxy.Destroy();
        VIPProxy = null;

        CityWarProxy.Destroy();
        CityWarProxy = null;
        PaymentProxy.Destroy();
        PaymentProxy = null;
        OuterCityProxy.Destroy();
        OuterCityProxy = null;
        BorderFortressProxy.Destroy();
        BorderFortressProxy = null;
        ActivityLevelGiftProxy.Destroy();
        ActivityLevelGiftProxy = null;
        ActivitySumRechargeProxy.Destroy();
        // Once this finishes, the fields cleared above are null, and any later access through them
        // throws until the proxies are created again.
        ActivitySumRechargeProxy = null;
    }
}
