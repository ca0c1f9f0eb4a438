/*
 * Serializable record binding a KbdShortcut to a KeyCode, plus whether that binding may be
 * customized.
 */
using System;
using UnityEngine;

[System.Serializable]
public class KbdShortcutCode{
	public KbdShortcut  shortcut;
	public KeyCode      key;
	public bool         customizable;
    
	public KbdShortcutCode(KbdShortcut _shortcut, KeyCode _key, bool _customizable ){
		this.shortcut = _shortcut;
		this.key = _key;
		this.customizable = _customizable;
	}
}
