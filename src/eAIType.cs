/// <summary>
/// How the AI drives a unit (Unit.AIsetting). The unit save keeps it as an int, so the numbers
/// must stay fixed. standard is the default, which MissionRules may replace at start.
/// </summary>
[System.Serializable]
public enum eAIType 
{
	standard = 0,
	PassTurn = 1,
	civil = 2,
	runner = 3,
	runnerHoldPosition = 4,
	neverMove = 5,
	neverMoveIgnoreHeroes = 6,
	LineOfSightRunner = 7,
	chaseFirstUnitId = 8,
	SpreadScroll = 9,
	ignoreHeroes = 10,
	lane = 11,
}
