/// <summary>
/// Advances a V2.Engine on each Update call and keeps a BattleSoundAgent in step with it. The base
/// constructor stores the view and engine, creates the sound agent and then calls the virtual Init,
/// so subclass Init overrides run before the subclass constructor body. Both subclasses hook
/// OnMissleLoose onto the engine's arrowLooseHandler in Init and unhook it in Destroy before
/// base.Destroy clears the engine. RealtimeEngineRunner steps the engine to follow the view's last
/// server time, batching catch-up ticks and muting arrow counting meanwhile; PlaybackEngineRunner
/// steps once per Update.
/// </summary>
public abstract class BattleEngineRunner
{
    protected BattleView viewRef;
    protected V2.Engine engine;
    protected BattleSoundAgent soundAgent;

    public abstract void Update();

    public BattleEngineRunner(BattleView viewRef, V2.Engine engine)
    {
        this.viewRef = viewRef;
        Utils.AssertNotNull(engine);
        this.engine = engine;

        this.soundAgent = new BattleSoundAgent(this);

        // Init is virtual and runs here, so in RealtimeEngineRunner it executes before
        // MaxTicksPerUpdate, recorder and startToRun are assigned; overrides can rely only on
        // viewRef, engine and soundAgent.
        this.Init();
    }

    public V2.Engine AssociatedEngine { get { return this.engine; } }

    public virtual void Init() { }
    public virtual void Destroy()
    {
        this.soundAgent.Exit();
        this.soundAgent = null;

        // Subclasses must detach from engine before calling this, because engine is nulled here.
        this.engine = null;
    }

    public void EnableSound()
    {
        this.soundAgent.Enter();
    }

    public void DisableSound()
    {
        this.soundAgent.Exit();
    }
}

public class RealtimeEngineRunner : BattleEngineRunner
{
    // Time consuming recorder
    private class BattleLoadingTimeRecorder
    {
        private ulong startRecordTime = 0;
        private ulong endRecordTime = 0;

        public BattleLoadingTimeRecorder()
        {
        }

        /// <summary>
        /// A start time of zero means recording has not begun.
        /// </summary>
        public bool IsStarted { get { return 0 != this.startRecordTime; } }

        public void StartRecord()
        {
            this.startRecordTime = Utils.UnixTimeMS;
        }

        public void EndRecord()
        {
            Utils.Assert(this.IsStarted, string.Empty);
            this.endRecordTime = Utils.UnixTimeMS;
            ulong ems = this.endRecordTime - this.startRecordTime;

            // Durations above 10000 ms are dropped, and within that range the ulong fits the int
            // cast.
            if (ems <= 10000)
            {
                App.ProxyMgr.LoadingLogProxy.SaveBattleLoadingTimeMS((int)ems);
            }
        }
    }

    private BattleLoadingTimeRecorder recorder;
    private Utils.OneShotDelegateWrapper startToRun;
    private bool isBatching;

    public RealtimeEngineRunner(BattleView viewRef, V2.Engine engine, int maxTick)
        : base(viewRef, engine)
    {
        this.MaxTicksPerUpdate = maxTick;
        this.recorder = new BattleLoadingTimeRecorder();
        // When invoked, the wrapped action posts RealtimeBattleReadyToPlay with this runner as its
        // payload.
        this.startToRun = new Utils.OneShotDelegateWrapper((object arg) =>
       {
           App.EventMgr.Post(EventId.RealtimeBattleReadyToPlay, this);
       }
       , null);
    }

    public int MaxTicksPerUpdate { get; set; }

    public override void Update()
    {
        Utils.Assert(this.engine.IsRunning, string.Empty);

        this.isBatching = false;

        // The first Update starts the timer, and recorder is nulled after the first non-batching
        // frame, so the load time is measured only once.
        if (this.recorder != null && !this.recorder.IsStarted)
        {
            this.recorder.StartRecord();
        }

        ulong engineMS = this.engine.CurrentTimeMS;
        ulong serverMS = this.viewRef.LastUpdateServerTimeMS;

        // Gap between the view's server time and the engine's time; the ulong difference cast to
        // long turns negative when the engine is ahead.
        long spanMS = (long)(serverMS - engineMS);
        // Turns the gap into ticks at 30 per second, truncating: 100 ms gives 3 (batching), 50 ms
        // gives 1 (a single step), and 20 ms or a negative gap gives 0 or less, so the engine is
        // not stepped.
        long spanTick = spanMS * 30 / 1000;
        this.isBatching = (spanTick > 1);

        int stepedTicks = 0;
        if (spanTick == 1)
        {
            // Perfectly tick race, no batching needed
            this.engine.Update();
            // Only the single-step path updates sound; batched catch-up skips it.
            this.soundAgent.Update();
            stepedTicks++;
        }
        else if (spanTick > 1)
        {
            // Speed up to the server tick
            do
            {
                // The do-while steps at least once and goes on while the engine runs, is still
                // behind serverMS and has taken fewer than MaxTicksPerUpdate ticks; with a cap of
                // 5 and a 10-tick gap, 5 ticks are left for later frames.
                this.engine.Update();
                stepedTicks++;
                engineMS = this.engine.CurrentTimeMS;
            }
            while (this.engine.IsRunning && (engineMS < serverMS && (stepedTicks < MaxTicksPerUpdate)));
        }

        if (stepedTicks < MaxTicksPerUpdate)
        {
            // Reached by any frame that stayed below the cap, including one with no steps, which
            // counts as caught up.
            this.startToRun.Invoke();
        }

        if (this.recorder != null && !this.isBatching)
        {
            this.recorder.EndRecord();
            this.recorder = null;
        }
    }

    public override void Init()
    {
        base.Init();

        this.engine.ctx.arrowLooseHandler += this.OnMissleLoose;
    }

    public override void Destroy()
    {
        // Triggers startToRun on teardown too, covering a runner destroyed before it ever caught
        // up.
        this.startToRun.Invoke();
        this.engine.ctx.arrowLooseHandler -= this.OnMissleLoose;

        base.Destroy();
    }

    public void OnMissleLoose(V2.Missle self)
    {
        // Arrows fired during batched catch-up are not counted, just as the sound agent is not
        // updated while batching.
        if (!this.isBatching)
        {
            this.soundAgent.AddArrowCount();
        }
    }
}

public class PlaybackEngineRunner : BattleEngineRunner
{
    public PlaybackEngineRunner(BattleView viewRef, V2.Engine engine)
        : base(viewRef, engine)
    {
    }

    public override void Update()
    {
        Utils.Assert(this.engine.IsRunning, string.Empty);
        this.engine.Update();
        this.soundAgent.Update();
    }

    public override void Init()
    {
        base.Init();

        this.engine.ctx.arrowLooseHandler += this.OnMissleLoose;
    }

    public override void Destroy()
    {
        this.engine.ctx.arrowLooseHandler -= this.OnMissleLoose;

        base.Destroy();
    }

    public void OnMissleLoose(V2.Missle self)
    {
        // Playback never batches, so every arrow is counted.
        this.soundAgent.AddArrowCount();
    }
}
