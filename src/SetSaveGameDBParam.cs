/*
 * A serializable record pairing a save-game parameter name with an operation, Set or Add, and an
 * integer value.
 */
using UnityEngine;

[System.Serializable]
public class SetSaveGameDBParam {
	[System.Serializable]
	public enum Operation
	{
		Set,
		Add,
	}
	
	public string param;
	public Operation operation;
	public int val;
	
	public SetSaveGameDBParam() {}
	
	public SetSaveGameDBParam(string _param, Operation _operation, int _val)
	{
		param = _param;
		operation = _operation;
		val = _val;
	}
}
