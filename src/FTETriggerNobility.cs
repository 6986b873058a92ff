/// <summary>
/// Builds the nobility tutorial. It posts a start event right away, then queues a portrait line,
/// two guided clicks (the player head, then the nobility button) and two more lines. The event is
/// posted while the steps are being built, before any of them runs.
/// </summary>
public class FTETriggerNobility : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();
		
		// Posted at build time with a null payload, so anything listening reacts before the first
		// step is shown.
		App.EventMgr.Post (EventId.FTENobilityStart, null);

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new System.Collections.Generic.List<string>{DI18n.T ("trigger_fte.player_nobility.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		_steps.Add (new FTEStepUIClick_Trigger("NobilityClickPlayerHead", true));
		_steps.Add (new FTEStepUIClick_Trigger("NobilityClickNobilityButton", true));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new System.Collections.Generic.List<string>{DI18n.T ("trigger_fte.player_nobility.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new System.Collections.Generic.List<string>{DI18n.T ("trigger_fte.player_nobility.step_3")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
	}
}
