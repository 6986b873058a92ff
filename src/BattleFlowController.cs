/*
 * Battle flow controllers for each mode, which shape an engine's stage behaviour once Init(view,
 * engine) has stored their references. The self-city, realtime and FTE variants set or extend the
 * engine's cheering or approaching stages. The realtime one also runs a small state machine in
 * Update. Once the battle has been visible long enough and cheering has run out, it fetches fresh
 * battle info, copies its hijack fields into the view's running battle data and then lets cheering
 * end.
 */
using proto_structs;

public abstract class BattleFlowController
{
    protected BattleView viewRef;
    protected V2.Engine engineRef;

    public abstract void Update();

    protected BattleFlowController()
    {
    }

    public virtual void Init(BattleView viewRef, V2.Engine engine)
    {
        this.viewRef = viewRef;
        this.engineRef = engine;
    }
}

public class SelfCityBattleFlowController : BattleFlowController
{
    public SelfCityBattleFlowController()
    {
    }

    public override void Init(BattleView viewRef, V2.Engine engine)
    {
        base.Init(viewRef, engine);
        // Adds 30 ticks to whatever cheering time the engine already has rather than replacing it.
        this.engineRef.cheerTicksRemain += 30;
    }

    public override void Update()
    {
    }
}

public class RealtimeBattleFlowController : BattleFlowController
{
    private const int MIN_VISIBLE_TICKS = 100;

    private int visibleTicks = 0;
    private FlowCode flow = FlowCode.PREPAREING;

    public RealtimeBattleFlowController()
    {

    }

    public override void Init(BattleView viewRef, V2.Engine engine)
    {
        base.Init(viewRef, engine);
        // Replaces any existing manipulator; keepCheering holds the engine in its cheering stage
        // until FinishRefresh clears it.
        engine.stageManipulator = new V2.EngineStageManipulator()
        {
            manipulateCheering = true,
            keepCheering = true,
        };
        this.engineRef.cheerTicksRemain += 30;
    }

    public override void Update()
    {
        switch (this.flow)
        {
            case FlowCode.PREPAREING:
            {
                if (this.viewRef.IsBattlePlaying)
                {
                    this.flow = FlowCode.WATCHING;
                }
                break;
            }

            case FlowCode.WATCHING:
            {
                // Counts Update calls while watching, so MIN_VISIBLE_TICKS means 100 calls to this
                // method.
                ++this.visibleTicks;
                if (this.visibleTicks >= MIN_VISIBLE_TICKS)
                {
                    // The refresh starts only once 100 watched updates have passed and
                    // cheerTicksRemain has reached zero or below.
                    if (this.engineRef.cheerTicksRemain <= 0)
                    {
                        this.RefreshBattleData();
                    }
                }
                break;
            }

            // REFRESHING and FINISHED do nothing, and RefreshBattleData leaves WATCHING at once,
            // so each controller sends one info request.
            default:
            {
                break;
            }
        }
    }

    private enum FlowCode
    {
        PREPAREING,
        WATCHING,
        REFRESHING,
        FINISHED,
    }

    private void RefreshBattleData()
    {
        this.flow = FlowCode.REFRESHING;
        Battle bd = this.viewRef.RunningBattleData;
        Utils.AssertNotNull(bd);
        // Both callbacks end the refresh; the parameterless one passes null, so only the state
        // change and the cheering release happen.
        App.ProxyMgr.BattleProxy.GetBattleInfoByBattleId(bd.id, () =>
        {
            this.FinishRefresh(null);
        },
        bi =>
        {
            this.FinishRefresh(bi.info);
        });
    }

    private void FinishRefresh(Battle b)
    {
        Battle bd = this.viewRef.RunningBattleData;
        if (b != null)
        {
            bd.hijackInfo = b.hijackInfo;
            bd.hijackdAt = b.hijackdAt;
            bd.lastTurn = b.lastTurn;
        }
        this.flow = FlowCode.FINISHED;
        this.engineRef.stageManipulator.keepCheering = false;
    }
}

public class PlaybackBattleFlowController : BattleFlowController
{
    public PlaybackBattleFlowController()
    {
    }

    public override void Update()
    {
    }
}

public class FTEBattleFlowController : BattleFlowController
{
    public FTEBattleFlowController()
    {
    }

    public override void Init(BattleView viewRef, V2.Engine engine)
    {
        base.Init(viewRef, engine);
        engine.stageManipulator = new V2.EngineStageManipulator
        {
            manipulateApproaching = true,
            keepApproaching = true,
        };
    }

    public override void Update()
    {
    }

    public void EndApproachingStage()
    {
        // Lets the engine leave the approaching stage that Init told it to hold.
        this.engineRef.stageManipulator.keepApproaching = false;
    }
}
