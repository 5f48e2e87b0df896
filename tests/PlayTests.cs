// One short test for each thing the game does, played through the example's scenes and commands.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new instance, and the constructor calls Program.Start, so every test begins
/// from the state that call sets up. The assembly attribute above makes the tests run one at a
/// time, because they all drive the same static Program and Host.
/// </summary>
public class PlayTests {
    public PlayTests() {
        Program.Start();
    }

    internal static GameManager Manager => Object.FindObjectOfType<GameManager>();

    /// <summary>
    /// Single throws unless exactly one block sits at x. The match uses exact float equality, so x
    /// must be a whole-numbered position such as 5 or -9.
    /// </summary>
    internal static BlockManager Block(float x) => Manager.GetAllBlocks().Single(b => b.transform.position.x == x);

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so only active transforms with exactly this name
    /// are counted.
    /// </summary>
    internal static Transform[] Named(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name).ToArray();

    /// <summary>
    /// Names the active direct children of the build menu that carry a BuildUI, in hierarchy order,
    /// so the expected arrays depend on how the children are ordered.
    /// </summary>
    internal static string[] Icons() => Enumerable.Range(0, Manager.buildMenu.transform.childCount).Select(Manager.buildMenu.transform.GetChild)
        .Where(i => i.gameObject.activeSelf && i.GetComponent<BuildUI>() != null).Select(i => i.name).ToArray();

    /// <summary>
    /// Program.Do returns null on success, so any command that returns something fails the test at
    /// that command.
    /// </summary>
    internal static void Do(params string[] commands) {
        foreach (string command in commands) {
            Assert.Null(Program.Do(command));
        }
    }

    /// Runs frames until the condition holds, a minute of play at most.
    internal static void Until(Func<bool> condition) {
        for (int i = 0; i < 3000 && !condition(); i++) {
            Host.Frame();
        }
        // The condition is checked once more after the loop, so a condition that never held fails
        // here instead of letting the test carry on.
        Assert.True(condition());
    }

    /// <summary>
    /// LoadScene only takes effect on a later frame, so frames are run before the caller inspects
    /// the new scene.
    /// </summary>
    static void Load(string scene) {
        SceneManager.LoadScene(scene);
        Host.Frame();
        Host.Frame();
    }

    /// <summary>
    /// Twenty blocks, from -12 to -3 and from 3 to 12, leave a gap around the centre. The two
    /// unbuildable ends at ±12 have the Doom objects one step further out, at ±13.
    /// </summary>
    [Fact]
    public void TitleBuildsTheLevelInSlowMotion() {
        Assert.Equal(0.07f, Time.timeScale);
        Assert.Equal(new float[] { -12, -11, -10, -9, -8, -7, -6, -5, -4, -3, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 },
            Manager.GetAllBlocks().Select(b => b.transform.position.x).OrderBy(x => x));
        Assert.Equal(new[] { -12f, 12f }, Manager.GetAllBlocks().Where(b => !b.IsBuildable()).Select(b => b.transform.position.x).OrderBy(x => x));
        Assert.IsType<MineTower>(Block(-3).GetTower());
        Assert.IsType<MineTower>(Block(3).GetTower());
        Assert.IsType<AttackTower>(Block(-9).GetTower());
        Assert.Single(Block(9).GetModules());
        Assert.Equal(845, Named("Fill(Clone)").Length);
        Assert.Equal(675, Named("Building(Clone)").Length);
        Assert.Equal(new[] { -13f, 13f }, Named("Doom(Clone)").Select(d => d.position.x).OrderBy(x => x));
        Assert.False(Manager.resourceMenu.activeSelf);
    }

    /// <summary>
    /// Once play starts the intro is destroyed; Unity's overloaded == reports a destroyed object as
    /// null even though the C# reference remains, so Assert.Null would not work here.
    /// </summary>
    [Fact]
    public void AnyKeyStartsPlay() {
        GameObject intro = Manager.introObjects;
        Do("key");
        Assert.Equal(1, Time.timeScale);
        Assert.True(intro == null);
        Assert.Equal(2, Object.FindObjectsOfType<Spawner>().Length);
        Assert.True(Manager.resourceMenu.activeSelf);
        Assert.Equal(GameManager.GameState.InGame, Manager.gameState);
    }

    /// <summary>
    /// Quit is reset before the second press, so the last assertion shows that the end screen
    /// handles escape on its own.
    /// </summary>
    [Fact]
    public void EscapeQuitsTheLevelAndTheEndScreens() {
        Do("esc");
        Assert.True(Host.Quit);
        Load("GameLost");
        Host.Quit = false;
        Do("esc");
        Assert.True(Host.Quit);
    }

