/*
 * Shows a floating number of up to three digits that rises and faces the camera for one second.
 * The first instance in the scene becomes a hidden template that the static Show clones at a
 * point. When the camera zoom is above 0.7 and the previous number sits at that same point, Show
 * adds to that number instead.
 */
using System;
using UnityEngine;

[Serializable]
public class FlyingNumber : MonoBehaviour
{
    public Renderer counter1;
    public Renderer counter2;
    public Renderer counter3;
    public Material[] mat;
    private float time;
    private int myNum;
    private bool canAdd = true;
    [NonSerialized]
    public static GameObject instance;
    [NonSerialized]
    public static GameObject last;
    [NonSerialized]
    public static Vector3 lastPos;

    public virtual void Awake()
    {
        // Copies activated later skip this, because instance is already set.
        if (!instance)
        {
            instance = gameObject;
            gameObject.SetActive(false);
        }
    }

    public static void Show(float amount, Vector3 pos)
    {
        if (!instance) return;

        int rounded = (int)Mathf.Round(amount);
        // The check uses the raw amount, so 0.6 is dropped even though it would round to 1.
        if (amount < 1) return;
        if (CameraMove.zoom > 0.7f && last && lastPos == pos)
            ((FlyingNumber)last.GetComponent(typeof(FlyingNumber))).Add(rounded);
        else
        {
            lastPos = pos;
            // lastPos keeps the point without the random x jitter, so later calls for the same
            // point still match.
            last = Instantiate(instance, pos + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0, 0), CameraMove.t.rotation);
            ((FlyingNumber)last.GetComponent(typeof(FlyingNumber))).ShowI(rounded);
        }
    }

    public virtual void Add(int amount)
    {
        ShowI(amount + myNum);
    }

    public virtual void ShowI(int num)
    {
        canAdd = true;
        myNum = num;
        gameObject.SetActive(true);
        time = Time.time + 1;
        // Each Renderer shows one digit by indexing mat with it, so mat needs ten materials in
        // digit order; 457 gives 4, 5, 7, and 1234 shows only 234.
        counter3.enabled = num > 99;
        counter3.material = mat[num % 1000 / 100];
        counter2.enabled = num > 9;
        counter2.material = mat[num % 100 / 10];
        counter1.material = mat[num % 10];
    }

    public virtual void Update()
    {
        // Add goes through ShowI, so a merged number stays a full second after its latest
        // increase.
        if (time < Time.time)
            Destroy(gameObject);
        else
        {
            canAdd = false;
            transform.rotation = CameraMove.t.rotation;
            transform.position = transform.position + new Vector3(0, 11, 2) * Time.deltaTime;
        }
    }

    public virtual void Main()
    {
    }
}
