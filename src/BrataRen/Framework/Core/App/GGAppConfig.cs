namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// Configuration of the app framework: the app id and the run mode (null runs PRODUCTION).
    /// </summary>
    public class GGAppConfig
    {
        public string GGAppID;
        public GGMode? Mode;
    }

    public enum GGPlatform
    {
        ANDROID
    }

    public enum GGEnvironment
    {
        PRODUCTION
    }

    public enum GGMode
    {
        PRODUCTION
    }
}
