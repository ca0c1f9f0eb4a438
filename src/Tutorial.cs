/*
 * Runs a scripted tutorial battle as one long coroutine. Awake marks the tutorial active, locks
 * camera zoom and starts Idle. Idle hides the extra units, enemies and marker points, then brings
 * them in stage by stage, waiting each time for a dialogue to close or for the player to select,
 * move, end a turn or clear the enemies. The static tutorial and step flags are shared with other
 * code, and OnDisable resets them and unlocks zoom. If the player's units die, Defeat reloads the
 * matching tutorial scene; on victory, progress for the race is saved.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Tutorial : MonoBehaviour 
{
	/// <summary>
	/// Indexes 0 to 3 are used, so at least four entries are needed: 0, 1 and 2 form the first
	/// party and 3 fights the last stage alone.
	/// </summary>
	public Unit[] unit;
	/// <summary>
	/// At least nine entries are needed; they are released in groups: 0, then 1–2, then 3–5, then
	/// 6–8.
	/// </summary>
	public Unit[] enemy;
	/// <summary>
	/// At least five entries are needed. Point 3 shows while waiting for unit 0 to be selected, 1
	/// and 2 are positioning targets, 4 shows while waiting for unit 1, and 0 is unit 1's
	/// destination.
	/// </summary>
	public Transform[] point;
	public bool dwarfTutorial;
	[System.NonSerialized] public static bool tutorial = false;
	/// <summary>
	/// Set to 1 only while the end-turn lesson waits for the turn to change, otherwise 0.
	/// </summary>
	[System.NonSerialized] public static int step = 0;
	
	public virtual void  Awake()
	{
		CameraMove.locZoom = true;
		tutorial = true;
		StartCoroutine(Idle());
	}
	
	public virtual void  OnDisable()
	{
        CameraMove.locZoom = false;
		tutorial = false;
		step = 0;
	}
	
	/// <summary>
	/// For the dwarf tutorial, a key with a "Dwarf" suffix is preferred. Without one, the generic
	/// text has its "#h_Hero_1" token swapped for "#d_TankHero" and is shown as already translated
	/// text.
	/// </summary>
	public virtual void  ShowDialogue( string key  ) 
	{
		if (dwarfTutorial)
		{
			if (Trl.Has(key + "Dwarf"))
				Dialogue.Show( key + "Dwarf" );
			else
			{
				var text = Trl.Get(key);
				text = text.Replace("#h_Hero_1", "#d_TankHero");
				Dialogue.ShowTranslated(text);
			}
		}
		else
			Dialogue.Show( key );
	}
	
	/// <summary>
	/// Only the suffix fallback applies here, with no token replacement.
	/// </summary>
	public virtual void  ShowMessage( string key  ) 
	{
		if (dwarfTutorial && Trl.Has(key + "Dwarf"))
			Message.Show( key + "Dwarf" );
		else
			Message.Show( key );
	}
	
	public virtual IEnumerator  Idle()
	{
		// Used only to seed dist above 2 so the unit 1 movement loop runs at least once.
		const float d = 100f;
		foreach (var pnt in point)
			pnt.gameObject.SetActive( false );
		// Each yield null waits one frame, so the end-turn button is hidden after two frames and
		// the units after nine more.
		yield return null;
		yield return null;
		FightManager.instance.endTurnButton.SetActive( false );
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		unit[1].gameObject.SetActive( false );
		unit[2].gameObject.SetActive( false );
		unit[3].gameObject.SetActive( false );
		enemy[0].gameObject.SetActive( false );
		enemy[1].gameObject.SetActive( false );
		enemy[2].gameObject.SetActive( false );
		enemy[3].gameObject.SetActive( false );
		enemy[4].gameObject.SetActive( false );
		enemy[5].gameObject.SetActive( false );
		enemy[6].gameObject.SetActive( false );
		enemy[7].gameObject.SetActive( false );
		enemy[8].gameObject.SetActive( false );
		CameraMove.locZoom = false;
		Message.Hide();
		while (Mission.turn < 1) yield return new WaitForSeconds( 0.3f ); 
		ShowDialogue( "tDT_3" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		CameraMove.LookAt( unit[0].transform.position );
		unit[0].SetParty( eParty.player );
		CameraMove.UpdateBoundaries();
		ShowMessage( "tMT_3A" );
		point[3].gameObject.SetActive(true);
		while (FightManager.selected != unit[0])
			yield return new WaitForSeconds(  0.5f  );
		point[3].gameObject.SetActive( false );
		// Movement is detected by pos changing; until then the hint switches between the A and B
		// texts depending on whether anything is selected.
		var startPos = unit[0].pos;
		while (startPos == unit[0].pos)
		{
			if (!FightManager.selected)
				ShowMessage("tMT_3A");
			else
				ShowMessage("tMT_3B");
			yield return new WaitForSeconds(  0.5f  );
		}
		Message.Hide();
		yield return new WaitForSeconds( 1.0f );
		ShowDialogue( "tDT_4" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		ShowMessage( "tMT_4" );
		FightManager.instance.endTurnButton.SetActive( true );
		step = 1;
		FightManager.Unselect();
		// A change in the turn number means the player has ended the turn.
		var turn = Mission.turn;
		while (turn == Mission.turn) 
			yield return new WaitForSeconds( 1.0f );
		Message.Hide();
		step = 0;
		enemy[0].gameObject.SetActive( true );
		enemy[0].SetParty( eParty.enemy );
		enemy[0].CheckVisibility();
		CameraMove.LookAt( unit[0].transform.position );
		ShowDialogue( "tDT_5" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		// Losing unit 0 before the first enemy dies ends the tutorial in Defeat.
		while (enemy[0].IsAlive())
		{
			if (!unit[0].IsAlive()) 
			{
				StartCoroutine(Defeat());
				yield break;
			}
			ShowMessage( "tMT_5" );
			yield return new WaitForSeconds( 1.0f );
		}
		FightManager.Unselect();
		Message.Hide();
		ShowDialogue( "tDT_7" );
		unit[2].gameObject.SetActive( true );
		unit[2].SetParty( eParty.player );
		unit[2].CheckVisibility();
		unit[0].NewTurn(true);
		CameraMove.LookAt( unit[2].transform.position );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		ShowMessage( "tMT_7" );
		point[1].gameObject.SetActive( true );
		point[2].gameObject.SetActive( true );
		// dist counts unit–point pairs closer than 2 horizontally, with s = 0, 2 and p = 1, 2, so
		// there are at most four pairs. Below 1.8 means fewer than two, so any two close pairs end
		// the loop, even two that come from one unit.
		int dist = 0;
		Vector3 dv;
		while (dist < 1.8f)
		{
			ShowMessage( "tMT_7" );
			dist = 0;
			for (int s=0; s<=3; s+=2)
				for (int p=1; p<=2; p++)
				{
					dv = unit[s].transform.position - point[p].position;
					dv.y = 0;
					if (dv.magnitude < 2) 
						  dist++;
				}
			yield return new WaitForSeconds(  0.5f  );
		}
		Message.Hide();
		point[1].gameObject.SetActive( false );
		point[2].gameObject.SetActive( false );
		FightManager.Unselect();
		ShowDialogue( "tDT_6" );
		unit[1].gameObject.SetActive( true );
		unit[1].SetParty( eParty.player );
		unit[1].CheckVisibility();
		CameraMove.UpdateBoundaries();
		CameraMove.LookAt( unit[1].transform.position );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		ShowMessage( "tMT_6" );
		point[4].gameObject.SetActive( true );
		while (FightManager.selected != unit[1])
			yield return new WaitForSeconds(  0.5f  );
		point[4].gameObject.SetActive( false );
		point[0].gameObject.SetActive( true );
		// The cast truncates, so the loop exits once the true distance is under 3; for example,
		// 2.9 becomes 2, which is not greater than 2.
		dist = (int)d;
		while (dist > 2)
		{
			ShowMessage( "tMT_6" );
			dv = unit[1].transform.position - point[0].position;
			dv.y = 0;
			dist = (int)dv.magnitude;
			yield return new WaitForSeconds(  0.5f  );
		}
		point[0].gameObject.SetActive( false );
		Message.Hide();
		FightManager.Unselect();
		unit[0].NewTurn(true);
		unit[1].NewTurn(true);
		unit[2].NewTurn(true);
		enemy[1].gameObject.SetActive( true );
		enemy[2].gameObject.SetActive( true );
		enemy[1].SetParty( eParty.enemy );
		enemy[2].SetParty( eParty.enemy );
		enemy[1].CheckVisibility();
		enemy[2].CheckVisibility(); 
		ShowDialogue( "tDT_8" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		ShowMessage( "tMT_8" );
		// Each wave loop ends when no enemy-party units remain and switches to Defeat if no
		// player-party units remain.
		while (UnitManager.CountUnits(eParty.enemy) > 0) 
		{
			if (UnitManager.CountUnits(eParty.player) < 1) 
			{
				StartCoroutine(Defeat());
				yield break;
			}
			ShowMessage( "tMT_8" );
			yield return new WaitForSeconds(  2.0f  );
		}
		Message.Hide();
		FightManager.Unselect();
		unit[0].NewTurn(true);
		unit[1].NewTurn(true);
		unit[2].NewTurn(true);
		enemy[3].gameObject.SetActive( true );
		enemy[4].gameObject.SetActive( true );
		enemy[5].gameObject.SetActive( true );
		enemy[3].SetParty( eParty.enemy );
		enemy[4].SetParty( eParty.enemy );
		enemy[5].SetParty( eParty.enemy );
		enemy[3].CheckVisibility();
		enemy[4].CheckVisibility();
		enemy[5].CheckVisibility();
		ShowDialogue( "tDT_9" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		while (UnitManager.CountUnits(eParty.enemy) > 0)
		{
			if (UnitManager.CountUnits(eParty.player) < 1) 
			{
				StartCoroutine(Defeat());
				yield break;
			}
			ShowMessage( "tMT_9" );
			yield return new WaitForSeconds(  2.0f  );
		}
		// For the last wave, the first party is hidden and made neutral, so unit 3 fights alone.
		enemy[6].gameObject.SetActive( true );
		enemy[7].gameObject.SetActive( true );
		enemy[8].gameObject.SetActive( true );
		enemy[6].SetParty( eParty.enemy );
		enemy[7].SetParty( eParty.enemy );
		enemy[8].SetParty( eParty.enemy );
		enemy[6].CheckVisibility();
		enemy[7].CheckVisibility();
		enemy[8].CheckVisibility();
		FightManager.Unselect();
		unit[0].gameObject.SetActive( false );
		unit[1].gameObject.SetActive( false );
		unit[2].gameObject.SetActive( false );
		unit[0].SetParty( eParty.neutral );
		unit[1].SetParty( eParty.neutral );
		unit[2].SetParty( eParty.neutral );
		unit[3].gameObject.SetActive( true );
		unit[3].SetParty( eParty.player );
		unit[3].CheckVisibility();
		CameraMove.UpdateBoundaries();
		CameraMove.LookAt( unit[3].transform.position );
		ShowDialogue( "tDT_10" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		// The camera position is saved just before the final fight starts.
		CameraMove.SavePos();
		while (UnitManager.CountUnits(eParty.enemy) > 0) 
		{		
			if (UnitManager.CountUnits(eParty.player) < 1) 
			{
				StartCoroutine(Defeat());
				yield break;
			}
			ShowMessage( "tMT_10" );
			yield return new WaitForSeconds(  2.0f  );
		}
        // The finished race follows dwarfTutorial, and the state is written to disk before the
        // finish screen appears.
        Player.SetTutorialFinished(dwarfTutorial ? eRace.dwarf : eRace.elf);
		Player.SaveToDisk();
		UI_Victory.FinishTutorial( "tEndTutorial" );
	}
	
	public virtual IEnumerator  Defeat()
	{
		ShowDialogue( "tTutorialDefeat" );
		while (Dialogue.IsOpen()) 
			yield return new WaitForSeconds( 1.0f );
		// Defeat reloads the scene by name, which restarts the whole tutorial.
		if (dwarfTutorial)
			SceneManager.LoadScene("TutorialDwarf");
		else
			SceneManager.LoadScene("Tutorial");
	}
	
	public virtual void  Main()
	{
	}
}
