/*
 * Builds the general skill tutorial as ordered steps after the base ones. The camp's NPC speaks,
 * the general view opens, and the steps wait for EventMenuOpened before the NPC speaks again. That
 * order keeps the second explanation from appearing before the view it describes is open.
 */
using System.Collections.Generic;

/// <summary>
/// Tutorial for the general skills unlocked by level: opens the general view and explains skill points.
/// </summary>
public class FTETriggerGeneralSkill : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();

		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, new List<string>{DI18n.T ("trigger_fte.general_skill.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		_steps.Add (new FTEStepAction(()=>{
			App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.GeneralView, null, false);
		}));
		_steps.Add (new FTEStepWaitEvent(EventId.EventMenuOpened));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, new List<string>{DI18n.T ("trigger_fte.general_skill.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
	}
}
