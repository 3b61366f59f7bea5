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

        public void ShowPrivacyPolicySettings()
        {
            ServiceLocator.Instance.GetService<GramGUI>().OpenPanelView("privacy_settings", true);
        }
    }
}
