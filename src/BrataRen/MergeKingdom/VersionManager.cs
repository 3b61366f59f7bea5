namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The app's version, shown once the main scene is loaded.
    /// </summary>
    public class VersionManager
    {
        public const string APP_VERSION = "1.0.0";

        public void Init()
        {
            UIDataContext.instance.SetValue("game.ui.version", "v" + APP_VERSION);
        }
    }
}
