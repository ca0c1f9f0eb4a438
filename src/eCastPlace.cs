/// <summary>
/// Where a scroll may be cast (ScrollParam.castOn). ScrollManager.BuildHexes offers the hexes of
/// that kind in the cast range; every place but the three friend kinds counts as offensive.
/// </summary>
[System.Serializable]
public enum eCastPlace
{
	anywhere = 0,
	enemy = 1,
	enemyNoHero = 2,
	friend = 3,
	armedFriend = 4,
	emptyGround = 5,
	woundedFriend = 6,
}
