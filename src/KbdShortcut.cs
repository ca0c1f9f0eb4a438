/// <summary>
/// The actions that have a keyboard shortcut.
/// </summary>
[System.Serializable]
public enum KbdShortcut
{
	EndTurn = 0,
	UndoMove = 1,
	CenterOnSelected = 2,
	CenterOnNext = 3,
	ScrollsWindow = 4,
	Menu = 5,
}
