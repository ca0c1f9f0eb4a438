using UnityEngine;

/// <summary>
/// A base building that sells scrolls or potions: upgrade is its tier, and scrolls1..scrolls5 are
/// the items of tiers 1 to 5.
/// </summary>
[System.Serializable]
public class ShopBuilding : MonoBehaviour
{
	public eUpgrade upgrade;
	public eScroll[] scrolls1 = new eScroll[0];
	public eScroll[] scrolls2 = new eScroll[0];
	public eScroll[] scrolls3 = new eScroll[0];
	public eScroll[] scrolls4 = new eScroll[0];
	public eScroll[] scrolls5 = new eScroll[0];
}
