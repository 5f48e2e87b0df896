/*
 * A tower that sways around its vertical axis and, whenever its attack timer elapses, hits the
 * enemy nearest along x within range, playing up to two muzzle effects.
 */
using UnityEngine;

public class AttackTower : Tower {
    public ParticleSystem gunFire;
    public ParticleSystem gunFire2;
    public float range = 5.0f;
    public float attackSpeed = 1.0f;
    public int strength = 1;
    public float rotateAnglePerSecond;
    private float timeOffset;
    private float timeNoise;
    private float nextAttackReady;

    private void Update() {

        // Zero marks the sway as unseeded; the start time and a 0.9 to 1.1 factor give each tower
        // its own sway phase and pace.
        if (timeOffset == 0) {
            timeOffset = Time.time;
            timeNoise = Random.Range(0.9f, 1.1f);
        }

        // The turn per second swings between -rotateAnglePerSecond and +rotateAnglePerSecond. It
        // uses unscaled time, so the sway keeps going under the slowed time scale.
        transform.Rotate(
            Vector3.up, 
            Mathf.Lerp(
                -rotateAnglePerSecond, 
                rotateAnglePerSecond, 
                Mathf.PingPong((timeOffset + Time.unscaledTime) * timeNoise / 2.0f, 1.0f)) * Time.unscaledDeltaTime);

        // This runs on scaled time, and the timer restarts even with no target, so attackSpeed 1
        // means at most one hit per second.
        if (nextAttackReady <= Time.time) {
            nextAttackReady = Time.time + attackSpeed;
            Enemy newEnemy = getEnemyInRange(FindObjectsOfType<Enemy>());

            if (newEnemy != null) {
                nextAttackReady = Time.time + attackSpeed;
                newEnemy.DoHit(strength);
                if (gunFire != null) {
                    gunFire.Play();
                }
                if (gunFire2 != null) {
                    gunFire2.Play();
                }
            }
        }
    }

    private Enemy getEnemyInRange(Enemy[] enemies) {
        Enemy closestEnemy = null;
        float closestDistance = float.MaxValue;

        // Only x distance counts and range is inclusive; on a tie the earlier entry wins, e.g.
        // from x 3, enemies at x 7 and -1 are both 4 away. Empty input gives null.
        for (int i = 0; i < enemies.Length; i++) {
            float distance = Mathf.Abs(transform.position.x - enemies[i].transform.position.x);
            if (distance <= range && distance < closestDistance) {
                closestDistance = distance;
                closestEnemy = enemies[i];
            }
        }

        return closestEnemy;
    }
}