    /// <summary>
    /// The hover before "key" happens in the menu state and leaves the block's material unchanged.
    /// Block 12 keeps its unbuildable material after the pointer leaves it.
    /// </summary>
    [Fact]
    public void HoverShowsOnBuildableBlocksInGame() {
        Do("enter 5");
        Assert.Equal("normal", Block(5).GetComponent<Renderer>().material.name);
        Do("key", "enter 5");
        Assert.Equal("hover", Block(5).GetComponent<Renderer>().material.name);
        Do("exit 5", "enter 12", "exit 12");
        Assert.Equal("normal", Block(5).GetComponent<Renderer>().material.name);
        Assert.Equal("unbuildable", Block(12).GetComponent<Renderer>().material.name);
    }

    /// <summary>
    /// A click before "key" opens nothing. A free block offers mines and a base, block 9 with a gun
    /// offers more guns, and block 3 with a mine offers only demolition.
    /// </summary>
    [Fact]
    public void BuildMenuOffersWhatTheBlockHolds() {
        Do("click 5");
        Assert.False(Manager.buildMenu.activeSelf);
        Do("key", "click 5");
        Assert.Equal(new[] { "Steel", "Oil", "TowerBase" }, Icons());
        Assert.Equal(new Vector3(5, 2.2f, 0.8f), Manager.buildMenu.transform.position);
        Do("click 9");
        Assert.Equal(new[] { "Destroy", "Gun", "DblGun" }, Icons());
        Do("click 3");
        Assert.Equal(new[] { "Destroy" }, Icons());
    }

    /// <summary>
    /// A cost turns red when the stock cannot cover it: 30 oil against the 20 oil that
    /// HudFollowsTheGame shows at start, while 80 steel is shown white.
    /// </summary>
    [Fact]
    public void HoveredIconShowsItsCosts() {
        Do("key", "click 9", "enter DblGun");
        Transform costs = Utils.FindRecursive(Manager.buildMenu.transform, "Costs");
        TMPro.TextMeshProUGUI steel = Utils.FindRecursive(costs, "SteelCosts").GetComponent<TMPro.TextMeshProUGUI>();
        TMPro.TextMeshProUGUI oil = Utils.FindRecursive(costs, "OilCosts").GetComponent<TMPro.TextMeshProUGUI>();
        Assert.True(costs.gameObject.activeSelf);
        Assert.Equal(("80", Color.white), (steel.text, steel.color));
        Assert.Equal(("30", Color.red), (oil.text, oil.color));
        Do("exit DblGun");
        Assert.False(costs.gameObject.activeSelf);
    }

    /// <summary>
    /// Steel ends up 40 lower: the 50 paid less 10 already credited. For example, 120 becomes 80.
    /// </summary>
    [Fact]
    public void BuyingBuildsOnTheSelectedBlock() {
        Do("key");
        int steel = Manager.steel;
        Do("click 5", "click Steel");
        Assert.IsType<MineTower>(Block(5).GetTower());
        Assert.Equal(steel - 50 + 10, Manager.steel);
        Assert.False(Manager.buildMenu.activeSelf);

        // Module 0 is the base at height 0.5, and the new gun stacks above it at 0.8. A quaternion
        // y near 0 on block -9 means its gun is not turned, so the two sides' guns face opposite
        // ways.
        Do("click 9", "click Gun");
        Assert.Equal(0.5f, Block(9).GetModules()[0].transform.position.y);
        Assert.Equal(0.8f, Block(9).GetModules()[1].transform.position.y, 3);
        // Turned 180° about y, give or take the guns' sway.
        Assert.Equal(1, Math.Abs(Block(9).GetModules()[1].transform.localRotation.y), 2);
        Assert.Equal(0, Block(-9).GetModules()[0].transform.localRotation.y, 1);

        // Demolishing by command leaves no explosion, unlike towers destroyed by enemies.
        Do("click 9", "click Destroy");
        Assert.True(Block(9).GetTower() == null);
        Assert.Empty(Named("Explosion(Clone)"));
    }

