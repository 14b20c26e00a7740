/*
 * Allows one live component per concrete type. Awake registers each component in a static table
 * keyed by type and destroys later duplicates. Only the registered component gets AwakeActions,
 * and later DestroyActions when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SingletoneNetworkController : MonoBehaviour
{
    private static readonly Dictionary<System.Type, SingletoneNetworkController> _instances = new Dictionary<System.Type, SingletoneNetworkController>();

    protected static T OfType<T>() where T : SingletoneNetworkController
    {
        SingletoneNetworkController controller;
        return _instances.TryGetValue(typeof(T), out controller) ? controller as T : null;
    }

    protected abstract void AwakeActions();

    protected abstract void DestroyActions();

    private void Awake()
    {
        if (_instances.ContainsKey(GetType()))
        {
            Debug.LogWarning("there is another SingletoneNetworkController of type " + GetType().Name);
            // Removes only this component, not its GameObject. AwakeActions never runs for it, and
            // because the table still holds the original, its OnDestroy skips DestroyActions.
            Destroy(this);
            return;
        }

        _instances[GetType()] = this;
        AwakeActions();
    }

    private void OnDestroy()
    {
        if (_instances[GetType()] == this)
        {
            _instances.Remove(GetType());
            DestroyActions();
        }
    }
}
