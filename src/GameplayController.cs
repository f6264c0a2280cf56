/*
 * Spawns the player on first activation, then shows it at the level's spawn position or hides it,
 * and hands its transform to the camera to follow.
 */
using System.Collections;
using UnityEngine;

public class GameplayController : MonoBehaviour {

    private Spawner _spawner = new Spawner();

    private Player _player;
    [SerializeField]
    private GameObject _playerPrefab;
    private Vector3 _playerSpawnPosition;

    /// <summary>
    /// Yields nothing; shaped as an enumerator so callers can run it as a coroutine. Hiding also
    /// parks the player at the origin.
    /// </summary>
    public IEnumerator ActivateGameplay(bool state) {
        if(state) {
            if(_player == null) {
                InitializeGameplay();
            }

            _playerSpawnPosition = GetComponent<LevelController>().GetSpawnPlayerPosition();
            _player.transform.position = _playerSpawnPosition;
            _player.gameObject.SetActive(state);
            Debug.Log("Spawning player at: " + _playerSpawnPosition);
        } else {
            _player.gameObject.SetActive(state);
            _player.transform.position = Vector3.zero;
        }

        yield break;
    }

    private void InitializeGameplay() {
        _player = _spawner.SpawnWithReturn(_playerPrefab, Vector3.zero, null, null, "Player").GetComponent<Player>();
        GetComponent<CameraController>().AssingPlayerTransform(_player.transform);
        // Spawned hidden, so the player only appears through ActivateGameplay(true).
        _player.gameObject.SetActive(false);
    }

    public Player GetPlayer() {
        return _player;
    }

    void EndGame() {
        Debug.Log("End game");
    }
}
