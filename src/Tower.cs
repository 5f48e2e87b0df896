using UnityEngine;

/// <summary>
/// Base of every tower and module on a block. Enemies hit the block's base tower, and at 0 health
/// the block destroys it together with its modules.
/// </summary>
public class Tower : MonoBehaviour {
    public int health = 10;
    public int maxHealth = 10;

    public void DoHit(int strength) {
        health -= strength;
        if (health <= 0) {
            // The tower is a child of the block that holds it.
            transform.parent.GetComponent<BlockManager>().DestroyTower(true);
        }
    }
}
