/*
 * Runs one round: it lays out the two strips of build blocks and scenery, starts enemy spawners on
 * the first key press, holds the steel, oil and gas stock, and builds on the block the player
 * selected. Each frame in play it checks for a win, when rocket stock meets all three targets, or
 * a loss, when no pairs remain or one side has no buildable block, then refreshes texts and on a
 * timer removes the outermost pair. The rocket moves through steel, a timed build, oil, a timed
 * fueling, then gas.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class GameManager : MonoBehaviour {

    public enum GameState { Menu, InGame, GameOver };
    public enum RocketState { Initial, Building, Built, OilFuiling, OilFueled , GasFueled };

    public GameObject introObjects;
    public GameObject resourceMenu;
    public GameObject buildMenu;
    public GameObject buildBlock;
    public GameObject fillBlock;
    public GameObject building;
    public GameObject doomEffect;
    public TextMeshProUGUI steelText;
    public TextMeshProUGUI oilText;
    public TextMeshProUGUI gasText;
    public TextMeshProUGUI rocketSteelText;
    public TextMeshProUGUI rocketOilText;
    public TextMeshProUGUI rocketGasText;
    public TextMeshProUGUI rocketBuildText;
    public RawImage rocketOilIcon;
    public RawImage rocketGasIcon;
    public Level level = new Level();
    public GameObject tower_oil;
    public GameObject tower_steel;
    public GameObject tower_base;
    public GameObject tower_gun_1;
    public GameObject tower_gun_2;
    public GameObject startEffects;
    public GameObject siloEffects;

    public int steel = 100;
    public int oil = 10;
    public int gas = 0;

    public int rocketSteel;
    public int rocketOil;
    public int rocketGas;

    /// <summary>
    /// Block pairs still standing; it divides the round length into removal intervals.
    /// </summary>
    private int availableBlocks;
    /// <summary>
    /// Ordered left, right, left, right from the center outward, so even indices are left, odd are
    /// right and the last two are the outermost pair.
    /// </summary>
    private List<BlockManager> blocks = new List<BlockManager>();
    /// <summary>
    /// Set by BlockManager on click and cleared by Purchase after a build; Purchase needs it
    /// non-null.
    /// </summary>
    private BlockManager selectedBlock;
    private GameObject leftDoom;
    private GameObject rightDoom;

    public GameState gameState = GameState.Menu;
    public RocketState rocketState = RocketState.Initial;

    private float nextWorldReduce;

    // Use this for initialization
    void Start () {
        // Time runs slowed on the title screen; StartGame restores normal speed.
        Time.timeScale = 0.07f;
        BuildLevel();
        resourceMenu.SetActive(false);
    }
    
    // Update is called once per frame
    void Update () {
        if (Input.GetKey(KeyCode.Escape)) {
            Application.Quit();
        }

        if (gameState == GameState.Menu) {
            if (Input.anyKey) {
                StartGame();
            }
            return;
        }
        else if (gameState != GameState.InGame) {
            return;
        }

        // The win check runs before the loss check, so meeting all targets wins even in a frame
        // that would also lose.
        if (level.targetOil <= rocketOil && level.targetSteel <= rocketSteel && level.targetGas <= rocketGas) {
            gameState = GameState.GameOver;
            StartCoroutine(FlyAway());
            return;
        }

        // A side is lost when none of its blocks is buildable; blocks turn unbuildable when an
        // enemy reaches them or when they start as the outermost pair.
        bool leftLost = true, rightLost = true;
        for (int i = 0; i < blocks.Count; i++) {
            if (blocks[i].IsBuildable()) {
                if (blocks[i].side == BlockManager.Side.Left) {
                    leftLost = false;
                } else {
                    rightLost = false;
                }
            }
        }

        // Because this returns first, the interval division below never sees zero blocks.
        if (availableBlocks == 0 || leftLost || rightLost) {
            gameState = GameState.GameOver;
            StartCoroutine(GetEaten());
            return;
        }

        steelText.text = steel.ToString();
        oilText.text = oil.ToString();
        rocketSteelText.text = rocketSteel + "/" + level.targetSteel;
        rocketOilText.text = rocketOil + "/" + level.targetOil;
        rocketGasText.text = rocketGas + "/" + level.targetGas;
        gasText.text = gas.ToString();

        // GasFueled has no case and leaves the text unchanged. Built and OilFueled also whiten the
        // next resource's icon and count.
        switch (rocketState) {
            case RocketState.Initial:
                rocketBuildText.text = "ADD STEEL";
                rocketBuildText.color = Color.white;
                break;

            case RocketState.Building:
                rocketBuildText.text = "BUILDING";
                rocketBuildText.color = Color.red;
                break;

            case RocketState.Built:
                rocketBuildText.text = "ADD OIL";
                rocketBuildText.color = Color.white;
                rocketOilIcon.color = Color.white;
                rocketOilText.color = Color.white;
                break;

            case RocketState.OilFuiling:
                rocketBuildText.text = "FUELING";
                rocketBuildText.color = Color.red;
                break;

            case RocketState.OilFueled:
                rocketBuildText.text = "ADD GAS";
                rocketBuildText.color = Color.white;
                rocketGasIcon.color = Color.white;
                rocketGasText.color = Color.white;
                break;
        }

        // Integer division: with levelTime 300 and 10 pairs the gap is 30 seconds, with 7 left it
        // is 42, so removals slow as the strip shrinks. The outermost pair goes, towers exploding,
        // and the doom effects step one unit inward to match block spacing.
        if (nextWorldReduce <= Time.time) {
            nextWorldReduce = Time.time + level.levelTime / availableBlocks;
            blocks[blocks.Count - 1].DestroyTower(true);
            blocks[blocks.Count - 2].DestroyTower(true);
            Destroy(blocks[blocks.Count - 1].gameObject);
            Destroy(blocks[blocks.Count - 2].gameObject);
            blocks.RemoveRange(blocks.Count - 2, 2);
            availableBlocks--;
            leftDoom.transform.Translate(new Vector3(1, 0, 0), Space.World);
            rightDoom.transform.Translate(new Vector3(-1, 0, 0), Space.World);
        }

        // Closes the menu once a purchase clears the selection, or when an enemy makes the
        // selected block unbuildable.
        if (
            (buildMenu.activeInHierarchy && selectedBlock == null) || 
            (selectedBlock != null && !selectedBlock.IsBuildable())
        ) {
            buildMenu.SetActive(false);
        }
    }

    private void StartGame() {
        Time.timeScale = 1.0f;
        Destroy(introObjects);
        InitSpawners();
        resourceMenu.SetActive(true);
        gameState = GameState.InGame;
    }

    /// <summary>
    /// Win sequence: after 4 seconds it destroys each remaining tower 0.06 seconds apart, plays the
    /// timeline on the object named Rocket, then loads GameWon 5 seconds later, all in scaled time.
    /// </summary>
    private IEnumerator FlyAway() {
        startEffects.SetActive(true);
        siloEffects.SetActive(false);
        resourceMenu.SetActive(false);
        buildMenu.SetActive(false);
        yield return new WaitForSeconds(4.0f);

        foreach (BlockManager block in blocks) {
            block.DestroyTower(true);
            yield return new WaitForSeconds(0.06f);
        }        

        GameObject.Find("Rocket").GetComponent<PlayableDirector>().Play();

        yield return new WaitForSeconds(5.0f);

        SceneManager.LoadScene("GameWon");
    }

    /// <summary>
    /// Loss sequence: hides the build menu and loads GameLost after 4 seconds.
    /// </summary>
    private IEnumerator GetEaten() {
        buildMenu.SetActive(false);
        
        yield return new WaitForSeconds(4.0f);

        SceneManager.LoadScene("GameLost");
    }

    public int GetAvailableBlocks() {
        return availableBlocks;
    }

    public List<BlockManager> GetAllBlocks() {
        return blocks;
    }

    public GameObject GetBuildMenu() {
        return buildMenu;
    }

    public BlockManager GetSelectedBlock() {
        return selectedBlock;
    }

    public void SetSelectedBlock(BlockManager blockManager) {
        selectedBlock = blockManager;
    }
    
    public void Mine(int oilAmount, int steelAmount) {
        oil += oilAmount;
        steel += steelAmount;
    }

    private bool BuildFree(BuildUI.TowerType towerType) {
        return Purchase(towerType, 0, 0, 0);
    }

    /// <summary>
    /// Destroy is free, always succeeds and keeps the selection. Other types charge only when all
    /// three costs are covered, then place the tower on selectedBlock and clear it.
    /// </summary>
    public bool Purchase(BuildUI.TowerType towerType, int steelCosts, int oilCosts, int gasCosts) {
        if (towerType == BuildUI.TowerType.Destroy) {
            selectedBlock.DestroyTower(false);
            return true;
        }
        if (steel >= steelCosts && oil >= oilCosts && gas >= gasCosts) {
            steel -= steelCosts;
            oil -= oilCosts;
            gas -= gasCosts;

            GameObject tower = null;
            float yOffset = 0.0f;
            bool isModule = false;

            switch (towerType) {
                case BuildUI.TowerType.Gun1:
                    // Gun modules stack 0.3 units apart from height 0.5: the first at 0.5, the
                    // third at 1.1. Blocks at positive x turn them 180 degrees.
                    yOffset = selectedBlock.GetModules().Count * 0.3f + 0.5f; 
                    tower = BuildTower(tower_gun_1, selectedBlock.transform, 0.0f, yOffset);
                    tower.transform.Rotate(Vector3.up, selectedBlock.transform.position.x > 0 ? 180 : 0);
                    isModule = true;
                    break;

                case BuildUI.TowerType.Gun2:
                    yOffset = selectedBlock.GetModules().Count * 0.3f + 0.5f;
                    tower = BuildTower(tower_gun_2, selectedBlock.transform, 0.0f, yOffset);
                    tower.transform.Rotate(Vector3.up, selectedBlock.transform.position.x > 0 ? 180 : 0);
                    isModule = true;
                    break;

                case BuildUI.TowerType.Oil:
                    tower = BuildTower(tower_oil, selectedBlock.transform, 180.0f, yOffset);
                    break;

                case BuildUI.TowerType.Steel:
                    tower = BuildTower(tower_steel, selectedBlock.transform, 10.0f, yOffset);
                    break;

                case BuildUI.TowerType.Base:
                    tower = BuildTower(tower_base, selectedBlock.transform, 20.0f, yOffset);
                    tower.transform.Rotate(Vector3.up, selectedBlock.transform.position.x > 0 ? 180 : 0);
                    break;

                default:
                    Debug.Log("WTF?!");
                    throw new System.Exception();
            }

            // Guns join the block's module list; other types replace its tower slot.
            if (isModule) {
                selectedBlock.AddModule(tower.GetComponent<Tower>());
            } else {
                selectedBlock.SetTower(tower.GetComponent<Tower>());
            }
            selectedBlock = null;
            return true;
        }
        return false;
    }

    private GameObject BuildTower(GameObject tower, Transform parent, float angleSpread, float yOffset) {
        GameObject newTower = Instantiate(tower, parent);
        newTower.transform.position = new Vector3(parent.position.x, yOffset, 0);
        return newTower;
    }

    /// <summary>
    /// Both timers wait seven seconds of scaled time before the next stage opens.
    /// </summary>
    private IEnumerator BuildRocket() {
        yield return new WaitForSeconds(7.0f);
        rocketState = RocketState.Built;
    }

    private IEnumerator FuelRocket() {
        yield return new WaitForSeconds(7.0f);
        rocketState = RocketState.OilFueled;
    }

    /// <summary>
    /// Feeds one stage per call, moving as much as stock allows up to what the stage still needs.
    /// With target 1000, rocket steel 900 and 250 in stock, 100 moves and building starts; with 50
    /// in stock it reaches 950 and stays Initial. Oil waits for Built and gas for OilFueled, so
    /// calls during Building or OilFuiling do nothing.
    /// </summary>
    public void AddRocketMaterial() {
        if (rocketSteel < level.targetSteel) {
            int amountToUse = Mathf.Min(level.targetSteel - rocketSteel, steel);
            rocketSteel += amountToUse;
            steel -= amountToUse;

            if (rocketSteel == level.targetSteel) {
                rocketState = RocketState.Building;
                StartCoroutine(BuildRocket());
            }

        }
        else if (rocketOil < level.targetOil && rocketState == RocketState.Built) {
            int amountToUse = Mathf.Min(level.targetOil - rocketOil, oil);
            rocketOil += amountToUse;
            oil -= amountToUse;

            if (rocketOil == level.targetOil) {
                rocketState = RocketState.OilFuiling;
                StartCoroutine(FuelRocket());
            }

        }
        else if (rocketGas < level.targetGas && rocketState == RocketState.OilFueled) {
            // Gas has no completing state; Update detects the win once all three targets are met.
            int amountToUse = Mathf.Min(level.targetGas - rocketGas, gas);
            rocketGas += amountToUse;
            gas -= amountToUse;
        }
    }

    private void BuildLevel() {
        availableBlocks = level.buildBlocks;
        steel = level.startSteel;
        oil = level.startOil;

        // The first removal is due one interval after load in scaled time, which already advances
        // slowly on the title screen.
        nextWorldReduce = Time.time + (level.levelTime / availableBlocks); 

        float yOffset = -0.5f;

        for (int i = 0; i < level.buildBlocks; i++) {
            // Pair i sits at x -(i+3) and i+3, so with 10 pairs the blocks cover x 3 to 12 on each
            // side, one unit apart.
            GameObject left = Instantiate(buildBlock, new Vector3(-i - 3, yOffset, 0), Quaternion.identity);
            GameObject right = Instantiate(buildBlock, new Vector3(i + 3, yOffset, 0), Quaternion.identity);

            left.GetComponent<BlockManager>().side = BlockManager.Side.Left;
            right.GetComponent<BlockManager>().side = BlockManager.Side.Right;

            blocks.Add(left.GetComponent<BlockManager>());
            blocks.Add(right.GetComponent<BlockManager>());
        }

        blocks[blocks.Count - 1].SetBuildable(false);
        blocks[blocks.Count - 2].SetBuildable(false);

        // Free starting builds: steel on the innermost pair at x -3 and 3, then a base and gun at
        // index Count-7 (right) and Count-8 (left), x 9 and -9 with 10 pairs. The selection is
        // reset before each call because Purchase clears it; this needs at least four pairs.
        selectedBlock = blocks[0];
        BuildFree(BuildUI.TowerType.Steel);

        selectedBlock = blocks[1];
        BuildFree(BuildUI.TowerType.Steel);

        selectedBlock = blocks[blocks.Count - 7];
        BuildFree(BuildUI.TowerType.Base);
        selectedBlock = blocks[blocks.Count - 7];
        BuildFree(BuildUI.TowerType.Gun1);

        selectedBlock = blocks[blocks.Count - 8];
        BuildFree(BuildUI.TowerType.Base);
        selectedBlock = blocks[blocks.Count - 8];
        BuildFree(BuildUI.TowerType.Gun1);

        // Scenery reaches 10 units past the outermost blocks and spans z -10 to 9. Ground tiles
        // fill every row but z 0, where the build blocks sit, with a gap at z ±1 near the center.
        for (int x = -level.buildBlocks - 2 - 10; x < level.buildBlocks + 3 + 10; x++) {
            for (int z = -10; z < 10; z++) {
                if (z != 0 && !(Mathf.Abs(z) == 1 && Mathf.Abs(x) <= 2)) {
                    GameObject block = Instantiate(fillBlock, new Vector3(x, yOffset, z), Quaternion.identity);
                    if (z == 2 || z == -2) {
                        block.transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
                // Buildings behind the strip (z above 2) get heights 5 to 20+z, taller further
                // back; those in front (z below -2) stay 0.5 to 3.
                if (z > 2) {
                    GameObject block = Instantiate(building, new Vector3(x, yOffset, z), Quaternion.identity);
                    block.transform.localScale = new Vector3(0.9f, Random.Range(5.0f, 20.0f + z), 0.9f);
                }
                if (z < -2) { 
                    GameObject block = Instantiate(building, new Vector3(x, yOffset, z), Quaternion.identity);
                    block.transform.localScale = new Vector3(0.9f, Random.Range(0.5f, 3.0f), 0.9f);
                }
            }
        }

        // Doom effects start over the outermost pair, shifted one unit outward, one up and half a
        // unit toward -z.
        leftDoom = Instantiate(doomEffect, blocks[blocks.Count - 2].transform.position, Quaternion.identity);
        rightDoom = Instantiate(doomEffect, blocks[blocks.Count - 1].transform.position, Quaternion.identity);
        leftDoom.transform.Translate(new Vector3(-1, 1, -0.5f), Space.World);
        rightDoom.transform.Translate(new Vector3(1, 1, -0.5f), Space.World);
    }

    /// <summary>
    /// Adds one Spawner component to this object per spawn data entry.
    /// </summary>
    private void InitSpawners() {
        for (int i = 0; i < level.spawnData.Length; i++) {
            Spawner spawner = gameObject.AddComponent<Spawner>();
            spawner.SetSpawnData(level.spawnData[i]);
        }
    }
}
