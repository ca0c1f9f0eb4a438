/*
 * Inspector-only holder for a scroll to add, which defaults to none, and a victory flag.
 */
using System;
using UnityEngine;

[Serializable]
public class GAME_HELPER : MonoBehaviour
{
    public GAME_HELPER()
    {
        addScroll = eScroll.none;
    }

    public eScroll addScroll;

    public bool victory;

    public virtual void Main()
    {
    }
}