    /// <summary>
    /// Two steel mines pay 10 ticks of 10 each within 10.5 seconds, which adds 200. The new oil
    /// mine brings the 20 starting oil to 60 in four payouts of 10.
    /// </summary>
    [Fact]
    public void MinesAddSteelAndOil() {
        Do("key");
        int steel = Manager.steel;
        Do("wait 10.5");
        Assert.Equal(steel + 2 * 10 * 10, Manager.steel);
        Do("click 4", "click Oil", "wait 3");
        Assert.Equal(20 + 4 * 10, Manager.oil);
    }

    /// <summary>
    /// After one rocket press only steel has gone in: 120 of 1000. The button keeps asking for
    /// steel.
    /// </summary>
    [Fact]
    public void HudFollowsTheGame() {
        Do("key", "rocket");
        Assert.Equal(Manager.steel.ToString(), Manager.steelText.text);
        Assert.Equal("20", Manager.oilText.text);
        Assert.Equal("0", Manager.gasText.text);
        Assert.Equal("120/1000", Manager.rocketSteelText.text);
        Assert.Equal("0/1000", Manager.rocketOilText.text);
        Assert.Equal("0/1000", Manager.rocketGasText.text);
        Assert.Equal("ADD STEEL", Manager.rocketBuildText.text);
    }

    /// <summary>
    /// Lowering the targets lets each stage finish within a short test. Each stage runs 7 seconds,
    /// and the loop waits for the guns to earn 50 gas.
    /// </summary>
    static void FuelRocket() {
        Manager.level.targetSteel = 100;
        Manager.level.targetOil = 20;
        Manager.level.targetGas = 50;
        Do("key", "rocket");
        Assert.Equal(("BUILDING", Color.red), (Manager.rocketBuildText.text, Manager.rocketBuildText.color));
        Do("wait 7");
        Assert.Equal(("ADD OIL", Color.white), (Manager.rocketBuildText.text, Manager.rocketOilText.color));
        Do("rocket");
        Assert.Equal("FUELING", Manager.rocketBuildText.text);
        Do("wait 7");
        Assert.Equal(("ADD GAS", Color.white), (Manager.rocketBuildText.text, Manager.rocketGasIcon.color));
        Until(() => Manager.gas >= 50);
    }

    /// <summary>
    /// The final press here goes to Program.Do directly, so its result is not checked; only the 50
    /// gas loaded matters.
    /// </summary>
    [Fact]
    public void RocketTakesSteelOilAndGasInStages() {
        FuelRocket();
        Program.Do("rocket");
        Assert.Equal(50, Manager.rocketGas);
    }

    /// <summary>
    /// Towers vanish from the centre outward: the mine at 3 is gone by 4.4 seconds while the gun at
    /// -9 stands, and all are gone by 5.9. GameWon follows about 5 seconds later while the rocket's
    /// timeline plays.
    /// </summary>
    [Fact]
    public void MeetingAllTargetsFliesTheRocketAway() {
        FuelRocket();
        Do("rocket");
        Assert.Equal(GameManager.GameState.GameOver, Manager.gameState);
        Assert.True(Manager.startEffects.activeSelf);
        Assert.False(Manager.siloEffects.activeSelf);
        Do("wait 4.4");
        Assert.True(Block(3).GetTower() == null);
        Assert.NotNull(Block(-9).GetTower());
        Do("wait 1.5");
        Assert.All(Manager.GetAllBlocks(), b => Assert.True(b.GetTower() == null));
        Assert.Equal(PlayState.Playing, GameObject.Find("Rocket").GetComponent<PlayableDirector>().state);
        Do("wait 5");
        Assert.Equal("GameWon", Host.Scene);
    }

    /// <summary>
    /// The first pair of enemies appears between 7.9 and 8.0 seconds after play starts, at ±13
    /// where the Doom objects stand.
    /// </summary>
    [Fact]
    public void SpawnersSendEnemiesFromBothEdges() {
        Do("key", "wait 7.9");
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Do("wait 0.1");
        Assert.Equal(new[] { -13f, 13f }, Object.FindObjectsOfType<Enemy>().Select(e => MathF.Round(e.transform.position.x)).OrderBy(x => x));
    }

    /// <summary>
    /// With the gun at 9 removed, the front right enemy reaches 6 by 24 seconds, and every block it
    /// passed turns unbuildable. The mine at 3 has 20 health, loses some, then explodes.
    /// </summary>
    [Fact]
    public void EnemiesOccupyBlocksAndDestroyTowers() {
        Do("key", "click 9", "click Destroy", "wait 24");
        Enemy enemy = Object.FindObjectsOfType<Enemy>().Where(e => e.transform.position.x > 0).OrderBy(e => e.transform.position.x).First();
        Assert.Equal(6, enemy.transform.position.x, 2);
        Assert.All(new float[] { 6, 7, 8, 9, 10, 11 }, x => Assert.False(Block(x).IsBuildable()));
        Assert.True(Block(5).IsBuildable());
        Assert.Equal(20, Block(3).healthBar.maxValue);
        Assert.InRange(Block(3).healthBar.value, 1, 19);
        Until(() => Block(3).GetTower() == null);
        Assert.Contains(Named("Explosion(Clone)"), e => e.position.x == 3);
    }

