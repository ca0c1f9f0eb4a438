// Engine stand-in for UnityEngine.KeyCode: the keys the game binds, with Unity's numbers.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		C = 99,
		S = 115,
	}
}
