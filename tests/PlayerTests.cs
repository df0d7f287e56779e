using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static PlayerMovement.PlayerState;

public class PlayerTests : DungeonTest
{
    //Puts an object against a body for one frame and gives back the direction from it to where they touch
    private static Vector3 Touch(Component thrown, Rigidbody body)
    {
        thrown.transform.position = body.transform.position + new Vector3(0, 0.5f, 0.5f);
        PlayerLoop.Frame();
        return (body.GetComponent<Collider>().ClosestPoint(thrown.transform.position) - thrown.transform.position).normalized;
    }

    private void HitEnemyThenPlayerThenGround(Object thrown, float enemyPush, float playerPush)
    {
        Assert.True(thrown.isInMotion);
        Vector3 direction = Touch(thrown, EnemyBone);
        Assert.Equal(EnemyAI.EnemyState.Ragdoll, EnemyState);
        Assert.Equal(direction * enemyPush, EnemyBone.velocity);
        direction = Touch(thrown, PlayerHips);
        Assert.Equal(Ragdoll, PlayerState);
        Assert.Equal(direction * playerPush, PlayerHips.velocity);
        thrown.transform.position = new Vector3(0, 0, -20);
        PlayerLoop.Frame();
        Assert.False(thrown.isInMotion);
    }

    [Fact]
    public void SmallObjectAtRestDoesNothingAndThrownKnocksOverTheEnemyAndAPlayerUntilItLands()
    {
        StartHost();
        SmallObject item = Scene.TestItem.GetComponent<SmallObject>();
        Touch(item, PlayerHips);
        Assert.Equal(Idle, PlayerState);
        item.ThrowObject();
        HitEnemyThenPlayerThenGround(item, 15, 5);
    }

    [Fact]
    public void ThrownLargeObjectKnocksOverTheEnemyAndAPlayerAndIsNoObstacleUntilItLands()
    {
        StartHost();
        LargeObject large = Scene.LargeObject.GetComponent<LargeObject>();
        large.ThrowObject();
        Assert.False(large.GetComponent<NavMeshObstacle>().enabled);
        HitEnemyThenPlayerThenGround(large, 30, 10);
        Assert.True(large.GetComponent<NavMeshObstacle>().enabled);
    }

    [Fact]
    public void InventoryTakesATestItemAndGivesItBack()
    {
        StartHost();
        Inventory inventory = Player.GetComponent<Inventory>();
        inventory.CmdAddItem(Scene.TestItem);
        GameObject prefab = Assert.Single(inventory.inventory);
        Assert.Equal("TestItem", prefab.name);
        Assert.False(Scene.TestItem);
        Assert.Same(prefab, inventory.GetCurrentSelectedObject());
        inventory.CmdRemoveFirstItem();
        Assert.Empty(inventory.inventory);
    }

    [Fact]
    public void InventoryKeepsOutUnknownItemsOthersThanSmallObjectsAndItemsPastItsSlots()
    {
        StartHost();
        Inventory inventory = Player.GetComponent<Inventory>();
        inventory.CmdRemoveFirstItem();
        Assert.Contains("RemoveFirstItem called but there is no items in inventory.", Log);
        Assert.Null(inventory.GetCurrentSelectedObject());
        inventory.CmdAddItem(Scene.LargeObject);
        Scene.TestItem.GetComponent<SmallObject>().IdentifierName = "Sword";
        inventory.CmdAddItem(Scene.TestItem);
        Assert.Contains("Error: inventory prefabs cannot identify name from TestItem", Log);
        Assert.Empty(inventory.inventory);
        Scene.TestItem.GetComponent<SmallObject>().IdentifierName = "TestItem";
        for (int slot = 0; slot < 4; slot++)
            inventory.CmdAddItem(GameObject.Instantiate(Scene.TestItem));
        inventory.CmdAddItem(Scene.TestItem);
        Assert.Contains("Inventory is full", Log);
        Assert.Equal(4, inventory.inventory.Count);
        Assert.True(Scene.TestItem && Scene.LargeObject);
    }

    [Fact]
    public void PlayerIsHurtKnockedDownAndGetsUpAfterTheKnockoutTime()
    {
        StartHost();
        Player.GetComponent<PlayerHealth>().TakeDamage(30);
        Assert.Equal(70, Player.GetComponent<PlayerHealth>().currentHealth);
        Player.GetComponent<PlayerRagdoll>().CmdEnableRagdoll();
        Assert.Equal(Ragdoll, PlayerState);
        Assert.False(PlayerHips.isKinematic);
        PlayerLoop.Run(4.9f);
        Assert.Equal(Ragdoll, PlayerState);
        PlayerLoop.Run(0.2f);
        Assert.Equal(Idle, PlayerState);
        Assert.True(PlayerHips.isKinematic);
    }

    [Fact]
    public void DeathIsNotUndoneByGettingUpOrByAKnock()
    {
        StartHost();
        Player.GetComponent<PlayerRagdoll>().CmdEnableRagdoll();
        Player.GetComponent<PlayerHealth>().TakeDamage(100);
        Assert.Equal(Death, PlayerState);
        PlayerLoop.Run(5.1f);
        Player.GetComponent<PlayerRagdoll>().CmdEnableRagdoll();
        Assert.Equal(Death, PlayerState);
        Assert.False(PlayerHips.isKinematic);
    }
}
