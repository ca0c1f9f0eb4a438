using UnityEngine;

/// <summary>
/// The keyboard shortcuts table: one KbdShortcutCode row per action, built once at start.
/// </summary>
public class KeyboardShortcuts
{
	[System.NonSerialized] public static KbdShortcutCode[] shortcuts;

	/// <summary>
	/// Builds the default bindings; the menu key stays fixed, the others may be changed.
	/// </summary>
	public static void Init()
	{
		shortcuts = new KbdShortcutCode[] {
			new KbdShortcutCode(KbdShortcut.EndTurn,          KeyCode.Return,    true),
			new KbdShortcutCode(KbdShortcut.UndoMove,         KeyCode.Backspace, true),
			new KbdShortcutCode(KbdShortcut.CenterOnSelected, KeyCode.C,         true),
			new KbdShortcutCode(KbdShortcut.CenterOnNext,     KeyCode.Tab,       true),
			new KbdShortcutCode(KbdShortcut.ScrollsWindow,    KeyCode.S,         true),
			new KbdShortcutCode(KbdShortcut.Menu,             KeyCode.Escape,    false)
		};
	}
}
