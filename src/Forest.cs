/*
 * After waiting one frame, moves each direct child vertically onto the height Map.GetH gives at
 * its position, leaving x and z unchanged.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Forest : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return null;
        foreach (Transform t in transform)
        {
            Vector3 pos = t.position;
            pos.y = Map.GetH(t.position);
            t.position = pos;
        }
    }

    public Forest()
    {
    }

    public virtual void Main()
    {
    }
}
