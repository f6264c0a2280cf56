/*
 * Creates copies of a prefab in the scene or under a UI parent, optionally registering each in a
 * Pool and starting them inactive. Without an explicit parent but with a pool, a new empty
 * GameObject named after the object plus "Pool" becomes the parent; with neither, copies go to the
 * scene root. Copies always take the prefab's own rotation. The UI variants instead place each
 * copy through its RectTransform anchored position and optional scale.
 */
using UnityEngine;

public class Spawner
{
	public void Spawn(GameObject objectToSpawn, Vector3 spawnPosition, int amount, Pool poolObject, Transform parent, string objectName, bool beginActive)
    {
		// Resolved parent: the given one, else a new pool holder when pooling, else none.
		Transform _parent = null;

		if (parent == null)
        {
			if (poolObject != null)
            {
				// An empty objectName falls back to the prefab's name, e.g. "CratePool".
				string poolName =  objectName != string.Empty ?  objectName + "Pool" : objectToSpawn.name + "Pool";  
				_parent = new GameObject(poolName).transform;
            }
		}
        else
        {
			_parent = parent;
        }

		GameObject _spawnObject = null;
		
		for (int i = 0; i < amount; i++)
        {
			if (_parent != null)
            {
				_spawnObject = Object.Instantiate(objectToSpawn, spawnPosition, objectToSpawn.transform.rotation, _parent);
			}
            else
            {
				_spawnObject = Object.Instantiate(objectToSpawn, spawnPosition, objectToSpawn.transform.rotation);
			}

			// Set proper name to any object
			if (objectName != string.Empty)
            {
				// A single copy takes the name as is; several get a two-digit index from zero,
				// e.g. "Crate_03" and "Crate_12".
				if (amount == 1)
                {
					_spawnObject.name = objectName;
                }
                else
                {
					_spawnObject.name = i <= 9 ? objectName + "_0" + i.ToString() : objectName + "_" + i.ToString();
                }
			}
			
			if (poolObject != null)
            {
				poolObject.AddObjectToPool(_spawnObject);
			}

			// Deactivation comes after pooling, so pooled copies are registered while still
			// active.
			if (!beginActive)
            {
				_spawnObject.SetActive(false);
            }
		}
	}

	public GameObject SpawnWithReturn(GameObject objectToSpawn, Vector3 spawnPosition, Pool poolObject, Transform parent, string objectName, bool beginActive = true)
    {
		Transform _parent = null;

		if (parent == null)
        {
			if (poolObject != null)
            {
				string poolName =  objectName != string.Empty ?  objectName + "Pool" : objectToSpawn.name + "Pool";  
				_parent = new GameObject(poolName).transform;
            }
		}
        else
        {
			_parent = parent;
        }

		GameObject _spawnObject = null;
		
		if (_parent != null)
        {
			_spawnObject = Object.Instantiate(objectToSpawn, spawnPosition, objectToSpawn.transform.rotation, _parent);
			// A pool always has a parent here, since one is created when none is given, so pooled
			// copies are always registered.
			if (poolObject != null)
            {
				poolObject.AddObjectToPool(_spawnObject);
			}
		}
        else
        {
			_spawnObject = Object.Instantiate(objectToSpawn, spawnPosition, objectToSpawn.transform.rotation);
		}

		if (objectName != string.Empty)
        {
			_spawnObject.name = objectName;
		}

		

		if (!beginActive)
        {
			_spawnObject.SetActive(false);
        }

		return _spawnObject;
	}

	public void SpawnUI(GameObject objectToSpawn, RectTransform parent, Vector3 position, Vector3 scale)
    {
		// The prefab's RectTransform position is only a starting point; anchoredPosition3D below
		// sets the real placement.
		GameObject _spawnObject = Object.Instantiate(objectToSpawn, objectToSpawn.GetComponent<RectTransform>().position, 
			objectToSpawn.GetComponent<RectTransform>().rotation, parent);

		_spawnObject.name = objectToSpawn.name;
		_spawnObject.GetComponent<RectTransform>().anchoredPosition3D = position;

		// A zero scale means keep the prefab's scale.
		if (scale != Vector3.zero)
        {
			_spawnObject.GetComponent<RectTransform>().localScale = scale;
		}
	}

	public GameObject SpawnUIwithReturn(GameObject objectToSpawn, RectTransform parent, string uiName, Vector3 position, Vector3 scale)
	{
		GameObject _spawnObject = Object.Instantiate(objectToSpawn, objectToSpawn.GetComponent<RectTransform>().position,
			objectToSpawn.GetComponent<RectTransform>().rotation, parent);

		// An empty uiName keeps the prefab's name.
		_spawnObject.name = uiName != string.Empty ? uiName : objectToSpawn.name;
		_spawnObject.GetComponent<RectTransform>().anchoredPosition3D = position;

		if (scale != Vector3.zero)
		{
			_spawnObject.GetComponent<RectTransform>().localScale = scale;
		}

		return _spawnObject;
	}
}
