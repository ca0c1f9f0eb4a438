using UnityEngine;

/// <summary>
/// A race's flag: the three team colours and the number of the flag texture they tint
/// (TeamColorManager.GetTexture).
/// </summary>
[System.Serializable]
public class FlagSetup
{
	public Color color1;
	public Color color2;
	public Color color3;
	public int textureNum;

	public FlagSetup(Color color1, Color color2, Color color3, int textureNum)
	{
		this.color1 = color1;
		this.color2 = color2;
		this.color3 = color3;
		this.textureNum = textureNum;
	}
}
