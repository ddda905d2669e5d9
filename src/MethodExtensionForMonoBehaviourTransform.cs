/*
 * Returns the component of type T already on the same GameObject, or adds and returns a new one.
 */
using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform
{
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }
}
