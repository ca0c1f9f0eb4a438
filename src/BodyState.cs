/// <summary>
/// The animation state of a soldier figure (AnimatedCharacter) and of the horse that follows its
/// rider. idle is 0, and the states are cast to and from int.
/// </summary>
[System.Serializable]
public enum BodyState 
{
	idle = 0,
	move = 1,
	attack = 2,
	beforeAttack = 3,
	afterAttack = 4,
	dead = 5,
}
