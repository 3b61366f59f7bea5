using System;
using System.IO;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.User;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Data;
using Entitas;
using GameSparks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class BackendTests
{

    [Fact]
    public void ALostConnectionShowsTheErrorAndAFoundOneStartsASession()
    {
        MainSceneStart game = TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        // Requiring a client version above the game's makes the update_version panel open once a
        // session starts, as the last asserts show.
        GameSparksServer.RequiredClientVersion = "2.0.0";

        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Frames(3, 0.3f);
        Assert.True(gui.IsPanelOpen("connection_error"));
        Assert.False(ConnectionManager.IsConnected());

        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Frames(6, 0.3f);
        Assert.False(gui.IsPanelOpen("connection_error"));
        Assert.True(ConnectionManager.IsConnected());
        Assert.Equal("game", gui.CurrentState);
        // On connecting, the saved time equals the server time, and that time lies within five
        // seconds of the current Unix time in seconds.
        Assert.Equal(ConnectionManager.GetTime(), game.persistenceManager.SavedTime);
        Assert.True(Math.Abs(ConnectionManager.GetTime() - (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds) < 5);
        Assert.True(gui.IsPanelOpen("update_version"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "player.json")));
    }

    [Fact]
    public void ChatLoadsTheHistoryAndSendsValidMessages()
    {
        TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        UIDataContext context = UIDataContext.instance;
        GameSparksServer.Chat.Add(new GameSparksServer.ChatEntry { who = "Bartholomew_the_Bold", message = "second", when = 2000 });
        GameSparksServer.Chat.Add(new GameSparksServer.ChatEntry { who = "eve", message = "<b>spam</b>", when = 1500 });
        // The entries are added newest first, so the list must come back sorted by time.
        GameSparksServer.Chat.Add(new GameSparksServer.ChatEntry { who = "ann", message = "first", when = 1000 });

        Click("top_bar", "chat");
        Frames(1, 0.3f);
        // Only two items are listed, because eve's message with markup is left out; item 0 is the
        // oldest, and item 1 has its sender cut to ten characters.
        Assert.Equal("game.ui.chat.items_list.0,game.ui.chat.items_list.1", context.GetValue<string>("game.ui.chat.items"));
        Assert.Equal("first", context.GetValue<string>("game.ui.chat.items_list.0.message"));
        Assert.Equal("Bartholome", context.GetValue<string>("game.ui.chat.items_list.1.who"));

        InputField input = gui.GetPanelView("chat_popup").GetView<GramGUIRectView>("inputField").GetComponent<InputField>();
        // The message is 206 characters long; the stored copy at Chat[3] is cut to 150.
        input.text = "hello " + new string('!', 200);
        Click("chat_popup", "send");
        Assert.Equal(150, GameSparksServer.Chat[3].message.Length);
        Assert.True(context.GetValue<bool>("game.ui.chat.new_items"));
        Assert.Equal(3, context.GetValue<string>("game.ui.chat.items").Split(',').Length);
        Assert.Equal("", input.text);

        // A rejected message is not sent: the field shows the error instead, and the chat still
        // holds four entries.
        input.text = "{bad}";
        Click("chat_popup", "send");
        Assert.Equal("Invalid characters", input.text);
        Assert.Equal(4, GameSparksServer.Chat.Count);

        Click("chat_popup", "leaderboard");
        Assert.False(gui.IsPanelOpen("chat_popup"));
        Assert.True(gui.IsPanelOpen("leaderboard_popup"));
    }

    [Fact]
    public void DestroyingAnEmptyKnightHutReportsItsKnightHealed()
    {
        MainSceneStart game = TestGame.Start();
        // The start layout holds an empty knight hut at (4,3); tapping it selects it, and trashing
        // it empties the cell.
        Assert.Equal(GameObjectType.EMPTY_KNIGHT_HUT, game.gridController.GetCell(4, 3).GetOccupant().gameObject.type);

        Tap(4, 3);
        Click("top_bar", "trashSelectionPopup");
        Assert.Null(game.gridController.GetCell(4, 3).GetOccupant());
        Frames(1, 0.3f);

        // One frame later the server lists knight_1 as healed for this device's player id.
        Assert.Contains("knight_1", GameSparksServer.HealedKnights[GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID()]);
    }

    [Fact]
    public void SettingsShowTheIdsAndToggleTheSound()
    {
        TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        AudioService audio = TestGame.Service<AudioService>();
        UIDataContext context = UIDataContext.instance;
        // The mute states are read first, because the asserts after the two clicks compare against
        // whatever the states were at the start.
        bool muted = audio.IsMuted(), musicMuted = audio.IsMusicMuted();

        Click("top_bar", "settings");
        Assert.True(gui.IsPanelOpen("settings_popup"));
        Assert.Equal("GS " + GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID(), context.GetValue<string>("game.ui.settings.gsId"));
        Assert.Equal("SGR " + TestGame.Service<IUserService>().GetUserID(), context.GetValue<string>("game.ui.settings.sgId"));
        Click("settings_popup", "sfx_on");
        Click("settings_popup", "music_off");
        Assert.Equal(!muted, context.GetValue<bool>("game.ui.settings.sfx"));
        Assert.Equal(!musicMuted, audio.IsMusicMuted());
        Click("settings_popup", "privacy");
        Assert.True(gui.IsPanelOpen("privacy_settings"));
        Click("privacy_settings", "close");
        Assert.False(gui.IsPanelOpen("privacy_settings"));
        Click("settings_popup", "ok");
        Assert.False(gui.IsPanelOpen("settings_popup"));
        Click("top_bar", "attack");
        // After attack and nine frames the battle's region_hud is up, and its own settings button
        // opens the same popup.
        Frames(9, 0.3f);
        Click("region_hud", "settings");
        Assert.True(gui.IsPanelOpen("settings_popup"));
    }
}
