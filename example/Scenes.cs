// The host's part: builds the scenes "Level", "GameWon" and "GameLost" in code, as the engine's
// scene files would, with the example's own costs, health and speeds.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using TMPro;

/// <summary>
/// Fills Host.Scenes with one builder per scene name, which Host.Frame calls after it has cleared
/// the world. GameWon and GameLost hold only a MiscEventHandling object. BuildLevel wires a
/// GameManager to its HUD texts, build menu, prefabs and spawn list through its public fields.
/// Prefabs are marked with Host.Prefab, so they neither run nor are found until the game
/// instantiates them; scene objects such as the camera, Rocket and the menus start running in the
/// next frame.
/// </summary>
public static class Scenes {
    public static void Register() {
        Host.Scenes["Level"] = BuildLevel;
        Host.Scenes["GameWon"] = () => new GameObject("GameWon", typeof(MiscEventHandling));
        Host.Scenes["GameLost"] = () => new GameObject("GameLost", typeof(MiscEventHandling));
    }

    static void BuildLevel() {
        // The camera starts 4 up and 9 back from the origin; Show prints its x, z and field of
        // view.
        new GameObject("Camera", typeof(Camera), typeof(MousePanZoom)).transform.position = new Vector3(0, 4, -9);
        // Show finds this object by the name Rocket and reports when its director plays.
        new GameObject("Rocket", typeof(PlayableDirector));

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.introObjects = new GameObject("Intro");
        GameObject hud = manager.resourceMenu = new GameObject("ResourceMenu");
        manager.steelText = Text(hud, "Steel", Color.white);
        manager.oilText = Text(hud, "Oil", Color.white);
        manager.gasText = Text(hud, "Gas", Color.white);
        manager.rocketSteelText = Text(hud, "RocketSteel", Color.white);
        // Rocket oil and gas start grey, as do their icons below.
        manager.rocketOilText = Text(hud, "RocketOil", Color.grey);
        manager.rocketGasText = Text(hud, "RocketGas", Color.grey);
        manager.rocketBuildText = Text(hud, "RocketBuild", Color.white);
        manager.rocketOilIcon = Child(hud, "RocketOilIcon", typeof(RawImage)).GetComponent<RawImage>();
        manager.rocketGasIcon = Child(hud, "RocketGasIcon", typeof(RawImage)).GetComponent<RawImage>();
        manager.rocketOilIcon.color = manager.rocketGasIcon.color = Color.grey;
        manager.startEffects = new GameObject("StartEffects");
        manager.startEffects.SetActive(false);
        manager.siloEffects = new GameObject("SiloEffects");

        GameObject menu = manager.buildMenu = new GameObject("BuildMenu");
        // Each icon carries its tower type and its steel and oil costs: DblGun, for example, costs
        // 80 steel and 30 oil, and Destroy costs nothing.
        Icon(menu, "Destroy", BuildUI.TowerType.Destroy, 0, 0);
        Icon(menu, "Steel", BuildUI.TowerType.Steel, 50, 0);
        Icon(menu, "Oil", BuildUI.TowerType.Oil, 60, 0);
        Icon(menu, "TowerBase", BuildUI.TowerType.Base, 30, 10);
        Icon(menu, "Gun", BuildUI.TowerType.Gun1, 40, 10);
        Icon(menu, "DblGun", BuildUI.TowerType.Gun2, 80, 30);
        // The cost texts sit one level down, under Costs. FindRecursive reaches them there, while
        // Show's list of direct-child icons skips them.
        GameObject costs = Child(menu, "Costs");
        Child(costs, "SteelCosts", typeof(TextMeshProUGUI));
        Child(costs, "OilCosts", typeof(TextMeshProUGUI));
        // The menu starts hidden, so Show leaves it out and Point answers that no icon is shown
        // until a script activates it.
        menu.SetActive(false);

        // One explosion prefab serves both blocks and enemies.
        GameObject explosion = Prefab("Explosion", typeof(ParticleSystem));
        manager.buildBlock = Prefab("Block", typeof(Renderer), typeof(BlockManager));
        BlockManager block = manager.buildBlock.GetComponent<BlockManager>();
        block.materialNormal = new Material { name = "normal" };
        block.materialHover = new Material { name = "hover" };
        block.materialNonBuildable = new Material { name = "unbuildable" };
        manager.buildBlock.GetComponent<Renderer>().material = block.materialNormal;
        // Instantiate remaps references that point into the prefab's own hierarchy, so each block
        // clone's healthBar is its own slider. The explosion lies outside that hierarchy, so it
        // stays the shared prefab.
        block.healthBar = Child(manager.buildBlock, "HealthBar", typeof(Slider)).GetComponent<Slider>();
        block.healthBar.gameObject.SetActive(false);
        Child(manager.buildBlock, "Slime").SetActive(false);
        block.explosion = explosion;
        manager.fillBlock = Prefab("Fill");
        Child(manager.fillBlock, "Kerb").SetActive(false);
        manager.building = Prefab("Building");
        manager.doomEffect = Prefab("Doom", typeof(ParticleSystem));

        // Mine takes oil before steel: the steel mine yields 10 steel and no oil each time it
        // mines, and the oil mine yields 10 oil.
        manager.tower_steel = Mine("SteelMine", 0, 10);
        manager.tower_oil = Mine("OilMine", 10, 0);
        // The base is a platform for guns: with range 0 it shoots at nothing.
        manager.tower_base = Gun("TowerBase", 50, 1, 0);
        manager.tower_base.GetComponent<AttackTower>().range = 0;
        manager.tower_gun_1 = Gun("Gun", 20, 2, 1);
        manager.tower_gun_2 = Gun("DblGun", 30, 4, 2);

        GameObject enemy = Prefab("Enemy", typeof(Enemy));
        enemy.GetComponent<Enemy>().explosion = explosion;
        enemy.GetComponent<Enemy>().gasAmountOnKill = 50;
        enemy.GetComponent<Enemy>().moveSpeed = 0.5f;
        manager.level.spawnData = new[] {
            new SpawnData { enemy = enemy, side = BlockManager.Side.Left, interval = 8 },
            new SpawnData { enemy = enemy, side = BlockManager.Side.Right, interval = 8 },
        };
    }

