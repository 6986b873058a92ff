/// <summary>
/// How a player stands to the local player (TempRelationFunc.GetRelation).
/// </summary>
public enum RelationType
{
	my,
	guild,
	camp,
	otherCamp,
}
