/*
 * Shows a chest-reward window through a static instance set in Awake, which Open, Hide and
 * IsVisible rely on. Open swaps hideUI for the window, titles it by whether a remote multiplayer
 * player opened the chest, and fills up to three icon slots with the chest's scroll rewards and
 * gold; Hide swaps back only while the window is showing.
 */
using UnityEngine;

[System.Serializable]
public class UI_Chest : MonoBehaviour
{
	public GameObject hideUI;
	public GameObject window;
	public TextMesh title;
	public GameObject closeSingle;
	public GameObject closeMulti;
	public GameObject infoMulti;
	public TextMesh[] text;
	public Renderer[] icon;
	public Material goldMaterial;

	static UI_Chest instance;

	public void  Awake (){

		instance = this;
		window.SetActive(false);

		// Only one close button is shown: the single-player one when no multiplayer game exists,
		// otherwise the multiplayer one plus its info panel.
		closeSingle.SetActive(MultiplayerGame.instance == null);
		closeMulti.SetActive(MultiplayerGame.instance != null);
		infoMulti.SetActive(MultiplayerGame.instance != null);
	}

	public static bool IsVisible (){
		return instance.window.activeSelf;
	}


	public static void  Open ( Chest chest ,   int gold ,   bool multiRemote  ){
		instance.OpenPriv(chest, gold, multiRemote);
	}

	public static void  Hide (){
		if(instance && instance.window.activeSelf){
			instance.window.SetActive(false);
			instance.hideUI.SetActive(true);
		}
	}
	
	void  OpenPriv ( Chest chest ,   int gold ,   bool multiRemote  ){
		hideUI.SetActive(false);
		window.SetActive(true);

		if(MultiplayerGame.instance && multiRemote)
			title.text = Trl.Get("tNetChestOpenedByOther");
		else
			title.text = Trl.Get("tChestOpened");
		title.gameObject.SendMessage("TextChanged");

		icon[0].gameObject.SetActive(false);
		icon[1].gameObject.SetActive(false);
		icon[2].gameObject.SetActive(false);
		int rewardCount = 0;
		if(chest.scroll != eScroll.none && chest.scrollCount > 0)
			rewardCount++;
		if(chest.scroll2 != eScroll.none && chest.scroll2Count > 0)
			rewardCount++;
		if(gold > 0)
			rewardCount++;

		// Rewards fill consecutive slots starting here: one reward uses slot 0 and three use slots
		// 0 to 2, while two start at slot 1, so a scroll plus gold puts the scroll in slot 1 and
		// the gold in slot 2.
		int index = 0;
		if(rewardCount == 2)
			index = 1;
		
		if(chest.scroll != eScroll.none && chest.scrollCount > 0){
			icon[index].gameObject.SetActive(true);
			icon[index].material = ScrollsParam.Get(chest.scroll).icon;
			text[index].text = "" + chest.scrollCount + "x";
			index++;
		}
		if(chest.scroll2 != eScroll.none && chest.scroll2Count > 0){
			icon[index].gameObject.SetActive(true);
			icon[index].material = ScrollsParam.Get(chest.scroll2).icon;
			text[index].text = "" + chest.scroll2Count + "x";
			index++;
		}
		if(gold > 0){
			icon[index].gameObject.SetActive(true);
			icon[index].material = goldMaterial;
			text[index].text = "" + gold;
			index++;
		}
	}
}
