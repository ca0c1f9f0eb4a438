/*
 * Hit subtracts damage from HP and clamps any result below 1 to zero, so IsAlive then returns
 * false.
 */
using UnityEngine;

[System.Serializable]
public class Hitable : MonoBehaviour {
    public eParty party;
    public float maxHP;
    public float HP = 0;
    public virtual void Hit (float damage){
        HP -= damage;
        if(HP < 1)
            HP = 0;
    }
    public virtual bool IsAlive(){
        return HP > 0;
    }
}
