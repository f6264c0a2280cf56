using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects spawned into it.
/// </summary>
public class Pool
{
    private List<GameObject> _pooledObjects = new List<GameObject>();

    public void AddObjectToPool(GameObject pooledObject)
    {
        _pooledObjects.Add(pooledObject);
    }
}