    /// <summary>
    /// By 8.5 seconds the right enemy is already down to 8 health. Two kills raise gas from 0 to
    /// 100 and leave one explosion each.
    /// </summary>
    [Fact]
    public void GunsShootEnemiesForGas() {
        Do("key", "wait 8.5");
        Enemy enemy = Object.FindObjectsOfType<Enemy>().Single(e => e.transform.position.x > 0);
        Assert.Equal(8, enemy.health);
        Assert.True(Block(9).GetModules()[0].GetComponent<AttackTower>().gunFire.isPlaying);
        Until(() => Object.FindObjectsOfType<Enemy>().Length == 0);
        Assert.Equal(100, Manager.gas);
        Assert.Equal(2, Named("Explosion(Clone)").Length);
    }

    /// <summary>
    /// After 30 seconds the ±12 pair is gone, 18 blocks remain, and the Doom objects have moved in
    /// to ±12. The base built at 11 explodes when the edge takes that block.
    /// </summary>
    [Fact]
    public void WorldEdgeEatsTheOutermostPair() {
        Do("key", "click 11", "click TowerBase", "wait 30");
        Assert.Equal(18, Manager.GetAllBlocks().Count);
        Assert.Equal(new[] { -12f, 12f }, Named("Doom(Clone)").Select(d => d.position.x).OrderBy(x => x));
        Until(() => Manager.GetAvailableBlocks() == 8);
        Assert.DoesNotContain(Manager.GetAllBlocks(), b => Math.Abs(b.transform.position.x) == 11);
        Assert.Contains(Named("Explosion(Clone)"), e => e.position.x == 11);
    }

    /// <summary>
    /// With the right side's gun and mine demolished, enemies take that side and the game ends; the
    /// build menu opened at -5 is closed. GameLost loads between 3.9 and 4.1 seconds later.
    /// </summary>
    [Fact]
    public void SideWithoutBuildableBlocksLosesTheGame() {
        Do("key", "click 9", "click Destroy", "click 3", "click Destroy", "click -5");
        Until(() => Manager.gameState == GameManager.GameState.GameOver);
        Assert.False(Manager.buildMenu.activeSelf);
        Do("wait 3.9");
        Assert.Equal("Level", Host.Scene);
        Do("wait 0.2");
        Assert.Equal("GameLost", Host.Scene);
    }

    /// <summary>
    /// Each end screen has its own GameManager: a key there leaves it in the Menu state, and
    /// LoadLevel returns to Level after one frame.
    /// </summary>
    [Fact]
    public void EndScreensLeadBackToTheLevel() {
        Do("key");
        Load("GameWon");
        Assert.Equal(0.07f, Time.timeScale);
        Do("key");
        Assert.Equal(GameManager.GameState.Menu, Manager.gameState);
        Load("GameLost");
        Object.FindObjectOfType<MiscEventHandling>().LoadLevel();
        Host.Frame();
        Assert.Equal("Level", Host.Scene);
    }

    /// <summary>
    /// Moving the mouse from (0,0) to (400,600) pans x from -11 to 0 and z from -9 to -9.2, and
    /// widens the view from 80 to 110. A quaternion x of -sin(2.5°) is half of a 5° tilt downward.
    /// </summary>
    [Fact]
    public void MousePansZoomsAndTiltsTheCamera() {
        Transform camera = Object.FindObjectOfType<Camera>().transform;
        Do("mouse 0 0");
        Assert.Equal((-11, -9, 80), (camera.position.x, camera.position.z, camera.GetComponent<Camera>().fieldOfView));
        Assert.Equal(0, camera.localRotation.x);
        Do("mouse 400 600");
        Assert.Equal(0, camera.position.x, 3);
        Assert.Equal(-9.2f, camera.position.z, 3);
        Assert.Equal(110, camera.GetComponent<Camera>().fieldOfView, 3);
        Assert.Equal(-MathF.Sin(2.5f * MathF.PI / 180), camera.localRotation.x, 4);
    }
}
