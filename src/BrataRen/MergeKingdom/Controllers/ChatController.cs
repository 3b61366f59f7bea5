/*
 * Keeps a list of chat messages and publishes it to UIDataContext under the "game.ui.chat" keys
 * for the chat popup. Team chat messages pushed by GameSparks are appended as they arrive, with
 * the sender cut to 10 characters and a local hour:minute stamp, and they raise the new-items
 * flag. Opening the popup clears that flag and replaces the whole list with the server's global
 * chat history, which is filtered, re-timed and sorted. Typed text is held in message, capped at
 * 150 characters, and sent through RemoteMessageController when the send button is pressed. The
 * other buttons close this popup before opening the leaderboard, inbox or team combat log panel.
 */
using System;
using Entitas;
using UnityEngine;
using BrataRen.Framework;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.Framework.Services.GameBackend;
using System.Collections.Generic;
using Newtonsoft.Json;
using BrataRen.MergeKingdom.Data;
using UnityEngine.UI;
using GameSparks.Core;

namespace BrataRen.MergeKingdom.Controllers
{
    public class ChatMessageData
    {
        /// <summary>
        /// Sender name, cut to at most 10 characters before it is shown.
        /// </summary>
        public string who;
        public string message;
        /// <summary>
        /// Sort key for the history list; LoadChatHistory reads it as milliseconds since 1970 and
        /// shifts it before formatting.
        /// </summary>
        public double when;
        /// <summary>
        /// Display stamp made of the hour without padding and a two-digit minute, for example 9:05.
        /// </summary>
        public string time;
    }

    public class ChatData
    {
        public List<ChatMessageData> messages = new List<ChatMessageData>();
    }

    public class ChatController : IGramGUIController
    {
        List<ChatMessageData> chatMessages = new List<ChatMessageData>();
        GramGUI gramGUI;

        //GUI
        GramGUIPanelView panelView;

        PersistenceManager persistenceManager;

        private string message;

        public ChatController(PersistenceManager persistenceManager)
        {
            this.persistenceManager = persistenceManager;

            this.gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            // Subscribes to the static GameSparks listener, so messages are received and stored
            // whether or not the popup is open.
            GameSparks.Api.Messages.TeamChatMessage.Listener += OnReceivedTeamChatMessage;

            this.panelView = gramGUI.GetPanelView("chat_popup");
            panelView.AssignController(this);
            panelView.GetView<GramGUIButtonView>("b_close").AddListener(ClosePanel);
            panelView.GetView<GramGUIButtonView>("chat").AddListener(ClosePanel);
            panelView.GetView<GramGUIButtonView>("leaderboard").AddListener(OpenLeaderboardPanel);
            panelView.GetView<GramGUIButtonView>("combat").AddListener(OpenCombatLog);
            panelView.GetView<GramGUIButtonView>("send").AddListener(SendMessage);
            panelView.GetView<GramGUIButtonView>("team_combat_log").AddListener(OpenTeamCombatLog);

            panelView.GetView<GramGUIRectView>("inputField").GetComponent<InputField>().onValueChanged.AddListener(SetMessage);
        }

        private void OnReceivedTeamChatMessage(GameSparks.Api.Messages.TeamChatMessage data)
        {
            var chatMessage = new ChatMessageData();
            chatMessage.who = data.Who;

            //NOTE: Truncate chat messages to 10 characters length.
            if (chatMessage.who.Length > 10)
            {
                chatMessage.who = chatMessage.who.Substring(0, 10);
            }

            chatMessage.message = data.Message;

            var t = DateTime.Now;
            string h = String.Empty;
            // Example: at 9:05 local time the two formats give "9:" and "05", so time reads
            // "9:05".
            h += String.Format("{0:D1}:", t.Hour);
            h += String.Format("{0:D2}", t.Minute);
            chatMessage.time = h;
            chatMessage.when = DateTime.UtcNow.Ticks;

            // Keeps the live list at 50 entries: when a 51st message arrives, the oldest one at
            // index 0 is dropped first.
            if (chatMessages.Count >= 50)
            {
                chatMessages.RemoveAt(0);
            }

            chatMessages.Add(chatMessage);

            // Raises the new-items flag; OnAppear and OnDisappear clear it.
            UIDataContext.instance.SetValue("game.ui.chat.new_items", true);
            DisplayChat();
        }

        private void ClosePanel()
        {
            gramGUI.ClosePanelView("chat_popup");
        }

        private void OpenLeaderboardPanel()
        {
            ClosePanel();

            gramGUI.OpenPanelView("leaderboard_popup", false);
        }

        private void OpenCombatLog()
        {
            ClosePanel();

            gramGUI.OpenPanelView("inbox_popup", false);
        }

