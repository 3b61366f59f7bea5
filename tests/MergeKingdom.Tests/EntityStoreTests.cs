/*
 * Exercises the Entitas entity store of the game pool: adding, replacing and removing components
 * along with their events, flag components, the exceptions thrown on misuse, retain counting,
 * groups that track matching entities, and blueprints. Every test takes its pool from NewGamePool,
 * so assertions on entity names and retain counts start from whatever state that pool is in.
 */
using System.Collections.Generic;
using BrataRen.MergeKingdom.Components;
using BrataRen.MergeKingdom.Data;
using Entitas;
using Entitas.Serialization.Blueprints;
using UnityEngine;
using Xunit;

public class EntityStoreTests
{
    /// <summary>
    /// Calls SetAllPools on the shared Pools and hands back its game pool; the Entity_0 name
    /// asserted below expects this pool to give its first entity the index 0.
    /// </summary>
    static Pool NewGamePool()
    {
        Pools.sharedInstance.SetAllPools();
        return Pools.sharedInstance.game;
    }

    [Fact]
    public void ComponentsAndFlagsChangeAndRaiseTheirEvents()
    {
        Entity entity = NewGamePool().CreateEntity();
        List<string> events = new List<string>();
        entity.OnComponentAdded += (e, i, c) => events.Add("added " + i);
        entity.OnComponentReplaced += (e, i, p, n) => events.Add("replaced " + i);
        entity.OnComponentRemoved += (e, i, c) => events.Add("removed " + i);

        entity.AddGameObject("keep", false, true, 7, 2, GameObjectType.KEEP, false);
        entity.ReplaceGameObject("keep", true, true, 7, 3, GameObjectType.KEEP, false);
        // Setting the flag twice raises only one added event, because the expected list holds a
        // single entry for index 4, so setting a flag that is already on changes nothing.
        entity.isDirtyObject = true;
        entity.isDirtyObject = true;

        Assert.Equal(3, entity.gameObject.level);
        Assert.True(entity.isDirtyObject);
        Assert.Equal("Entity_0(*1)(DirtyObject, GameObject)", entity.ToString());

        entity.isDirtyObject = false;
        entity.RemoveGameObject();
        Assert.False(entity.hasGameObject);
        // Index 15 is the GameObject component and index 4 is the DirtyObject flag, listed in the
        // order they were changed; turning the flag off counts as a removal.
        Assert.Equal(new[] { "added 15", "replaced 15", "added 4", "removed 4", "removed 15" }, events);
    }

    [Fact]
    public void MisuseThrowsTheEntityExceptions()
    {
        Pool pool = NewGamePool();
        Entity entity = pool.CreateEntity();
        entity.AddPosition(Vector3.zero);

        Assert.Throws<EntityAlreadyHasComponentException>(() => entity.AddPosition(Vector3.zero));
        Assert.Throws<EntityDoesNotHaveComponentException>(() => entity.RemoveGrid());
        Assert.Throws<EntityDoesNotHaveComponentException>(() => entity.GetComponent(GameComponentIds.Grid));
        // The pool already retains each entity it creates. That is why a second retain by the pool
        // throws, and why one more owner brings the count to 2.
        Assert.Throws<EntityIsAlreadyRetainedByOwnerException>(() => entity.Retain(pool));

        object owner = new object();
        entity.Retain(owner);
        Assert.Equal(2, entity.retainCount);
        entity.Release(owner);
        Assert.Throws<EntityIsNotRetainedByOwnerException>(() => entity.Release(owner));

        pool.DestroyEntity(entity);
        Assert.Throws<EntityIsNotEnabledException>(() => entity.AddGrid(null));
        Assert.Equal(0, entity.retainCount);
    }

    [Fact]
    public void GroupsFollowMatchingEntities()
    {
        Pool pool = NewGamePool();
        Entity knight = pool.CreateEntity().AddPosition(Vector3.zero);
        Group walkers = pool.GetGroup(Matcher.AllOf(GameMatcher.Position, GameMatcher.Knight));
        Assert.Empty(walkers.GetEntities());

        knight.AddKnight("hut", 1, null, 2f);
        // AllOf over the same indices in a different order returns the same cached group instance.
        Assert.Same(walkers, pool.GetGroup(Matcher.AllOf(GameMatcher.Knight, GameMatcher.Position)));
        Assert.Equal(new[] { knight }, pool.GetEntities(Matcher.AllOf(GameMatcher.Position, GameMatcher.Knight)));

        pool.DestroyEntity(knight);
        Assert.Empty(walkers.GetEntities());
        Assert.Empty(pool.GetEntities(GameMatcher.Position));
    }

    [Fact]
    public void ABlueprintPutsItsComponentsOnTheEntity()
    {
        Entity entity = NewGamePool().CreateEntity();
        Blueprint blueprint = new Blueprint
        {
            components = new[]
            {
                new ComponentBlueprint { index = GameComponentIds.Gear, members = new[] { new SerializableMember { name = "id", value = "sword" } } },
                new ComponentBlueprint { index = GameComponentIds.DungeonBoss }
            }
        };

        entity.ApplyBlueprint(blueprint);
        Assert.Equal("sword", entity.gear.id);
        Assert.True(entity.isDungeonBoss);
        // Without the replace argument, a second apply fails on the components already present;
        // passing true replaces them instead.
        Assert.Throws<EntityAlreadyHasComponentException>(() => entity.ApplyBlueprint(blueprint));
        entity.ApplyBlueprint(blueprint, true);
        Assert.Equal("sword", entity.gear.id);
    }
}
