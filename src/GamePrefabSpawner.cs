/*
 * Creates one instance of GamePrefab when an EnableAREvent turns AR on, and destroys it when AR is
 * turned off. The listener exists only while the component is enabled. _spawnedPrefab holds at
 * most one live instance, so a repeated on or off request only logs a warning.
 */
using UnityEngine;

public class GamePrefabSpawner : MonoBehaviour {
    public Object GamePrefab;

    private Transform _spawnedPrefab;

    void OnEnable() {
        Events.instance.AddListener<EnableAREvent>(HandleEnableAREvent);
    }

    void OnDisable() {
        Events.instance.RemoveListener<EnableAREvent>(HandleEnableAREvent);
    }

    private void HandleEnableAREvent(EnableAREvent e) {
        if (e.Enable) {
            if (_spawnedPrefab != null) {
                Debug.LogWarning("Spawned prefab already exists... Ignoring spawn request.");
                return;
            }

            _spawnedPrefab = ((GameObject)Instantiate(GamePrefab)).transform;
        } else {
            if (_spawnedPrefab == null) {
                Debug.LogWarning("Spawned prefab doesn't exists... Ignoring destroy request.");
                return;
            }

            Destroy(_spawnedPrefab.gameObject);
            _spawnedPrefab = null;
        }
    }
}
