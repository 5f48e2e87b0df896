using UnityEngine;

/// <summary>
/// Mine that, while in game, adds its oil and steel to the resources once per mineSpeed seconds.
/// </summary>
public class MineTower : Tower {
    public int oilAmount;
    public int steelAmount;
    public float mineSpeed = 1.0f;

    private GameManager manager;
    private float nextMineReady;

    // Use this for initialization
    void Start () {
        manager = FindObjectOfType<GameManager>();
    }

    private void Update() {
        // Like enemies, mines work only in game.
        if (manager.gameState != GameManager.GameState.InGame) {
            return;
        }
        if (nextMineReady <= Time.time) {
            nextMineReady = Time.time + mineSpeed;
            manager.Mine(oilAmount, steelAmount);
        }
    }
}
