/*
 * Drives a unit's visible body: it plays the idle, run, attack and death clips, moves and turns
 * the transform, and spawns shadow, blood, muzzle fire and missiles. Callers first pass in the
 * Unit through InitUnit, then call MoveTo, Attack, TurnTo or Die. Update then carries out timed
 * moves and turning toward attack targets each frame. Every state switch goes through ChangeState,
 * which keeps the current clip and the looping step sound in step with the BodyState. Once the
 * state is dead it never changes again, and most public calls do nothing after that.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AnimatedCharacter : MonoBehaviour
{
	public float attackHitDelay = 0.2f;
	public float runSpeed = 3.0f;
	public float runAnimSpeed = 1.0f;
	public float attackAnimSpeed = 1.0f;
	public Transform missilePos;
	public GameObject missilePrefab;
	/// <summary>
	/// Holds the missile prefab while it is hidden, so ShowMissilePrefab can put it back.
	/// </summary>
	GameObject missilePrefabSave;
	public GameObject missileHealingPrefab;
	public GameObject bones;
	public GameObject gunFire;
	public Vector3 shadowScale = new Vector3(1.4f, 1.4f, 1.4f);
	bool visible = true;
	public BodyState state = BodyState.idle;
	float stateChangerCD;
	public string animIdle = "idle_03";
	public string animAttack = "attack_01";
	public string animAttack2 = "";
	string animAttackPlayed;
	public string animDeath = "death";
	public string animDeath2 = "";
	public string animRun = "run_fast";
	public GameObject wreck;
	public bool useBlood = true;
	public bool leaveBody = true;
	public bool soundAtStartAtack = false;
	public eSoundFX fireSound = eSoundFX.attack_sword;
	public eSoundFX fireSoundInvisible = eSoundFX.none;
	public eSoundFX moveSound = eSoundFX.move_human_ground;
	AudioSource sound;
	Vector3 targetPos;
	Vector3 movePos = Vector3.zero;
	/// <summary>
	/// Distance in seconds left on the current timed move; Update counts it down and snaps to
	/// movePos at zero or below.
	/// </summary>
	float moveDist = 0.2f;
	GameObject shadow;
	Unit unit;
	/// <summary>
	/// Shared by all instances and loaded from Resources only by the first Start that finds them
	/// unset.
	/// </summary>
	[NonSerialized] public static GameObject shadowPrefab;
	[NonSerialized] public static GameObject bloodPrefab;
	float moveTime;
	Vector3 moveDirection;
	bool raytrace;
	float speedMul = 1.0f;
	float delayTime;
	/// <summary>
	/// Ground sound type under the character, added to moveSound's enum value to pick the step
	/// sound; ChangeState compares it to restart the loop when the ground changes.
	/// </summary>
	public int soundOffset;
	
	
	public virtual void SetVisible(bool v)
	{
		visible = v;
	}
	
	/// <summary>
	/// Empty secondary clip names fall back to the primary ones, so the random picks in ChangeState
	/// always have a clip to play.
	/// </summary>
	public virtual void Awake()
	{
		if(animDeath2 == "")
			animDeath2 = animDeath;
		
		if(animAttack2 == "")
			animAttack2 = animAttack;
		
		if(gunFire)
			gunFire.SetActive(false);
	}
	
	public virtual void OnDisable()
	{
		if(sound)
			sound.Stop();
	}
	
	public virtual void MuteSteps()
	{
		// Any negative value turns step sounds off, because every step-sound path returns or skips
		// when (int)moveSound is below zero.
		moveSound = (eSoundFX)(-5);
	}
	
	public virtual void InitUnit(Unit u)
	{
		unit = u;
	}
	
	public virtual Unit GetUnit()
	{
		return unit;
	}
	
	/// <summary>
	/// The guards make HideMissilePrefab and ShowMissilePrefab safe to repeat: hiding twice keeps
	/// the stashed prefab, and showing while a prefab is set changes nothing.
	/// </summary>
	public virtual void ShowMissilePrefab()
	{
		if(missilePrefab)
			return;
		
		missilePrefab = missilePrefabSave;
		missilePrefabSave = null;
	}
	
	public virtual void HideMissilePrefab()
	{
		if(!missilePrefab)
			return;
		
		missilePrefabSave = missilePrefab;
		missilePrefab = null;
	}
	
	public virtual void Start()
	{
		if(!bones)
			bones = gameObject;
		
		if(!bloodPrefab)
			bloodPrefab = (GameObject)Resources.Load("FX/FX_BloodHit");
		
		if(!shadowPrefab)
			shadowPrefab = (GameObject)Resources.Load("FX/FX_shadow_person");
		
		// A shadowScale.x of zero or less disables the shadow. The 90-degree X rotation lays the
		// shadow flat, and parenting it makes it follow the body.
		if(shadowScale.x > 0)
		{
			shadow = Instantiate(shadowPrefab,
				transform.position + Vector3.up * 0.2f, transform.rotation);
			shadow.transform.localEulerAngles = new Vector3(90, shadow.transform.localEulerAngles.y, shadow.transform.localEulerAngles.z);
			shadow.transform.localScale = shadowScale;
			shadow.transform.parent = transform;
		}
			
			transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z);
		
		bones.GetComponent<Animation>()[animDeath].speed = 1;

		bones.GetComponent<Animation>()[animRun].wrapMode = WrapMode.Loop;
		bones.GetComponent<Animation>()[animIdle].wrapMode = WrapMode.Loop;
		bones.GetComponent<Animation>()[animDeath].wrapMode = WrapMode.ClampForever;
		
		// Change animation speed depending character scale
		float scale = 1.0f / transform.localScale.x;
		bones.GetComponent<Animation>()[animRun].speed = runAnimSpeed * scale;
		bones.GetComponent<Animation>()[animAttack].speed = attackAnimSpeed;
		bones.GetComponent<Animation>()[animAttack2].speed = attackAnimSpeed;
		
		stateChangerCD = 1.0f;
		
		// ChangeState returns when the state already matches, so setting move first forces the
		// idle crossfade to actually run.
		state = BodyState.move;
		ChangeState((int)BodyState.idle);

		float h = Map.GetH(transform.position);
		transform.position = new Vector3(transform.position.x, h,
			transform.position.z);
	}

	public virtual void Stop()
	{
		if(!IsAlive())
			return;
		
		if(state == BodyState.move)
			ChangeState((int)BodyState.idle);

		// Re-samples the ground height, because a timed move can end slightly off the terrain when
		// it is not re-sampled each frame.
		float h = Map.GetH(transform.position);
		transform.position = new Vector3(transform.position.x, h,
			transform.position.z);
	}

	public virtual void SetIdle()
	{
		if(!IsAlive())
			return;
		
		if(state != BodyState.idle)
			ChangeState((int)BodyState.idle);
	}
	
	/// <summary>
	/// An inactive object snaps at once. Otherwise the routine waits for any attack to finish, then
	/// slerps each frame until the dot product reaches 0.99. It quits if the component is destroyed
	/// or the character dies while turning.
	/// </summary>
	public virtual IEnumerator TurnToDirection(Vector3 dir)
	{
		if(!gameObject.activeSelf)
		{
			transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
			yield break;
		}
		
		while(state == BodyState.attack || state == BodyState.beforeAttack)
			yield return null;
				
		
		if(!transform)
			yield break;
		while(Vector3.Dot(dir, transform.forward) < 0.99f)
		{
			
			
			Quaternion targetRotation = Quaternion.LookRotation(dir, Vector3.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 5);
			yield return null;
			if(this == null || gameObject == null || !IsAlive())
				yield break;
		}
	}
	public virtual void MoveTo(Vector3 pos)
	{
		MoveTo(pos, 1.0f, 0);
	}

	/// <summary>
	/// When the animated-movement option is on, the character is visible and fast moves are off,
	/// this starts a timed run that Update advances. In every other case the character faces the
	/// target and jumps there. Targets closer than 0.3 are ignored and leave the state unchanged.
	/// </summary>
	public virtual void MoveTo(Vector3 pos, float iSpeedMul, float iDelayTime)
	{
		if(!IsAlive())
			return;
		
		bool fastMove = FightManager.IsFastMovesMode();
		if(!fastMove)
			delayTime = iDelayTime;
		else
			delayTime = 0;
		
		speedMul = iSpeedMul;
		
		pos.y = Map.GetH(pos);
		
		if(unit && unit.IsFlying())
		{
			// A flying unit aimed at a noMove cell with no teleport there is lifted 5 units above
			// the ground height.
			eMapObject type = Map.Get(Map.World2Cube(pos));
			
			if(type == eMapObject.noMove && !Teleport.FindTeleportAtPoint(pos))
				pos.y += 5;
		}
		
		Vector3 d = pos - transform.position;
		float dist = d.magnitude;

		if(dist < 0.3f)
			return;

		if(MUI_data.Get(eCheck.AnimatedMovement) && visible && !fastMove)
		{
			movePos = pos;
			moveDirection = d / dist;
			
			// Example: dist 6, runSpeed 3 and speedMul 1 give a 2-second move.
			moveTime = dist / (runSpeed * speedMul);
			
			// Height is re-sampled every frame only for faster-than-normal moves, or when both the
			// start and the end cells are stairs or wall. Other moves keep their starting height
			// until they arrive.
			raytrace = speedMul > 1.0f;
			
			eMapObject type = Map.Get(Map.World2Cube(pos));
			if(type == eMapObject.stairs || type == eMapObject.wall)
			{
				type = Map.Get(Map.World2Cube(transform.position));
				if(type == eMapObject.stairs || type == eMapObject.wall)
					raytrace = true;
			}
			
			ChangeState((int)BodyState.move);
		}
		else
		{
			d.y = 0;
			transform.LookAt(transform.position + d);

			transform.position = pos;
			moveTime = 0;
			ChangeState((int)BodyState.idle);
		}
	}

	public virtual void Update()
	{
		if(state == BodyState.attack || state == BodyState.beforeAttack)
		{
			// The 0.1 X offset keeps the direction from being zero when the target sits on the
			// character's own spot, which LookRotation needs.
			Vector3 dir = transform.position - targetPos + new Vector3(0.1f, 0, 0);
			dir.y = 0;
			Quaternion targetRotation = Quaternion.LookRotation(-dir, Vector3.up);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 5);
		}
		else if(state == BodyState.move)
		{
			Vector3 dir = -moveDirection;
			dir.y = 0;
			Quaternion targetRotation = Quaternion.LookRotation(-dir, Vector3.up);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 10);
			
			delayTime -= Time.deltaTime;
			// While the start delay runs, the character stays in place in the run state and only
			// sticks to the ground.
			if(delayTime > 0)
			{
				float h = Map.GetH(transform.position);
				transform.position = new Vector3(transform.position.x, h, transform.position.z);
			}
			else
			{
				moveTime -= Time.deltaTime;
				transform.position = transform.position + moveDirection * runSpeed * Time.deltaTime * speedMul;
				
				if(raytrace)
				{
					float h = Map.GetH(transform.position);
					transform.position = new Vector3(transform.position.x, h, transform.position.z);
				}
				
				if(moveTime <= 0)
				{
					// Snapping to movePos removes the overshoot from the last frame's step before
					// Stop returns the character to idle.
					transform.position = movePos;
					Stop();
				}
			}
		}
	}
	
	public virtual void ChangeMissilePrefab(GameObject newMissilePrefab, eSoundFX newFireSound)
	{
		missilePrefab = newMissilePrefab;
		
		// A negative sound value keeps the current fireSound, so callers can swap only the
		// missile.
		if((int)newFireSound >= 0)
			fireSound = newFireSound;
	}
	
	public virtual IEnumerator Die()
	{
		// A wreck replaces the body at once and destroys this object, without blood or a death
		// clip.
		if(wreck)
		{
			Instantiate(wreck, transform.position, transform.rotation);
			Destroy(gameObject);	
			yield break;
		}

		if(state == BodyState.dead)
			yield break;

		Hit();

		if(shadow)
			Destroy(shadow);

		// The random yaw of -90 to 89 degrees varies how corpses lie.
		transform.Rotate(0, UnityEngine.Random.Range(-90, 90), 0);
		ChangeState((int)BodyState.dead);

		// animDeath may have been switched to animDeath2 inside ChangeState, so this waits for
		// whichever clip is actually playing.
		yield return new WaitForSeconds(bones.GetComponent<Animation>()[animDeath].length);

		// The body stays visible only when leaveBody is set and the BodiesFade option is on;
		// otherwise it is deactivated.
		gameObject.SetActive(leaveBody && MUI_data.Get(eCheck.BodiesFade));
	}

	public virtual void OnEnable()
	{
		if(!bones)
			bones = gameObject;
		
		if(state == BodyState.dead)
		{
			// A corpse that is enabled again jumps to 0.1 s before the end of its death clip
			// instead of dying again.
			bones.GetComponent<Animation>().Play(animDeath);
			bones.GetComponent<Animation>()[animDeath].time = bones.GetComponent<Animation>()[animDeath].length - 0.1f;
		}
		else if(state == BodyState.idle)
		{
			bones.GetComponent<Animation>().Play(animIdle);
			// A random start point keeps groups of idle characters from animating in sync.
			bones.GetComponent<Animation>()[animIdle].time =
				UnityEngine.Random.Range(0, bones.GetComponent<Animation>()[animIdle].length - 0.1f);
		}
	}

	public virtual bool IsAlive()
	{
		return state != BodyState.dead;
	}

	public virtual void Hit()
	{
		if(useBlood)
			Destroy(Instantiate(bloodPrefab,
				transform.position + new Vector3(0, 1, 0), transform.rotation), 0.5f);
	}

	public virtual void PlayOneMoveSound(float delay)
	{
		if((int)moveSound < 0)
			return;

		int offset = Map.GetSoundType(Map.World2Cube(transform.position));
		// Plays a single step loop for the current ground type and fades it out over 0.7 s after
		// the given delay.
		AudioSource stepSound = SoundManager.PlayLooped((eSoundFX)((int)moveSound + offset), gameObject);
		SoundManager.FadeOutDelayed(stepSound, 0.7f, delay);
	}
	
	public virtual void ChangeState(int newState)
	{		
		// Repeated move requests while already moving only change the looping step sound, and only
		// when the ground sound type has changed.
		if(newState == (int)BodyState.move && (int)state == newState && sound && (int)moveSound >= 0)
		{
			int previousOffset = soundOffset;
			soundOffset = Map.GetSoundType(Map.World2Cube(transform.position));
			if(soundOffset != previousOffset)
			{
				sound.Stop();
				sound = SoundManager.PlayLooped((eSoundFX)((int)moveSound + soundOffset), gameObject);
			}
			return;
		}
		
		// Dead is terminal: no call can leave it.
		if((int)state == newState || state == BodyState.dead)
			return;

		// Any step loop is faded out on every real state change, so only the move case starts a
		// new one.
		if(sound)
			SoundManager.FadeOut(sound, 0.7f);	
		sound = null;
		
		state = (BodyState)newState;
		
		switch(state)
		{
			case BodyState.idle:
				bones.GetComponent<Animation>().CrossFade(animIdle, 0.3f);
				break;
			case BodyState.afterAttack:
				bones.GetComponent<Animation>().Play(animIdle);
				break;
			case BodyState.move:
				bones.GetComponent<Animation>().CrossFade(animRun, 0.3f);
				if((int)moveSound >= 0 && visible)
				{
					soundOffset = Map.GetSoundType(Map.World2Cube(transform.position));
					sound = SoundManager.PlayLooped((eSoundFX)((int)moveSound + soundOffset), gameObject);
				}
				break;
			case BodyState.attack:
				// The clip chosen here is stored in animAttackPlayed, because Attack later waits
				// for that clip's length.
				if(UnityEngine.Random.Range(0, 100) < 50)
					animAttackPlayed = animAttack;
				else
					animAttackPlayed = animAttack2;
				bones.GetComponent<Animation>().CrossFade(animAttackPlayed, 0.1f);
				break;
			case BodyState.dead:
				// This overwrites animDeath for good, so OnEnable and Die use the chosen clip from
				// now on.
				if(UnityEngine.Random.Range(0, 100) < 40)
					animDeath = animDeath2;
				
				bones.GetComponent<Animation>().CrossFade(animDeath, 0.3f);
				break;
		}
	}

	/// <summary>
	/// Each defender j receives damageArray[j], so both arrays are indexed together. In the instant
	/// path used in fast or non-animated mode, the hit lands with no state change. Otherwise the
	/// sequence is a 0.5 s wind-up, the attack clip, the hit after attackHitDelay and then idle. It
	/// stops early if something else changes the state.
	/// </summary>
	public virtual IEnumerator Attack(Unit attacker, Unit[] defenderArray, float[] damageArray, bool healing, bool remote)
	{
		if(state == BodyState.attack || state == BodyState.dead)
			yield break;
			
			targetPos = defenderArray[0].transform.position;
			
			GameObject misPrefab = missilePrefab;
			
			if(healing && missileHealingPrefab)
				misPrefab = missileHealingPrefab;
			
				bool fastAttack = FightManager.IsFastAttackMode();
			if((!MUI_data.Get(eCheck.AnimatedMovement) && visible) || fastAttack)
			{
				Vector3 dir = transform.position - targetPos + new Vector3(0.1f, 0, 0);
				dir.y = 0;
				transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
				
				PlayAttackSound();
				
				if(gunFire)
				{
					gunFire.SetActive(true);
					gunFire.SendMessage("Fire", SendMessageOptions.DontRequireReceiver);
				}

				if(misPrefab)
				{
					for( int j=0; j < defenderArray.Length; ++j )
					{
						if(!defenderArray[j] || !attacker)
						{
							 continue;
						}
							GameObject mis = Instantiate(misPrefab,
								missilePos.position, missilePos.rotation) as GameObject;
							
							if(mis)
							{
								Missile miss = (Missile)mis.GetComponent(typeof(Missile));
								miss.SetData(attacker, attacker, defenderArray[j], damageArray[j], remote);
							}
					}
				}
				else
					for( int j=0; j < defenderArray.Length; ++j )
						defenderArray[j].Hit(damageArray[j], attacker, attacker, remote);
				
				yield break;
			}
			
			ChangeState((int)BodyState.beforeAttack);
			yield return new WaitForSeconds(0.5f);
			
			ChangeState((int)BodyState.attack);
			
			if(soundAtStartAtack)
				PlayAttackSound();
			yield return new WaitForSeconds(attackHitDelay);
			
			// Leaves without dealing damage if the character died or was given another order
			// during the wind-up.
			if(state != BodyState.attack)
				yield break;
			
			if(!soundAtStartAtack)
				PlayAttackSound();
		
		
		if(gunFire)
		{
			gunFire.SetActive(true);
			gunFire.SendMessage("Fire", SendMessageOptions.DontRequireReceiver);
		}
		
			if(misPrefab)
			{
				for( int j=0; j < defenderArray.Length; ++j )
				{
					if(!defenderArray[j] || !attacker)
					{
						continue;
					}
						GameObject mis = Instantiate(misPrefab,
							missilePos.position, missilePos.rotation) as GameObject;
						if(mis)
						{
							Missile miss = (Missile)mis.GetComponent(typeof(Missile));
							miss.SetData(attacker, attacker, defenderArray[j], damageArray[j], remote);
							
							// Missiles are spawned 0.01 s apart, one per defender that is still
							// alive.
							yield return new WaitForSeconds(0.01f);
						}
				}
			}
			else
			{
				for( int j=0; j < defenderArray.Length; ++j )
					defenderArray[j].Hit(damageArray[j], attacker, attacker, remote);
			}

		// Waits out the rest of the attack clip after the hit. Example: a 1.2 s clip with
		// attackHitDelay 0.2 waits 1.0 s more, for whichever attack clip was played.
		yield return new WaitForSeconds(bones.GetComponent<Animation>()[animAttackPlayed].length - attackHitDelay);
		
		if( state != BodyState.attack )
			yield break;

		ChangeState((int)BodyState.idle);
	}

	/// <summary>
	/// Does the same as the array overload for one target, but it also skips the hit if the
	/// attacker or target has been destroyed by the time the hit lands.
	/// </summary>
	public virtual IEnumerator Attack(Unit attacker, Unit target, float damage, bool healing, bool remote)
	{
		if(state == BodyState.attack || state == BodyState.dead)
			yield break;

		targetPos = target.transform.position;

		GameObject misPrefab = missilePrefab;

		if(healing && missileHealingPrefab)
			misPrefab = missileHealingPrefab;

		bool fastAttack = FightManager.IsFastAttackMode();
		if((!MUI_data.Get(eCheck.AnimatedMovement) && visible) || fastAttack)
		{
			Vector3 dir = transform.position - targetPos + new Vector3(0.1f, 0, 0);
			dir.y = 0;
			transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
			
			PlayAttackSound();
			
			if(gunFire)
			{
				gunFire.SetActive(true);
				gunFire.SendMessage("Fire", SendMessageOptions.DontRequireReceiver);
			}

			if(misPrefab)
			{
				GameObject mis = Instantiate(misPrefab,
					missilePos.position, missilePos.rotation) as GameObject;

				if(mis)
				{
					Missile miss = (Missile)mis.GetComponent(typeof(Missile));
					miss.SetData(attacker, attacker, target, damage, remote);
				}
			}
			else
				target.Hit(damage, attacker, attacker, remote);

			yield break;
		}

		ChangeState((int)BodyState.beforeAttack);
		yield return new WaitForSeconds(0.5f);
		
		ChangeState((int)BodyState.attack);
		
		if(soundAtStartAtack)
			PlayAttackSound();
		yield return new WaitForSeconds(attackHitDelay);
		
		if(state != BodyState.attack)
			yield break;

		if(target && attacker)
		{
			if(!soundAtStartAtack)
				PlayAttackSound();
			
			if(gunFire)
			{
				gunFire.SetActive(true);
				gunFire.SendMessage("Fire", SendMessageOptions.DontRequireReceiver);
			}
			
			if(misPrefab)
			{
				GameObject mis = Instantiate(misPrefab,
				                             missilePos.position, missilePos.rotation) as GameObject;
				if(mis)
				{
					Missile miss = (Missile)mis.GetComponent(typeof(Missile));
					miss.SetData(attacker, attacker, target, damage, remote);
				}
			}
			else
				target.Hit(damage, attacker, attacker, remote);
		}

		yield return new WaitForSeconds(bones.GetComponent<Animation>()[animAttackPlayed].length - attackHitDelay);
		
		// Leaves the state alone if another order arrived during the clip, so that order is not
		// cut short.
		if(state != BodyState.attack)
			yield break;

		ChangeState((int)BodyState.idle);
	}

	public virtual void PlayAttackSound()
	{
		// While the object is inactive, fireSoundInvisible is used if one is set.
		if(!gameObject.activeSelf && fireSoundInvisible != eSoundFX.none)
			SoundManager.Play(fireSoundInvisible, gameObject);
		else
			SoundManager.Play(fireSound, gameObject);
	}
	
	public virtual void Show(bool b)
	{
		bones.GetComponent<Renderer>().enabled = b;
	}
	
	/// <summary>
	/// Example: dist 10 with a missile speed of 20 gives 0.5 s. Without a missile prefab, the
	/// result is 0.
	/// </summary>
	public virtual float GetMissileTime(float dist)
	{
		if(!missilePrefab)
			return 0;
		else
			return dist / ((Missile)missilePrefab.GetComponent(typeof(Missile))).speed;
	}
	
	/// <summary>
	/// Returns only the delay until the hit, not the wind-up or the rest of the clip.
	/// </summary>
	public virtual float GetAttackTime()
	{
		return attackHitDelay;
	}
	
	/// <summary>
	/// Faces the point at once and cancels any move or attack animation by going to idle.
	/// </summary>
	public virtual void TurnTo(Vector3 pos)
	{
		if(state == BodyState.dead)
			return;
		
		ChangeState((int)BodyState.idle);
		
		Vector3 dir = transform.position - pos + new Vector3(0.1f, 0, 0);
		dir.y = 0;
		transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
	}
}
