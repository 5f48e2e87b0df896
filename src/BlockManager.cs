/*
 * One build slot on the left or right strip: it holds one base tower plus a list of stacked
 * modules, shows their summed health on a slider, and swaps materials on hover or when it stops
 * being buildable. A click opens the shared build menu above the slot with only the options that
 * fit its contents, and makes this the manager's selected block so the next purchase lands here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class BlockManager : MonoBehaviour {

    public enum Side { Left, Right };

    public Side side;
    public Material materialNormal;
    public Material materialHover;
    public Material materialNonBuildable;
    public Slider healthBar;
    public GameObject explosion;

    public int combinedHealth;
    public int combinedHealthMax;

    private GameManager manager;
    private Tower tower;
    private bool buildable = true;
    private List<Tower> modules = new List<Tower>();

    /// <summary>
    /// Totals are rebuilt from zero each frame, and modules count only while a base tower exists. A
    /// 10/10 tower with one 5/5 module gives 15/15; with no tower the bar hides.
    /// </summary>
    private void Update() {

        combinedHealth = 0;
        combinedHealthMax = 0;

        if (tower != null) {
            foreach(Tower module in modules) {
                combinedHealth += module.health;
                combinedHealthMax += module.maxHealth;
            }
            combinedHealth += tower.health;
            combinedHealthMax += tower.maxHealth;
        }

        healthBar.maxValue = combinedHealthMax;
        healthBar.value = combinedHealth;
        healthBar.gameObject.SetActive(combinedHealth > 0);
    }

    // Use this for initialization
    void Start () {
        manager = FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// The explosion object is removed after 1.5 seconds. Once Unity finishes destroying the tower
    /// at the end of the frame, the stored reference compares equal to null, which is how GetTower
    /// and the menu see an empty slot again.
    /// </summary>
    public void DestroyTower(bool byEnemy) {
        if (tower == null) {
            return;
        }
        if (byEnemy) {
            Destroy(Instantiate(explosion, tower.transform.position, Quaternion.identity), 1.5f);
        }
        foreach (Tower module in modules) {
            // A module may already be destroyed, which makes it compare equal to null.
            if (module != null) {
                Destroy(module.gameObject);
            }
        }
        modules.Clear();
        if (tower != null) {
            Destroy(tower.gameObject);
        }
    }

    public Tower GetTower() {
        return tower;
    }

    public void SetTower(Tower tower) {
        this.tower = tower;
    }

    public void AddModule(Tower module) {
        modules.Add(module);
    }

    public List<Tower> GetModules() {
        return modules;
    }

    /// <summary>
    /// Enemies call this with false when they reach the slot; the game manager counts a side as
    /// lost once none of its slots is buildable.
    /// </summary>
    public void SetBuildable(bool buildable) {
        this.buildable = buildable;
        if (buildable) {
            GetComponent<Renderer>().material = materialNormal;
        } else {
            GetComponent<Renderer>().material = materialNonBuildable;
        }
    }

    IEnumerator ShowSlime() {
        Transform slime = transform.Find("Slime");
        slime.gameObject.SetActive(true);

        for (int i = 0; i < 100; i++) {
            yield return new WaitForSeconds(4.0f);
            slime.localPosition = Vector3.Lerp(
                slime.localPosition,
                new Vector3(slime.localPosition.x, 0.466f, slime.localPosition.z),
                Time.deltaTime);
        }
    }

    public bool IsBuildable() {
        return buildable;
    }

    private void OnMouseDown() {
        if (!buildable || manager.gameState != GameManager.GameState.InGame) {
            return;
        }
        GameObject menu = manager.GetBuildMenu();

        // Destroy shows only with a tower, resource and base options only on an empty slot, and
        // gun options only when the tower's exact type is AttackTower, so subclasses do not
        // qualify. The cost panel stays hidden until an icon is hovered.
        Utils.FindRecursive(menu.transform, "Destroy").gameObject.SetActive(tower != null);
        Utils.FindRecursive(menu.transform, "Steel").gameObject.SetActive(tower == null);
        Utils.FindRecursive(menu.transform, "Oil").gameObject.SetActive(tower == null);
        Utils.FindRecursive(menu.transform, "TowerBase").gameObject.SetActive(tower == null);
        Utils.FindRecursive(menu.transform, "Gun").gameObject.SetActive(tower != null && tower.GetType() == typeof(AttackTower));
        Utils.FindRecursive(menu.transform, "DblGun").gameObject.SetActive(tower != null && tower.GetType() == typeof(AttackTower));
        Utils.FindRecursive(menu.transform, "Costs").gameObject.SetActive(false);

        menu.transform.position = new Vector3(transform.position.x, transform.position.y + 2.7f, transform.position.z + 0.8f);
        menu.SetActive(true);
        manager.SetSelectedBlock(this);
    }

    private void OnMouseEnter() {
        if (!buildable || manager.gameState != GameManager.GameState.InGame) {
            return;
        }
        GetComponent<Renderer>().material = materialHover;
    }

    /// <summary>
    /// Leaving a buildable slot restores the normal material in any game state; a non-buildable
    /// slot keeps its material.
    /// </summary>
    private void OnMouseExit() {
        if (!buildable) {
            return;
        }
        GetComponent<Renderer>().material = materialNormal;
    }
}
