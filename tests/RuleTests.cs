// The rules that play rests on, with the example's numbers.
using UnityEngine;
using Xunit;
using static PlayTests;

/// <summary>
/// The helpers come from PlayTests through using static, and each test again starts a new Program.
/// </summary>
public class RuleTests {
    public RuleTests() {
        Program.Start();
    }

    /// <summary>
    /// DblGun needs 30 oil against the 20 held, so stocks and modules stay as they were and the
    /// menu stays open.
    /// </summary>
    [Fact]
    public void TooExpensivePurchaseChangesNothing() {
        Do("key", "click 9");
        (int steel, int oil) = (Manager.steel, Manager.oil);
        Do("click DblGun");
        Assert.Equal((steel, oil), (Manager.steel, Manager.oil));
        Assert.Single(Block(9).GetModules());
        Assert.True(Manager.buildMenu.activeSelf);
    }

    /// <summary>
    /// With a target of 100, the rocket takes 100 of the 120 steel and leaves 20. A press during
    /// the building stage takes no oil.
    /// </summary>
    [Fact]
    public void RocketTakesWhatRemainsAndOnlyInOrder() {
        Manager.level.targetSteel = 100;
        Do("key", "rocket");
        Assert.Equal((100, 20), (Manager.rocketSteel, Manager.steel));
        Do("rocket");
        Assert.Equal((0, 20), (Manager.rocketOil, Manager.oil));
    }

    /// <summary>
    /// Rebuilding after demolition gives a block with the full 70 of 70 health. The first module is
    /// the new base at 0.5, so the old gun has not stayed behind.
    /// </summary>
    [Fact]
    public void DemolishedGunsLeaveTheBlock() {
        Do("key", "click 4", "click Oil", "wait 6", "click 5", "click TowerBase", "click 5", "click Gun",
            "click 5", "click Destroy", "click 5", "click TowerBase", "click 5", "click Gun");
        Assert.Equal((70, 70), (Block(5).healthBar.value, Block(5).healthBar.maxValue));
        Assert.Equal(0.5f, Block(5).GetModules()[0].transform.position.y);
    }

    /// <summary>
    /// DoHit is ignored once the state is GameOver, so the enemy's health stays the same.
    /// </summary>
    [Fact]
    public void HitsAfterTheGameAreIgnored() {
        Do("key", "wait 8");
        Enemy enemy = Object.FindObjectOfType<Enemy>();
        int health = enemy.health;
        Manager.gameState = GameManager.GameState.GameOver;
        enemy.DoHit(5);
        Assert.Equal(health, enemy.health);
    }

    /// <summary>
    /// Every right block is made unbuildable, yet the rocket press still launches, so the win is
    /// detected first.
    /// </summary>
    [Fact]
    public void WinningIsCheckedBeforeLosing() {
        Manager.level.targetSteel = 100;
        Manager.level.targetOil = 20;
        Manager.level.targetGas = 0;
        Do("key", "rocket", "wait 7");
        Manager.GetAllBlocks().FindAll(b => b.side == BlockManager.Side.Right).ForEach(b => b.SetBuildable(false));
        Do("rocket");
        Assert.True(Manager.startEffects.activeSelf);
    }

    /// <summary>
    /// The menu notices its block turning unbuildable on the next frame.
    /// </summary>
    [Fact]
    public void MenuClosesWhenItsBlockIsOccupied() {
        Do("key", "click 11");
        Block(11).SetBuildable(false);
        Host.Frame();
        Assert.False(Manager.buildMenu.activeSelf);
    }
}
