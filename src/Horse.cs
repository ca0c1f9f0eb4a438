/*
 * Keeps a mount's Animation clips in step with the body state of the AnimatedCharacter on its
 * parent, and removes itself when there is no parent. Start sets wrap modes and a
 * scale-compensated run speed. Each Update forwards any change in the rider's state to
 * ChangeState, which cross-fades the matching clip. Death is final, and OnEnable restores the
 * finished death pose.
 */
using UnityEngine;


[System.Serializable]
public class Horse : MonoBehaviour {    
    public float runAnimSpeed = 1; 

    public GameObject bones; 
    
    public AnimatedCharacter rider;
    
    public BodyState state = BodyState.idle;  
    private float stateChangerCD;
    public  string animIdle = "idle_03";
    public  string animAttack     =  "attack_01";
    public  string animAttack2 = string.Empty;
    public  string animDeath = "death"; 
    public  string animDeath2 = string.Empty;
    public  string animRun = "run_fast"; 
    public  string animHit = "hit_01"; 

    public virtual void Awake() {
        if(!transform.parent) {
            Destroy(this);
        }
        else {
            rider = transform.parent.GetComponent(typeof(AnimatedCharacter)) as AnimatedCharacter;
            // Empty alternates fall back to the primary clips, so the random picks in ChangeState
            // still name a real clip when only one variant is set.
            if(animDeath2 == string.Empty) animDeath2 = animDeath;
            if(animAttack2 == string.Empty) animAttack2 = animAttack;
        }
    }
    public virtual void Start() {
        // Without an assigned bones object, the clips and renderer are looked up on this
        // GameObject itself.
        if(!bones) bones = gameObject;
        Vector3 euler = this.transform.localEulerAngles;
        euler.x = 0;
        this.transform.localEulerAngles = euler; 
        
        bones.GetComponent<Animation>()[animDeath].speed = 1;
        bones.GetComponent<Animation>()[animRun].wrapMode = WrapMode.Loop;
        bones.GetComponent<Animation>()[animIdle].wrapMode = WrapMode.Loop;
        // ClampForever holds the last death frame instead of looping or snapping back.
        bones.GetComponent<Animation>()[animDeath].wrapMode = WrapMode.ClampForever;
        
        // Compensates run speed for scale: at x scale 2, scaleFactor is 0.5 and the run clip plays
        // at half speed.
        var scaleFactor = 1/transform.localScale.x;
            
        bones.GetComponent<Animation>()[animRun].speed = runAnimSpeed*scaleFactor;
        stateChangerCD = 1;
        ChangeState((int)BodyState.idle);
    }
    public virtual void Update () {
        if(state != rider.state) {
            ChangeState((int)rider.state);
           
        }
    }
    public virtual void OnEnable()
    {
        if(state == BodyState.dead) {
            bones.GetComponent<Animation>().Play(animDeath);
            // Seeking to 0.1 seconds before the end shows the final pose at once when the object
            // is re-enabled.
            bones.GetComponent<Animation>()[animDeath].time = bones.GetComponent<Animation>()[animDeath].length - 0.1f;  
        }
    }
    public virtual void ChangeState(int newState){
        // Once dead, the horse ignores every later state change.
        if ((int)state == newState ||state == BodyState.dead)
            return;
        state = (BodyState)newState;

        if(state == BodyState.idle)
            bones.GetComponent<Animation>().CrossFade(animIdle, 0.3f);
        else if(state == BodyState.afterAttack)
            bones.GetComponent<Animation>().Play(animIdle);
        else if(state == BodyState.move)
            bones.GetComponent<Animation>().CrossFade(animRun, 0.3f);
        else if(state == BodyState.attack) {
            // This is an even split between the two attack clips, and when both names match, both
            // branches play the same clip.
            if(Random.Range(0,100) < 50)
                bones.GetComponent<Animation>().CrossFade(animAttack, 0.1f);
            else
                bones.GetComponent<Animation>().CrossFade(animAttack2, 0.1f);
         }
        else if(state == BodyState.dead) {
            // A 40 percent roll overwrites animDeath itself, so OnEnable later replays the same
            // chosen clip.
            if(Random.Range(0,100) < 40) animDeath = animDeath2;
            bones.GetComponent<Animation>().CrossFade(animDeath, 0.3f);
        }               
    }
    public virtual void Show(bool b){
        bones.GetComponent<Renderer>().enabled = b;
    }
}
