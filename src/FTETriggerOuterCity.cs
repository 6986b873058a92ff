/*
 * Builds the tutorial for creating an outer city. It focuses and clicks city slot 104, then guides
 * the player first to the military option and then to the economy option. Portrait lines are
 * spoken between the two clicks, in the order step_3, step_2, step_4.
 */
using System.Collections.Generic;

public class FTETriggerOuterCity : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_fte.secondary_city.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		_steps.Add (new FTEStepCitySlotFocus(104));
		_steps.Add (new FTEStepCitySlotClick(104));
		_steps.Add (new FTEStepUIClick_Trigger("OuterCityCreateSelectMilitary", true));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_fte.secondary_city.step_3")}, blockAction:true, wordIndex:0));

		// The portrait is not hidden before this click, so it stays on screen through the economy
		// choice and the last two lines.
		_steps.Add (new FTEStepUIClick_Trigger("OuterCityCreateSelectEconomy", true));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_fte.secondary_city.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new List<string>{DI18n.T ("trigger_fte.secondary_city.step_4")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));

	}
}
