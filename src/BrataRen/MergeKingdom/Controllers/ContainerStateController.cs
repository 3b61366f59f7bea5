/*
 * Swaps the prefab of each container object to match how full it is. Initialize runs this once for
 * every entity with an object container, and UpdateContainerView is public, so it can run again
 * for a single container. The states come from the object's data: each one has a threshold s and a
 * prefab p. The chosen prefab is reloaded under the grid object layer, keeping the entity's
 * position and refreshing the colour of its grid cell.
 */
using Entitas;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Rendering;
using BrataRen.MergeKingdom.Controllers.Grid;

namespace BrataRen.MergeKingdom.Controllers
{
    public class ContainerStateController: IInitializeSystem
    {
        DataProvider dataProvider;
        ObjectFactory objectFactory;
        public GridRenderController gridRenderController;
        GridController gridController;

        public ContainerStateController(GridRenderController gridRenderController, GridController gridController)
        {
            this.gridRenderController = gridRenderController;
            this.gridController = gridController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory> ();
        }

        public void Initialize()
        {
            SetupAllContainersView();
        }

        private void SetupAllContainersView()
        {
            var containers = Pools.sharedInstance.game.GetEntities(GameMatcher.ObjectContainer);
            foreach (var container in containers)
            {
                UpdateContainerView(container);
            }
        }

        public void UpdateContainerView(Entity container)
        {
            var objectData = dataProvider.GetObject(container.gameObject.id);
            // Objects with no container states keep their current prefab.
            if (objectData.containerStates != null && objectData.containerStates.Count > 0)
            {
                // The position is read before the reload and set back after it, so the swapped
                // view stays where the container was.
                var pos = container.GetPosition();
                SetContainerStatePrefab(container, objectData.containerStates);
                container.SetPosition(pos);
                if (container.hasGrid && container.grid.cell != null)
                {
                    gridRenderController.UpdateEntityColorOnCell (container.grid.cell);
                }
            }
        }

        private void SetContainerStatePrefab(Entity container, List<ContainerState> containerStates)
        {
            string graphics = string.Empty;

            foreach (var containerState in containerStates)
            {
                 // The last state in list order whose threshold s the count reaches wins: with
                 // thresholds of 0, 3 and 5 and a count of 4, the prefab for s = 3 is used.
                 if (container.objectContainer.currObjectCount >= containerState.s)
                 {
                     graphics = containerState.p;
                 }
            }

            // Marked dirty before the old prefab is unloaded and the new one loaded.
            container.isDirtyObject = true;
            objectFactory.UnloadPrefab(container);
            objectFactory.LoadPrefab(container, graphics, objectFactory.gridObjectLayerRoot, true);
        }
    }
}
