/*
 * Sways an object's local yaw back and forth around a random base angle.
 */
using System;
using UnityEngine;

[Serializable]
public class Hangman : MonoBehaviour
{
    private float angle;
    private float offset;

    public virtual void Start()
    {
        angle = UnityEngine.Random.Range(30f, 190f);
        offset = UnityEngine.Random.Range(0, 50f);
    }

    public virtual void Update()
    {
        // Yaw swings 25 degrees either side of the base with a period of 8π, about 25 seconds; the
        // random offset puts copies out of step.
        float yaw = angle + Mathf.Sin(offset + Time.time / 4) * 25;
        Vector3 euler = transform.localEulerAngles;
        euler.y = yaw;
        transform.localEulerAngles = euler;
    }

    public Hangman()
    {
    }

    public virtual void Main()
    {
    }
}
