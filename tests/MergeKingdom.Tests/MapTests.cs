/*
 * Tests the grid built from map 1: path finding across living land, the tween that walks an entity
 * to its target cell, and a cell view's highlight stack and tile state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.IsoMath;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Managers;
using BrataRen.MergeKingdom.Pathfinding;
using BrataRen.MergeKingdom.Rendering;
using Entitas;
using UnityEngine;
using Xunit;

public class MapTests
{
    static GridController NewGrid()
    {
        // Builds the grid directly from the tiled map data, without starting the game.
        return new GridController(new TiledDataManager().GetMap(1));
    }

    [Fact]
    public void PathsRunOverLivingLandOnly()
    {
        GridController grid = NewGrid();
        PathFinderController pathFinder = new PathFinderController(grid);
        pathFinder.Initialize();

        IntVector2[] path = pathFinder.GetPath(new IntVector2(0, 1), new IntVector2(2, 0));
        Assert.Equal(3, path.Length);
        Assert.Equal(new IntVector2(2, 0), path[2]);
        Assert.All(path, p => Assert.False(grid.GetCell(p.x, p.y).IsVoidCell() || grid.GetCell(p.x, p.y).IsDead()));

        // A target with no route over living land gives null rather than an empty path.
        Assert.Null(pathFinder.GetPath(new IntVector2(0, 1), new IntVector2(5, 0)));
    }

    [Fact]
    public void EntitiesTweenToTheirTargetCell()
    {
        MainSceneStart game = TestGame.Start();
        GridController grid = game.gridController;
        IsoTransform iso = TestGame.Service<IsoTransform>();
        WorldController world = game.worldController;
        GameObject view = new GameObject("knight");
        Animator animator = view.AddComponent<Animator>();
        Cell target = grid.GetCell(0, 3);
        Entity knight = Pools.sharedInstance.game.CreateEntity()
            .AddView(view, new List<SpriteRenderer>())
            .AddPosition(Vector3.zero)
            .AddTween(Vector3.zero, Vector3.zero, Easing.Functions.Linear, false, 0f, 0f)
            .AddPathFinder(target, Vector3.zero)
            .AddKnight("hut", 1, null, 2f);
        // SetPosition puts the knight on the centre of cell (0, 1), which is the tween's start.
        knight.SetPosition(iso.CartToIsoCenter(0, 1));

        knight.TweenToTarget(world, new Vector3(0f, 0.5f, 0f));
        knight.UpdateOrientation();
        Assert.True(animator.GetBool("walk"));
        Assert.Equal(1f, view.transform.localScale.x);
        Vector3 start = iso.CartToIsoCenter(0, 1);
        Vector3 end = world.GetWorldPosOfCell(target) + new Vector3(0f, 0.5f, 0f);
        // The expected duration is the distance to the cell divided by the 2 passed to AddKnight.
        // The 0.5 lift is added to the end point but not to that distance.
        float duration = Vector3.Distance(start, world.GetWorldPosOfCell(target)) / 2f;
        EngineHost.Step(duration / 2f);
        // The tween is linear, so at half the duration the knight sits at the midpoint between
        // start and end.
        Assert.True(Vector3.Distance(knight.GetPosition(), start + (end - start) * 0.5f) < 0.001f);
        Assert.False(knight.HasReachedDestination());
        // A further full duration runs past the end, so the tween has certainly finished.
        EngineHost.Step(duration);

        Assert.True(knight.HasReachedDestination());
        Assert.False(knight.isDirtyTween);
        Assert.Equal(knight.GetPosition(), knight.position.position);
        knight.UpdateOrientation();
        // UpdateOrientation now mirrors the view on x, whereas before the move it left the scale
        // at 1.
        Assert.Equal(-1f, view.transform.localScale.x);
        knight.StopTween();
        Assert.False(animator.GetBool("walk"));
    }

    [Fact]
    public void ACellShowsItsFirstActiveHighlightAndItsTileState()
    {
        CellController cell = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/cell")).GetComponent<CellController>();
        EngineHost.Step(0.1f);
        Func<string, bool> shown = name => cell.transform.Find("Highlights").Find(name).gameObject.activeSelf;

        // Drag shows over Heal, and resetting Drag brings Heal back, so Reset removes only its own
        // type.
        cell.Highlight(HighlightType.Heal);
        Assert.True(shown("Heal"));
        cell.Highlight(HighlightType.Drag);
        Assert.True(shown("Drag"));
        Assert.False(shown("Heal"));
        cell.Reset(HighlightType.Drag);
        Assert.True(shown("Heal"));
        cell.Reset(HighlightType.Heal);
        Assert.False(shown("Heal"));

        cell.SetCellState("dead");
        Assert.Equal("tiles/dead", cell.tileSprite.sprite.name);
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to check the message for an unknown state, then restored in
        // finally so later tests keep their output.
        Console.SetOut(log);
        try
        {
            cell.SetCellState("burnt");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Cell state: burnt not found.", log.ToString());
        Assert.Equal("tiles/dead", cell.tileSprite.sprite.name);
    }
}
