/*
 * Checks that BuildingUtils.BuildingLevel2DispLevel turns a building's level into the display
 * stage it has reached, with different thresholds for each building type.
 */
using Xunit;

public class BuildingRulesTests
{
	[Theory]
	[InlineData("home", 0u, 0)]
	[InlineData("home", 25u, 3)]
	[InlineData("secondary_farm", 18u, 3)]
	[InlineData("secondary_farm", 25u, 4)]
	[InlineData("barrack", 12u, 3)]
	public void DisplayStageCountsTheThresholdsReached(string building, uint level, int stage)
	{
		Assert.Equal(stage, BuildingUtils.BuildingLevel2DispLevel(building, level));
	}
}
