/*
 * Declares an empty serializable MonoBehaviour with no fields or behaviour.
 */
using System;
using UnityEngine;

[System.Serializable]public class UnitEditor : MonoBehaviour
{
}
