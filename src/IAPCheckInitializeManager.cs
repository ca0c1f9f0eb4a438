/*
 * Each time the object is enabled it calls IAPManager.Instance(); nothing else runs, as the branch
 * on its result is empty.
 */
using UnityEngine;

public class IAPCheckInitializeManager : MonoBehaviour
{
    public virtual void OnEnable()
    {
        if (IAPManager.Instance()) {
        }
    }
}
