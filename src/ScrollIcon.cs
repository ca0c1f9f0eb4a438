using UnityEngine;

/// <summary>
/// A scroll or potion in the scroll window: it shows the item's icon and how many there are
/// (SetScroll, SetScrollNum), and a Click picks the item for casting (ScrollManager.Phase1).
/// </summary>
[System.Serializable]
public class ScrollIcon : MonoBehaviour
{
	public eScroll id;
	public TextMesh numText;

	public virtual void SetScroll(eScroll scroll)
	{
		id = scroll;
		ScrollParam p = ScrollsParam.Get(scroll);
		Renderer r = GetComponent<Renderer>();
		if (p && r) r.material = p.icon;
	}

	public virtual void SetScrollNum(int n)
	{
		if (numText) numText.text = string.Empty + n;
	}

	public virtual void Click()
	{
		ScrollManager.Phase1((int)id);
	}
}
