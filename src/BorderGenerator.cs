/*
 * Empty MonoBehaviour that has only a blank constructor and an empty Main.
 */
using System;
using UnityEngine;

[Serializable]
public class BorderGenerator : MonoBehaviour
{
    public BorderGenerator()
    {
    }
    public virtual void Main()
    {
    }
}
