/*
 * Manages the clouds that cover the map in zones tied to castle levels. Initialize shows each
 * visible cloud with a random idle animation phase and builds a row-by-column lookup of the
 * visible ones. Each time the player level changes, Execute attaches an unlock button to an anchor
 * cloud for each level from 0 up to the player level that still has clouds. It also attaches a
 * level number label for the next level. Pressing a button removes that level's clouds one at a
 * time in random order, each through a coroutine that animates the cloud, spawns a particle effect
 * and destroys the entity. The isRemoving list is shared by these paths, so clouds already being
 * removed are skipped by lookups and by repeated clears.
 */
using System;
using Entitas;
using UnityEngine;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.Framework.Tutorial;
using System.Collections.Generic;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.UI.Context;
using BrataRen.MergeKingdom.Managers;
using BrataRen.MergeKingdom.Rendering;

namespace BrataRen.MergeKingdom.Controllers
{
    public class CloudController : IInitializeSystem, IExecuteSystem, TapHandler, ITearDownSystem
    {
        DataProvider dataProvider;
        TiledDataManager tiledDataManager;
        ObjectFactory objectFactory;
        ContextUIController contextUIController;
        GameConfig gameConfig;
        /// <summary>
        /// Clouds whose removal has started; each one stays here until its entity is destroyed.
        /// </summary>
        private List<Entity> isRemoving = new List<Entity>();
        /// <summary>
        /// Set to -1 so that Execute refreshes the context UI on its first run.
        /// </summary>
        int lastPlayerLevel = -1;

        /// <summary>
        /// Indexed [row, col]; null until Initialize and after TearDown, and null in any cell whose
        /// cloud is hidden or removed.
        /// </summary>
        Entity[,] cloudCache = null;

        //Anti pattern, but should be fine for now
        const int showAdditionalTiers = 1;

        public CloudController(ContextUIController contextUIController)
        {
            this.contextUIController = contextUIController;
        }

        public void Initialize()
        {
            lastPlayerLevel = -1;

            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
            tiledDataManager = ServiceLocator.Instance.GetService<TiledDataManager>();
            gameConfig = dataProvider.GetGameConfig();

            var clouds = Pools.sharedInstance.game.GetGroup(GameMatcher.Cloud).GetEntities();
            foreach (var cloud in clouds)
            {
                // Hidden clouds are deactivated, and only active ones get the idle animation.
                cloud.viewObject.SetActive(cloud.cloud.isVisible);
                if (cloud.viewObject.activeSelf)
                {
                    // Starting each idle animation at a random normalized time keeps the visible
                    // clouds from moving in step.
                    cloud.viewObject.GetComponent<Animator>().Play( "cloud_idle", -1, UnityEngine.Random.Range(0f, 1f) );
                }
            }

            BuildCloudCache(clouds);
        }

        public void TearDown()
        {
            cloudCache = null;
            this.isRemoving.Clear();
        }

        private void BuildCloudCache(Entity[] clouds)
        {
            cloudCache = new Entity[PersistenceManager.MAP_ROWS, PersistenceManager.MAP_ROWS];
            foreach (var cloud in clouds)
            {
                // A hidden cloud is stored as null, so GetCloudEntityAt treats it as absent.
                cloudCache[cloud.cloud.row, cloud.cloud.col] = cloud.cloud.isVisible ? cloud : null;
            }
        }

        private void RemoveFromCloudCache(Entity cloud)
        {
            var c = cloudCache[cloud.cloud.row, cloud.cloud.col];
            if (c == null)
                return;
            cloudCache[cloud.cloud.row, cloud.cloud.col] = null;
        }

        public void Execute()
        {
            var playerLevel = dataProvider.GetPlayerLevel();
            if (playerLevel != lastPlayerLevel)
            {
                // The loop is inclusive: at player level 2, buttons go to levels 0, 1 and 2, and
                // reaching level 3 redoes all four.
                for (int i = 0; i <= playerLevel; ++i)
                {
                    UpdateCloudContextUIForLevel(i);
                }

                // With showAdditionalTiers at 1, this labels only playerLevel + 1; at player level
                // 2, the label on level 3's anchor reads "4".
                for (int i = playerLevel + 1; i < playerLevel + 1 + showAdditionalTiers; ++i)
                {
                    ShowCloudContenxtUIForUnlockLevel(i);
                }
            }

            lastPlayerLevel = playerLevel;
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            // Both tap methods report true only for a tapped entity that has a cloud component.
            return tapped != null && tapped.hasCloud;
        }

        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            return tapped != null && tapped.hasCloud;
        }

        private IntVector2 GetWorldPosForCloudUI(int castleLevel)
        {
            return tiledDataManager.FindCloudUIPosAtLayer(dataProvider.GetGameConfig().defaultLevelNum, 3, castleLevel);
        }

        public Entity GetCloudEntityAt(int row, int col)
        {
            // Returns null before Initialize, after TearDown, or when row or col reaches the map
            // size.
            if (cloudCache == null || row >= PersistenceManager.MAP_ROWS || col >= PersistenceManager.MAP_COLS)
                return null;
            return cloudCache[row, col];
        }

