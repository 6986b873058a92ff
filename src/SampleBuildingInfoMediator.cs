/*
 * Uses the generic building info mediator with the base view and adds no behavior.
 */
using proto_structs;


// ------------------------------------------------------------------ //
// Mediator
// ------------------------------------------------------------------ //

public class SampleBuildingInfoMediator : BaseBuildingInfoMediator<BaseBuildingInfoView>
{
	public SampleBuildingInfoMediator()
	{
	}
}
