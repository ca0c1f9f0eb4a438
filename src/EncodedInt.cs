/// <summary>
/// An int kept obfuscated in memory: stored xor-ed with a key of its own, so the plain value is
/// never in memory. The default (unconstructed) value reads as 0.
/// </summary>
[System.Serializable]
public struct EncodedInt
{
	[System.NonSerialized] private static System.Random keys = new System.Random();

	private int key;
	private int encoded;

	public EncodedInt(int val)
	{
		key = 0;
		encoded = 0;
		setValue(val);
	}

	/// <summary>
	/// Every write draws a fresh key.
	/// </summary>
	public void setValue(int val)
	{
		key = keys.Next(1, int.MaxValue);
		encoded = val ^ key;
	}

	public int getValue()
	{
		return encoded ^ key;
	}

	public static implicit operator EncodedInt(int val)
	{
		return new EncodedInt(val);
	}
}
