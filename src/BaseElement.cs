/*
 * Holds an id, a position and an angle, with no behaviour.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BaseElement
{
    public int id;
    public Vector3 pos;
    public float angle;
}