    static GameObject Child(GameObject parent, string name, params Type[] components) {
        var child = new GameObject(name, components);
        // Setting parent keeps the world position. Every parent here sits at the origin, so its
        // children keep a local position of zero.
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Prefab(string name, params Type[] components) {
        var prefab = new GameObject(name, components);
        // A marked object gets no Start or Update and no Find sees it; its Instantiate clones are
        // not marked, so they do run.
        Host.Prefab(prefab);
        return prefab;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, Color color) {
        TextMeshProUGUI text = Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        text.color = color;
        return text;
    }

    static void Icon(GameObject menu, string name, BuildUI.TowerType type, int steelCosts, int oilCosts) {
        BuildUI icon = Child(menu, name, typeof(BuildUI)).GetComponent<BuildUI>();
        icon.towerType = type;
        icon.steelCosts = steelCosts;
        icon.oilCosts = oilCosts;
    }

    static GameObject Mine(string name, int oilAmount, int steelAmount) {
        GameObject prefab = Prefab(name, typeof(MineTower));
        MineTower mine = prefab.GetComponent<MineTower>();
        mine.health = mine.maxHealth = 20;
        mine.oilAmount = oilAmount;
        mine.steelAmount = steelAmount;
        return prefab;
    }

    /// An AttackTower with one child ParticleSystem as its gun fire per barrel.
    static GameObject Gun(string name, int health, int strength, int barrels) {
        GameObject prefab = Prefab(name, typeof(AttackTower));
        AttackTower gun = prefab.GetComponent<AttackTower>();
        gun.health = gun.maxHealth = health;
        gun.strength = strength;
        gun.rotateAnglePerSecond = 25f;
        // The barrel count picks the particle systems: 0 leaves both null, 1 sets gunFire, and 2
        // sets gunFire and gunFire2.
        if (barrels > 0) {
            gun.gunFire = Child(prefab, "GunFire", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }
        if (barrels > 1) {
            gun.gunFire2 = Child(prefab, "GunFire2", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }
        return prefab;
    }
}
