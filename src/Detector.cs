/*
 * Acts as a pressure plate that powers a circuit once a movable block lands on it. Trigger
 * callbacks drive the "Press" animation. The first movable-block contact latches _activate and
 * starts a coroutine. That coroutine walks outward from the plate's own LevelObject, lighting
 * circuit voxels and switching on the listeners, end-level objects and bridges it reaches.
 * _circuitCoroutine marks a running walk, so a second start is ignored until StopCheckCoroutine
 * clears it. InitializeDetector must run before any trigger event, since the animator and level
 * controller are used without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class Detector : MonoBehaviour {

    private LevelController _levelController;
    private VoxelInfo _detectorVoxelInfo;
    /// <summary>
    /// One-shot latch set when a movable block first powers the circuit; after that OnTriggerEnter
    /// ignores every collider, so each detector checks its circuit once.
    /// </summary>
    private bool _activate;
    private Animator _animator;

    //Circuit Detector
    private CoroutineController _circuitController;
    /// <summary>
    /// Empty while no walk runs; CanTurnOnCircuit tests it to avoid starting a second one.
    /// </summary>
    private Optional<System.Collections.IEnumerator> _circuitCoroutine = new Optional<System.Collections.IEnumerator>();
    private Yielders _yielders = new Yielders();

    public void InitializeDetector(LevelController levelController, VoxelInfo detectorVoxelInfo) {
        _activate = false;

        _levelController = levelController;
        _detectorVoxelInfo = detectorVoxelInfo;
        _animator = GetComponentInChildren<Animator>();
        _animator.SetBool("Press", false);
    }

    void OnTriggerEnter(Collider other) {
        if(_activate)
            return;

        if(other.name == "Player" && !_animator.GetBool("Press"))
            _animator.SetBool("Press", true);

        // A block powers the circuit even when the player already holds the plate down.
        if(other.TryGetComponent(out LevelObject levelObject) && levelObject.VoxelInfo.Type == VoxelType.Movable) {
            _animator.SetBool("Press", true);
            // Passes the detector's own LevelObject, not the block's, so the walk starts from the
            // plate's neighbours.
            CanTurnOnCircuit(GetComponent<LevelObject>());
            _activate = true;
        }
    }

    /// <summary>
    /// Not gated by _activate, so the plate still springs back after powering, though
    /// OnTriggerEnter never presses it again.
    /// </summary>
    void OnTriggerExit(Collider other) {
        if(other.name == "Player" && _animator.GetBool("Press"))
            _animator.SetBool("Press", false);

        if(other.TryGetComponent(out LevelObject levelObject) && levelObject.VoxelInfo.Type == VoxelType.Movable)
            if(_animator.GetBool("Press"))
                _animator.SetBool("Press", false);
    }

    #region Circuit

    /// <summary>
    /// Work list of objects whose neighbours still need visiting; newly lit circuit voxels are
    /// appended while it is walked.
    /// </summary>
    public List<LevelObject> _checkCircuitVoxels = new List<LevelObject>();
    private LevelObject _templateObject;

    private void CanTurnOnCircuit(LevelObject levelObject) {
        if(_circuitCoroutine.IfPresent())
            return;

        _checkCircuitVoxels.Clear();

        _circuitCoroutine = new Optional<System.Collections.IEnumerator>(CheckingCircuit(levelObject));
        _circuitController = new CoroutineController(_circuitCoroutine, this);
        _circuitController.StartCurrentCoroutine();
    }

    private System.Collections.IEnumerator CheckingCircuit(LevelObject levelObject) {
        Debug.Log("Checkin circuit at " + levelObject.name + " with " + levelObject.NearCircuitElementsPositions.Count + " circuit elements");

        _checkCircuitVoxels.Add(levelObject);
        // Example: plate D touches circuit A, which touches B. Pass one visits D, appends A and
        // removes D, then the for loop ends because i is 1 and Count is 1. The while loop restarts
        // with A, appends B, and so on until no unlit voxel is added.
        while(_checkCircuitVoxels.Count > 0) {

            for(int i = 0; i < _checkCircuitVoxels.Count; i++) {

                foreach(Vector3 position in _checkCircuitVoxels[i].NearCircuitElementsPositions) {

                    _templateObject = _levelController.GetLevelObjectByPosition(position);

                    if(_templateObject != null) {
                        switch(_templateObject.VoxelInfo.Type) {
                            case VoxelType.Circuit:
                                // The IsOn check keeps voxels from being queued twice, which lets
                                // the walk end even when circuit pieces form a loop.
                                if(!_templateObject.IsOn) {
                                    _templateObject.SetLevelObjectMaterial(_levelController.LevelData.GetVoxelData(VoxelType.Circuit).VoxelMaterials[1]);
                                    _templateObject.IsOn = true;
                                    Debug.Log("Turn on circuit at: " + _templateObject.VoxelInfo.Position);
                                    _checkCircuitVoxels.Add(_templateObject);
                                }
                                break;
                            case VoxelType.Listener:
                            case VoxelType.EndLevel:
                            case VoxelType.Bridge:
                                // End points are switched once and never queued, so power does not
                                // pass through them.
                                if(!_templateObject.IsOn) {
                                    _templateObject.IsOn = true;
                                    TurnOnCircuit(_templateObject.VoxelInfo);
                                }
                                break;
                        }
                    }

                    // Yields after each neighbour position, so the walk advances one lookup per
                    // frame.
                    yield return _yielders.EndOfFrame;
                }

                // Removing by value shifts later entries down, so the for loop passes over the
                // entry that moves into slot i; the while loop visits it on its next pass.
                _checkCircuitVoxels.Remove(_checkCircuitVoxels[i]);
            }
        }

        StopCheckCoroutine();
    }

    /// <summary>
    /// Re-fetches the object by position and calls its type's reaction; any other type does
    /// nothing.
    /// </summary>
    private void TurnOnCircuit(VoxelInfo info) {
        if(info.Type == VoxelType.Listener) {
            _levelController.GetLevelObjectByPosition(info.Position).SetLevelObjectMaterial(_levelController.LevelData.GetVoxelData(VoxelType.Listener).VoxelMaterials[1]);
            Debug.Log("Turn On listener at: " + info.Position);
        } else if(info.Type == VoxelType.EndLevel) {
            (_levelController.GetLevelObjectByPosition(info.Position) as EndLevelObject).ActivateEndLevel();
            Debug.Log("Turn On End Level Object at: " + info.Position);
        } else if(info.Type == VoxelType.Bridge) {
            (_levelController.GetLevelObjectByPosition(info.Position) as BridgeObject).DownBridge();
            Debug.Log("Down Bridge at: " + info.Position);
        }
    }

    private void StopCheckCoroutine() {
        if(_circuitCoroutine.IfPresent()) {
            _circuitController.StopCurrentCoroutine();
            _circuitCoroutine = new Optional<System.Collections.IEnumerator>();
        }
    }

    #endregion
}
