/*
 * Covers how the game starts: the loader's timed scene switch, main scene systems driving a tween,
 * the core app context, data bindings reacting to UI data context keys, and explanation panels
 * closing together. Bound prepares binding components on inactive objects so their contextPath is
 * set before they wake, and the bindings test then activates them all at once.
 */
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.DataBinding.UnityComponents;
using Entitas;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheLoaderWaitsThenLoadsTheMainSceneWhoseSystemsRunEachFrame()
    {
        TestGame.Start();
        Assert.Equal("v1.0.0", UIDataContext.instance.GetValue<string>("game.ui.version"));
        List<int> loaded = new List<int>();
        UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded.Add(scene.buildIndex);
        // Records scene loads by build index; the handler is removed before the assertion so later
        // loads are not counted.
        SceneManager.sceneLoaded += onLoaded;
        GameObject loadingRoot = new GameObject("LoadingRoot");
        new GameObject("Loader").AddComponent<Loader>().loadingSceneRoot = loadingRoot;

        EngineHost.Step(0.1f);
        EngineHost.Step(1.9f);
        // Two seconds in, the loading root is still shown. It is hidden by 2.2 seconds, and one
        // more step brings exactly one load, of scene 1.
        Assert.True(loadingRoot.activeSelf);
        EngineHost.Step(0.2f);
        Assert.False(loadingRoot.activeSelf);
        EngineHost.Step(0.1f);
        SceneManager.sceneLoaded -= onLoaded;
        Assert.Equal(new[] { 1 }, loaded);

        MainSceneStart game = TestGame.Start();
        Entity keep = game.worldController.GetEntityOfType(BrataRen.MergeKingdom.Data.GameObjectType.KEEP, false);
        Assert.Same(keep, game.gridController.GetCell(2, 2).GetOccupant());
        // Moves the keep one unit in half a second; the two steps add up to 0.55 seconds, so the
        // tween has ended and no longer marks the entity dirty.
        keep.MoveToPosition(keep.GetPosition() + new Vector3(1f, 0f, 0f), 0.5f, Easing.Functions.Linear);
        EngineHost.Step(0.25f);
        EngineHost.Step(0.3f);
        Assert.False(keep.isDirtyTween);
    }

    [Fact]
    public void TheAppFrameworkRecordsTheCoreAppContext()
    {
        TestGame.Start();
        IDictionary<string, object> context = ContextBuilder.GetContext("ctx/coreapp");

        Assert.Equal("mergekingdom", context["ggappid"]);
        Assert.Equal("android", context["platformstr"]);
        Assert.Equal(GGMode.PRODUCTION, context["apprunmode"]);
        Assert.Equal("1.0.0", context["bundleversion"]);
    }

    /// <summary>
    /// Objects made by Bound, switched on together once every binding is configured.
    /// </summary>
    static readonly List<GameObject> bindings = new List<GameObject>();

    /// <summary>
    /// A binding set up before it wakes, as Unity sets a scene object's fields before Awake.
    /// </summary>
    static T Bound<T>(GameObject go, string key) where T : MonoBehaviour
    {
        // AddComponent on an inactive object defers Awake until the object is activated, so the
        // contextPath set by reflection below is in place when the binding wakes.
        go.SetActive(false);
        T binding = go.AddComponent<T>();
        // Throws if T has no public instance field named contextPath, because GetField then
        // returns null.
        typeof(T).GetField("contextPath").SetValue(binding, key);
        bindings.Add(go);
        return binding;
    }

    [Fact]
    public void BindingsChangeTheirObjectsWithTheirKey()
    {
        UIDataContext context = UIDataContext.instance;
        GameObject buttonObject = new GameObject("Button");
        Button button = buttonObject.AddComponent<Button>();
        GameObject lockIcon = new GameObject("Lock");
        lockIcon.transform.SetParent(buttonObject.transform, false);
        lockIcon.SetActive(false);
        Bound<ButtonStateBinding>(buttonObject, "t.button").buttonStates = new List<State>
        {
            new State { stateId = "ready", isInteractable = true },
            new State { stateId = "locked", enabledState = new List<GameObject> { lockIcon } }
        };
        GameObject toggleButton = new GameObject("ToggleButton");
        Button other = toggleButton.AddComponent<Button>();
        Bound<ButtonToggleBinding>(toggleButton, "t.enabled");
        GameObject shown = new GameObject("Shown");
        GameObjectToggleBinding toggle = Bound<GameObjectToggleBinding>(new GameObject("Toggle"), "t.toggle");
        toggle.sceneObject = shown;
        // With invert set, a true value hides the scene object.
        toggle.invert = true;
        GameObject panelA = new GameObject("A"), panelB = new GameObject("B");
        Bound<GameObjectStateBinding>(new GameObject("States"), "t.state").states = new[]
        {
            new GameObjectState { state = "a", enable = new[] { panelA } },
            new GameObjectState { state = "b", enable = new[] { panelB } }
        };
        GameObject greyRoot = new GameObject("Grey");
        Image image = greyRoot.AddComponent<Image>();
        GreyScaleObjectToggleBinding grey = Bound<GreyScaleObjectToggleBinding>(greyRoot, "t.grey");
        grey.greyscaleStates = new List<string> { "locked" };
        grey.normalStates = new List<string> { "open" };
        // Set before activation so the state binding starts from a and shows panelA.
        context.SetValue("t.state", "a");
        bindings.ForEach(go => go.SetActive(true));
        EngineHost.Step(0.1f);
        Assert.True(panelA.activeSelf);
        Assert.False(panelB.activeSelf);

        context.SetValue("t.button", "locked");
        context.SetValue("t.enabled", false);
        context.SetValue("t.toggle", true);
        context.SetValue("t.state", "b");
        context.SetValue("t.grey", "locked");
        // No frame is stepped after the changes, so each binding must apply its new value during
        // SetValue.
        Assert.False(button.interactable);
        Assert.True(lockIcon.activeSelf);
        Assert.False(other.interactable);
        Assert.False(shown.activeSelf);
        Assert.False(panelA.activeSelf);
        Assert.True(panelB.activeSelf);
        // A value in greyscaleStates puts the greyscale material on the image, and a value in
        // normalStates restores the default UI material.
        Assert.Equal("Material/Greyscale", image.material.name);

        context.SetValue("t.button", "ready");
        context.SetValue("t.grey", "open");
        Assert.True(button.interactable);
        Assert.False(lockIcon.activeSelf);
        Assert.Equal("UI/Default", image.material.name);
    }

    [Fact]
    public void ExplanationPanelsCloseFromTheirCloseButtons()
    {
        TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        gui.OpenPanelView("gear_explalation");
        gui.OpenPanelView("gear_equip_explanation");
        gui.GetPanelView("gear_equip_explanation").GetView<GramGUIButtonView>("close").button.onClick.Invoke();
        // Closing the equip explanation also closes the gear explanation opened before it.
        Assert.False(gui.IsPanelOpen("gear_explalation"));
        Assert.False(gui.IsPanelOpen("gear_equip_explanation"));

        TutorialSystem.Begin(new[] { "move_next" });
        gui.OpenPanelView("pedestal_explanation");
        gui.GetPanelView("pedestal_explanation").GetView<GramGUIButtonView>("close").button.onClick.Invoke();
        Assert.False(gui.IsPanelOpen("pedestal_explanation"));
        // Closing the pedestal explanation ends the move_next tutorial.
        Assert.False(TutorialSystem.IsTutorialActive());
    }
}
