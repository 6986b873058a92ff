using System.Collections.Generic;

/// <summary>
/// Tutorial shown the first time the kingdom quest tab of the daily activity dialog opens.
/// </summary>
public class FTETriggerKingdomQuest : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, new List<string>{DI18n.T ("trigger_fte.kingdom_quest.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, new List<string>{DI18n.T ("trigger_fte.kingdom_quest.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
	}
}
