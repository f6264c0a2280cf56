/*
 * A voxel-level piece that keeps its own VoxelInfo, places itself from it, and reports whether the
 * player may interact with it. A LevelController must be handed in through InitializeLevelObject
 * before SetDirection runs, because SetDirection writes the changed voxel back through that
 * controller's LevelData. Material access goes through the MeshRenderer on a separate render child
 * rather than on this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelObject : MonoBehaviour
{
    [HideInInspector] public bool IsOn;

    public VoxelInfo VoxelInfo { get { return _voxelInfo; } }
    public bool AllowInteraction { get { return _allowInteraction; } }
    public Collider Collider { get { return _collider; } }

    protected LevelController _controller;

    [SerializeField] private VoxelInfo _voxelInfo;
    [SerializeField] private bool _allowInteraction;
    [SerializeField] private GameObject _objectRender;

    [SerializeField] private Collider _collider;

    /// <summary>
    /// Must run before SetDirection; until then _controller is null.
    /// </summary>
    public void InitializeLevelObject(LevelController controller)
    {
        _controller = controller;
    }

    public void SetVoxelInfo(VoxelInfo info)
    {
        // Rebuilds the info from its four fields, then applies Position as a local position, so
        // placement is relative to the parent transform.
        _voxelInfo = new VoxelInfo(info.Type,info.Position,info.Direction,info.FloorIndex);
        this.transform.localPosition = _voxelInfo.Position;
        // Only Movable and SignPost voxels accept interaction; every other type clears the flag,
        // including on a later call that changes the type.
        if(_voxelInfo.Type == VoxelType.Movable || _voxelInfo.Type == VoxelType.SignPost )
        {
            _allowInteraction = true;
        }
        else
        {
            _allowInteraction = false;
        }
    }

    public void SetLevelObjectMaterial(Material material)
    {
        // Uses sharedMaterial, so no per-renderer material instance is created; _objectRender must
        // carry a MeshRenderer.
        _objectRender.GetComponent<MeshRenderer>().sharedMaterial = material;
    }
    public Material GetCurrentMaterial()
    {
        return _objectRender.GetComponent<MeshRenderer>().sharedMaterial;
    }

    public void SetDirection(VoxelDirection voxelDirection)
    {
        // Each direction turns the object to face that world axis and records it; an unlisted
        // value leaves both unchanged.
        switch (voxelDirection)
        {
            case VoxelDirection.Forward:
                transform.forward = Vector3.forward;
                _voxelInfo.Direction = VoxelDirection.Forward;
                break;
            case VoxelDirection.Backward:
                transform.forward = Vector3.back;
                _voxelInfo.Direction = VoxelDirection.Backward;
                break;
            case VoxelDirection.Left:
                transform.forward = Vector3.left;
                _voxelInfo.Direction = VoxelDirection.Left;
                break;
            case VoxelDirection.Right:
                transform.forward = Vector3.right;
                _voxelInfo.Direction = VoxelDirection.Right;
                break;
            default:
                break;
        }
        // Saves even when the switch changed nothing.
        _controller.LevelData.SaveVoxel(_voxelInfo);
    }

    public virtual void ActivateLevelObject()
    {
        gameObject.SetActive(true);
        // Only direct children are reactivated; deeper descendants keep their own active state.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public List<Vector3> NearCircuitElementsPositions = new List<Vector3>();
}
