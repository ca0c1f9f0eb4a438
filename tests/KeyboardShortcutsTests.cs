using UnityEngine;
using Xunit;

public class KeyboardShortcutsTests
{
	[Fact]
	public void ABoundKeyIsFoundForItsShortcut()
	{
		KeyboardShortcuts.Init();
		KbdShortcutCode row = KeyboardShortcuts.Find(KbdShortcut.EndTurn);
		Assert.Equal(KeyCode.Return, row.key);
		Assert.Equal(KeyCode.Escape, KeyboardShortcuts.GetKey(KbdShortcut.Menu));
		Assert.False(KeyboardShortcuts.Find(KbdShortcut.Menu).customizable);
	}
}
