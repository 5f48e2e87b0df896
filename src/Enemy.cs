/*
 * An enemy that walks toward the world origin and, once a block with a tower is within range,
 * stops to hit that tower on a timer. While walking it marks the nearest block in range as
 * non-buildable, which feeds the manager's loss check. DoHit lowers health and, at zero or below,
 * leaves an explosion, removes the enemy and pays gas.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    public int health = 10;
    public int gasAmountOnKill;
    public float moveSpeed = 0.1f;
    public float attackSpeed = 1.0f;
    public float range = 3.0f;
    public int strength = 1;
    public GameObject projectile;
    public GameObject explosion;

    private GameManager manager;
    private float nextAttackReady;

	// Use this for initialization
	void Start () {
        manager = FindObjectOfType<GameManager>();
	}

    void Update() {
        if (manager == null) {
            return;
        }

        BlockManager attackableBlock = GetBlockInRange(manager.GetAllBlocks(), true);

        // Attacks continue after the game leaves InGame; only walking stops.
        if (attackableBlock != null) {
            if (nextAttackReady <= Time.time) {
                nextAttackReady = Time.time + attackSpeed;
                attackableBlock.GetTower().DoHit(strength);
            }
        } else {
            if (manager.gameState != GameManager.GameState.InGame) {
                return;
            }
            // Moves in a straight line toward the origin at moveSpeed units per second, so enemies
            // from either side converge on the center.
            transform.position = Vector3.MoveTowards(transform.position, Vector3.zero, moveSpeed * Time.deltaTime);
            BlockManager occupyableBlock = GetBlockInRange(manager.GetAllBlocks(), false);
            if (occupyableBlock != null) {
                occupyableBlock.SetBuildable(false);
            }
        }
    }

    public void DoHit(int strength) {
        // Hits after the game has ended, or on an enemy already killed this frame, are ignored.
        if (manager.gameState != GameManager.GameState.InGame || health <= 0) {
            return;
        }

        health -= strength;
        if (health <= 0) {
            // The explosion object is removed after 2 seconds.
            Destroy(Instantiate(explosion, transform.position, Quaternion.identity), 2.0f);
            Destroy(this.gameObject);
            manager.gas += gasAmountOnKill;
        }
    }

    /// <summary>
    /// Only x distance counts, range is inclusive and ties keep the earlier block; withTowerOnly
    /// skips empty slots.
    /// </summary>
    private BlockManager GetBlockInRange(System.Collections.Generic.List<BlockManager> blocks, bool withTowerOnly) {
        BlockManager closestBlock = null;
        float closestDistance = float.MaxValue;

        foreach(BlockManager block in blocks) {
            if (block.GetTower() == null && withTowerOnly) {
                continue;
            }
            float distance = Mathf.Abs(transform.position.x - block.transform.position.x);
            if (distance <= range && distance < closestDistance) {
                closestDistance = distance;
                closestBlock = block;
            }
        }

        return closestBlock;
    }
}
