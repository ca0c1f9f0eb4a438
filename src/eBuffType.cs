/// <summary>
/// The kind of effect a scroll leaves on a unit (ScrollParam.type): a dispel removes the positive
/// ones from enemies and the negative ones from friends, and debuff immunity blocks the negative.
/// </summary>
[System.Serializable]
public enum eBuffType
{
	none = 0,
	positive = 1,
	neutral = 2,
	negative = 3,
}