        public void OpenTeamCombatLog()
        {
            ClosePanel();

            gramGUI.OpenPanelView("team_combat_log", false);
        }

        #region IGramGUIController implementation

        public void OnRefresh()
        {
            
        }

        public void OnAppear()
        {
            UIDataContext.instance.SetValue("game.ui.chat.new_items", false);

            // History is requested on every appearance, and the reply replaces the list, including
            // messages received live before it.
            LoadChatHistory();
        }

        public void OnDisappear()
        {
            UIDataContext.instance.SetValue("game.ui.chat.new_items", false);
        }

        #endregion

        private void DisplayChat()
        {
            var items = UIDataContext.LoadObjectListIntoContext(chatMessages.ConvertAll(item => item as object), "game.ui.chat.items_list");
            UIDataContext.instance.SetValue("game.ui.chat.items", items);
        }

        private void SetMessage(string message)
        {
            this.message = message;
            // Example: a 200-character entry is stored as its first 150 characters.
            if (this.message.Length > 150)
            {
                this.message = this.message.Substring(0, 150); // truncate string if it's beyond the limit
            }
        }

        private void SendMessage()
        {
            if (!string.IsNullOrEmpty(message))
            {
                if (MergeKingdomUtils.ContainsInvalidCharacter(this.message))
                {
                    // Writing the field's text raises onValueChanged, which calls SetMessage with
                    // the error text; the next line then clears message, so the error text is
                    // never sent.
                    panelView.GetView<GramGUIRectView>("inputField").GetComponent<InputField>().text = "Invalid characters";
                    this.message = string.Empty;
                }
                else
                {
                    // Copied into a local so the success log still shows the sent text after
                    // message is cleared below.
                    string sentMessage = this.message;
                    RemoteMessageController.SendGlobalChatMessage(sentMessage, /*OnRespond*/ (GSData data) => 
                        {
                            Debug.Log("Send chat message success " + sentMessage);
                        },
                        /*OnFail*/ (GameBackendServiceException exception) => 
                        {
                            Debug.Log("Send chat message fail: " + exception.Message);
                        } 
                    );

                    this.message = string.Empty;
                    // Clearing the field also raises onValueChanged, which calls SetMessage with
                    // an empty string.
                    panelView.GetView<GramGUIRectView>("inputField").GetComponent<InputField>().text = string.Empty;
                }
            }
        }

        private List<ChatMessageData> FilterChatMessages(List<ChatMessageData> chatMessageData)
        {
            int index = chatMessageData.Count;

            // Walks from the end so that RemoveAt does not shift entries not yet visited; the list
            // passed in is changed in place and returned.
            while (index-- > 0)
            {
                ChatMessageData chatMessage = chatMessageData[index];
                if (MergeKingdomUtils.ContainsInvalidCharacter(chatMessage.message) || MergeKingdomUtils.ContainsInvalidCharacter(chatMessage.who))
                {
                    chatMessageData.RemoveAt(index);
                }
            }
            return chatMessageData;
        }

        private void LoadChatHistory()
        {
            RemoteMessageController.GetGlobalChatHistory(OnResponse: (GSData gsData) => 
            {
                // The history replaces chatMessages entirely; a reply with no messages field
                // yields null, which is turned into an empty list.
                this.chatMessages = JsonConvert.DeserializeObject<ChatData>(gsData.JSON).messages;
                if (chatMessages == null)
                    chatMessages = new List<ChatMessageData>();

                chatMessages = FilterChatMessages(chatMessages);

                foreach (var chatMessage in chatMessages)
                {
                    //Truncate chat messages to 10 characters length.
                    if (chatMessage.who.Length > 10)
                    {
                        chatMessage.who = chatMessage.who.Substring(0, 10);
                    }

                    // add delta time by checking server current time.
                    double localTimeConvert = Math.Round((DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds);
                    double deltaTime = localTimeConvert - persistenceManager.SavedTime * 1000;
                    chatMessage.when += deltaTime;
                    var timeConverted = new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(chatMessage.when);
                    string hour = String.Empty;
                    hour += String.Format("{0:D1}:", timeConverted.Hour);
                    hour += String.Format("{0:D2}", timeConverted.Minute);
                    chatMessage.time = hour;
                }

                //sort by when
                chatMessages.Sort((c1, c2) => c1.when.CompareTo(c2.when));

                string myPlayerID = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();
                // Recorded with MultiplayerTracker on each successful history load.
                MultiplayerTracker.Chat(myPlayerID, "global");

                DisplayChat();
            },
                OnFail: (GameBackendServiceException exception) => 
            {
                Debug.LogError(exception.Message);
            }
            );
        }
    }
}
