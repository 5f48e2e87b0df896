using UnityEngine;

/// <summary>
/// Spawns its entry's enemy once per interval while in game, at its side's current edge.
/// </summary>
public class Spawner : MonoBehaviour {
    private SpawnData spawnData;
    private GameManager manager;
    private float nextSpawn;

    // Use this for initialization
    void Start () {
        manager = FindObjectOfType<GameManager>();
    }

    // Update is called once per frame
    void Update () {
        if (manager.gameState != GameManager.GameState.InGame || nextSpawn > Time.time) {
            return;
        }
        nextSpawn = Time.time + spawnData.interval;
        // The edge is one unit beyond the outermost block, where the edge effect stands.
        float x = manager.GetAvailableBlocks() + 3;
        Instantiate(spawnData.enemy, new Vector3(spawnData.side == BlockManager.Side.Left ? -x : x, 0, 0), Quaternion.identity);
    }

    /// <summary>
    /// The first enemy comes one interval after this call.
    /// </summary>
    public void SetSpawnData(SpawnData spawnData) {
        this.spawnData = spawnData;
        nextSpawn = Time.time + spawnData.interval;
    }
}
