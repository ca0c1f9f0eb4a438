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

	/// <summary>
	/// The row bound to the shortcut, or null when it has none.
	/// </summary>
	public static KbdShortcutCode Find(KbdShortcut shortcut)
	{
		if(shortcuts == null)
			Init();
		for(int i = 0; i < shortcuts.Length; i++)
			if(shortcuts[i].shortcut == shortcut)
				return shortcuts[i];
		return null;
	}

	/// <summary>
	/// The key bound to the shortcut, or KeyCode.None.
	/// </summary>
	public static KeyCode GetKey(KbdShortcut shortcut)
	{
		KbdShortcutCode code = Find(shortcut);
		return code != null ? code.key : KeyCode.None;
	}
}