        private void ShowCloudContenxtUIForUnlockLevel(int castleLevel)
        {
            var cloudsAtLevel = GetAllCloudsForLevel(castleLevel);
            if (cloudsAtLevel.Count <= 0)
                return;

            var ui_pos = GetWorldPosForCloudUI(castleLevel);
            var cloudEntity = GetCloudEntityAt(ui_pos.x, ui_pos.y);
            if (cloudEntity == null)
                return;
            // Any context UI already on the anchor is cleared before the label is assigned, so a
            // label replaces a button on that cloud, and the reverse happens below.
            contextUIController.DisableContextUI(cloudEntity.transform);
            var label = contextUIController.AssignContextUI<TextContextUI>("cloudLevel", cloudEntity.transform);
            label.SetText((castleLevel + 1).ToString());
        }

        private void UpdateCloudContextUIForLevel(int castleLevel)
        {
            var cloudsAtLevel = GetAllCloudsForLevel(castleLevel);
            if (cloudsAtLevel.Count <= 0)
                return;

            var ui_pos = GetWorldPosForCloudUI(castleLevel);
            var cloudEntity = GetCloudEntityAt(ui_pos.x, ui_pos.y);
            if (cloudEntity != null)
            {
                contextUIController.DisableContextUI(cloudEntity.transform);
                var button = contextUIController.AssignContextUI<ButtonContextUI>("cloudUnlockButton", cloudEntity.transform);
                // castleLevel is passed as the callback's object argument and unboxed in
                // OnClearClouds.
                button.AddCallback(OnClearClouds, castleLevel, true);
            }
        }

        private void OnClearClouds(object objectCastleLevel, Transform anchor)
        {
            var castleLevel = (int)objectCastleLevel;
            var playerLevel = dataProvider.GetPlayerLevel();
            // The level is checked again when the button is pressed, so a button for a level above
            // the player's does nothing.
            if (castleLevel <= playerLevel)
            {
                contextUIController.DisableContextUI(anchor);
                ClearAllCloudsAtLevel(castleLevel);

                // Tracked as castleLevel + 1, the same numbering that the level labels show.
                GameTracker.TrackCloudZoneUnlock(castleLevel + 1);

                var tutorialEvents = dataProvider.GetData<TutorialEvents> ("tutorial_events");
                TutorialSystem.Notify (tutorialEvents.unlockCloud);
            }
        }

        private List<Entity> GetAllCloudsForLevel(int castleLevel)
        {
            var clouds = new List<Entity>();
            var cloudEntities = Pools.sharedInstance.game.GetGroup(GameMatcher.Cloud).GetEntities();
            foreach (var cloudEntity in cloudEntities)
            {
                // Clouds in isRemoving are left out, so once every cloud of a level is being
                // removed, both update methods return early for that level.
                if (!isRemoving.Contains(cloudEntity) && cloudEntity.cloud.castleLevel == castleLevel)
                {
                    clouds.Add(cloudEntity);
                }
            }
            return clouds;
        }

        private void ClearAllCloudsAtLevel(int castleLevel)
        {
            // This selection does not look at isRemoving; the check inside the loop skips clouds
            // already being removed.
            var cloudEntities = new List<Entity>(System.Array.FindAll(Pools.sharedInstance.game.GetGroup(GameMatcher.Cloud).GetEntities(), o => o.cloud.castleLevel == castleLevel));

            // Spreads the removal starts over cloudClearTime: with a cloudClearTime of 4 and 4
            // clouds, removals begin at delays 0, 1, 2 and 3.
            var timeInterval = gameConfig.cloudClearTime / cloudEntities.Count;
            float delay = 0;

            while(cloudEntities.Count > 0)
            {
                // A random pick on each pass gives a random removal order; each picked cloud
                // leaves the list, so the loop runs once per cloud.
                var cloud = cloudEntities[UnityEngine.Random.Range(0, cloudEntities.Count)];
                cloudEntities.Remove(cloud);
                if (cloud != null && cloud.hasCloud && !isRemoving.Contains(cloud))
                {
                    // The cloud is listed and hidden at once, so it counts as removed before its
                    // animation has run.
                    isRemoving.Add(cloud);
                    cloud.cloud.isVisible = false;
                    SceneAttachment.AttachCoroutine(StartRemoveCloud(delay, cloud));
                    // Skipped clouds do not advance the delay.
                    delay += timeInterval;   
                }
            }
        }
            
        private System.Collections.IEnumerator StartRemoveCloud(float delay, Entity cloud)
        {
            yield return new WaitForSeconds(delay);
            var anim = cloud.transform.GetComponentInChildren<Animator>();
            anim.Play("cloud_remove", -1, 0);
            // Waits for the frame's end so that the animator's current state is the removal clip
            // when its length is read below.
            yield return new WaitForEndOfFrame();
            cloud.isDirtyCloud = true;
            var stateInfo = anim.GetCurrentAnimatorStateInfo(0);

            objectFactory.CreateParticleFX("cloudDisappear", cloud.transform.position);
            yield return new WaitForSeconds(stateInfo.length);
            // Cleanup runs only after the clip's length has passed; the entity is dropped from
            // isRemoving and from the cache before it is destroyed.
            isRemoving.Remove(cloud);
            RemoveFromCloudCache(cloud);
            objectFactory.DestroyGameEntity(cloud);
        }
    }
}
