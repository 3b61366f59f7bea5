using BrataRen.Framework.GUI;

namespace BrataRen.Framework.Services
{
    public interface IGDPRClientService : IService
    {
        void ShowPrivacyPolicySettings();
    }

    /// <summary>
    /// Shows the privacy settings panel (gui/panels/privacy_settings).
    /// </summary>
    public class GDPRClientService : IGDPRClientService
    {
        public void Awake()
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// The panel stays open over state changes until its close button is pressed.
        /// </summary>
        public void ShowPrivacyPolicySettings()
        {
            GramGUI gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            UnityEngine.UI.Button close = gramGUI.GetPanelView("privacy_settings").GetView<GramGUIButtonView>("close").button;
            close.onClick.RemoveAllListeners();
            close.onClick.AddListener(() => gramGUI.ClosePanelView("privacy_settings"));
            gramGUI.OpenPanelView("privacy_settings", true);
        }
    }
}
