/*
 * Rebuilds the runtime NavMesh from physics colliders on chosen layers inside a fixed box.
 * UpdateNavmeshData drops all loaded NavMesh data, collects sources, builds with agent settings
 * looked up by ID and registers the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavmeshController : MonoBehaviour
{
    [SerializeField]                private int             SettingsId;
    [SerializeField]                private Vector3         BoundsCenter = Vector3.zero;
    /// <summary>
    /// By default the box is a 2500-unit cube around the world origin.
    /// </summary>
    [SerializeField]                private Vector3         BoundsSize = new Vector3(2500,2500,2500);
    [SerializeField]                private LayerMask       BuildMask;              
    [SerializeField]                private NavMeshData     NavMeshData;
    private                                 NavMeshDataInstance NavMeshDataInstance;

    public IEnumerator UpdateNavmeshData()
    {
        
        // This removes every loaded NavMesh, not only one built here.
        NavMesh.RemoveAllNavMeshData();      
        // Builds synchronously in one call, placed at the origin with no rotation; a null result
        // leaves no NavMesh loaded.
        NavMeshData = NavMeshBuilder.BuildNavMeshData(GetSettings(), GetBuildSources(), GetBounds(), Vector3.zero, Quaternion.identity);       
        if (NavMeshData != null) 
        {         
            NavMeshDataInstance = NavMesh.AddNavMeshData(NavMeshData);
        }
        Debug.Log("Navmesh Update completed");
        // The whole rebuild runs on the coroutine's first step, so it is not spread over frames.
        yield break;
    }

    private List<NavMeshBuildSource> GetBuildSources()
    {
        List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();
        // Collects colliders on BuildMask layers, all with area 0 and no markups.
        NavMeshBuilder.CollectSources(GetBounds(), BuildMask, NavMeshCollectGeometry.PhysicsColliders, 0, new List<NavMeshBuildMarkup>(), sources);
        return sources;
    }

    private NavMeshBuildSettings GetSettings()
    {     
        return NavMesh.GetSettingsByID(SettingsId);
    }

    private Bounds GetBounds()
    {
        return new Bounds(BoundsCenter,BoundsSize);
    }

    public void ResetNavmesh()
    {
       NavMesh.RemoveAllNavMeshData();
    }
}
