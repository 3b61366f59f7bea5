/*
 * Declares string constants for the core app layer: an SDK version, a context name with the keys
 * for values kept under it, and one event name.
 */
namespace BrataRen.Framework.Core.App
{
    public static class CoreAppConsts
    {

        /// <summary>
        /// Because these are const, their values are copied into calling assemblies at compile
        /// time, so a change here only reaches callers once they are recompiled.
        /// </summary>
        public const string SDK_VERSION = "0.4.3";


        public static class Context
        {
            public const string NAME = "ctx/coreapp";

            //const
            public const string KEY__GG_APP_ID = "ggappid";
            /// <summary>
            /// Each key is a distinct lowercase string, so the plain and _STR keys in a pair never
            /// collide.
            /// </summary>
            public const string KEY__ENVIRONMENT = "environment";
            public const string KEY__ENVIRONMENT_STR = "environmentstr";
            public const string KEY__PLATFORM = "platform";
            public const string KEY__PLATFORM_STR = "platformstr";
            public const string KEY__BUNDLE_ID = "bundleid";
            public const string KEY__BUNDLE_VERSION = "bundleversion";
            public const string KEY__BUNDLE_BUILD_NUMBER = "bundlebuildnumber";
            public const string KEY__APP_RUN_MODE = "apprunmode";
            public const string KEY__USER_ID = "userid";
            public const string KEY__AB_SUCCESS_CALLBACK = "absuccesscallback";
            public const string KEY__AB_FAIL_CALLBACK = "abfailcallback";
        }

        public static class GGEvent
        {
            //const
            public const string GGAPP_INIT_COMPLETE = "ggapp-init-complete";
        }

    }
}
