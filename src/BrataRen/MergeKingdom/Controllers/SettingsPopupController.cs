/*
 * Runs the settings popup. The constructor wires the sound-effect and music buttons to toggles on
 * AudioService, makes the close and ok buttons close the panel, and lets the top bar and the
 * region HUD open it. Each toggle, and every appearance, pushes the current mute flags into
 * UIDataContext keys. Two user ids are written to the UI with fixed prefixes, once at construction
 * and again each time the panel appears.
 */
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.User;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Controllers
{
    public class SettingsPopupController : IGramGUIController
    {
        private GramGUI gramGUI;
		private IUserService userService;
		private AudioService audioService;

		public SettingsPopupController()
        {
			audioService = ServiceLocator.Instance.GetService<AudioService>();
			gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            // AssignController ties this object to the "settings_popup" panel before any buttons
            // are wired.
            GramGUIPanelView view = gramGUI.GetPanelView("settings_popup");
            view.AssignController(this);
            // The on and off buttons of each pair call the same toggle, so either one flips the
            // current state rather than setting a fixed one.
            view.GetView<GramGUIButtonView>("sfx_on").button.onClick.AddListener(ToggleSoundFX);
            view.GetView<GramGUIButtonView>("sfx_off").button.onClick.AddListener(ToggleSoundFX);
            view.GetView<GramGUIButtonView>("music_on").button.onClick.AddListener(ToggleMusic);
            view.GetView<GramGUIButtonView>("music_off").button.onClick.AddListener(ToggleMusic);
            view.GetView<GramGUIButtonView>("close").button.onClick.AddListener(CloseSettingsPopup);
            view.GetView<GramGUIButtonView>("ok").button.onClick.AddListener(CloseSettingsPopup);
            view.GetView<GramGUIButtonView>("privacy").button.onClick.AddListener(OnClickPrivacy);
            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("settings").button.onClick.AddListener(OpenSettingsPopup);
            gramGUI.GetPanelView("region_hud").GetView<GramGUIButtonView>("settings").button.onClick.AddListener(OpenSettingsPopup);

            userService = ServiceLocator.Instance.GetService<IUserService>();
            // userService is resolved only here, just before PostUserIds needs it.
            PostUserIds();
        }

        /// <summary>
        /// One id comes from the backend utils and the other from IUserService; the prefixes "GS "
        /// and "SGR " tell them apart in the UI.
        /// </summary>
        public void PostUserIds()
        {
			string gsId = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();
			string sgId = userService.GetUserID();

            UIDataContext.instance.SetValue("game.ui.settings.gsId", "GS " + gsId);
            UIDataContext.instance.SetValue("game.ui.settings.sgId", "SGR " + sgId);
        }

        private void OnClickPrivacy()
        {
			MergeKingdomServices.GetGDPRClientService().ShowPrivacyPolicySettings();
        }

        private void OpenSettingsPopup()
        {
			gramGUI.OpenPanelView("settings_popup", true);
        }

        private void CloseSettingsPopup()
        {
            gramGUI.ClosePanelView("settings_popup");
        }

        /// <summary>
        /// The "sfx" key takes IsMuted and the "music" key takes IsMusicMuted, so both values show
        /// muted states.
        /// </summary>
        private void UpdateSettingsUI()
        {
			UIDataContext.instance.SetValue("game.ui.settings.music", audioService.IsMusicMuted());
			UIDataContext.instance.SetValue("game.ui.settings.sfx", audioService.IsMuted());
        }

        private void ToggleSoundFX()
        {
            audioService.ToggleAudio();
            UpdateSettingsUI();
        }

        private void ToggleMusic()
        {
            audioService.ToggleMusic();
            UpdateSettingsUI();
        }

        /// <summary>
        /// OnDisappear is empty, so a refresh amounts to rerunning OnAppear.
        /// </summary>
        public void OnRefresh()
        {
            OnDisappear();
            OnAppear();
        }

        public void OnAppear()
        {
			UpdateSettingsUI();
            PostUserIds();
        }

        public void OnDisappear()
        {
        }
    }
}
