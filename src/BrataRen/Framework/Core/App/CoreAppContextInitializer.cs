using UnityEngine;

using BrataRen.Framework;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Core.App {

    internal static class CoreAppContextInitializer {

		/// <summary>
		/// Records the core app details under "ctx/coreapp".
		/// </summary>
		public static void Run(GGAppConfig i_config) {			
			// Platform and environment are fixed values here, not detected at run time. The run
			// mode falls back to PRODUCTION when the config gives none.
			ContextDataBuilder contextDataBuilder = 
				ContextBuilder.Create().BeginContext("ctx/coreapp")
							.PutData("SDKVersion", "0.4.3")
							.PutData("ggappid", i_config.GGAppID)
							.PutData("platform", GGPlatform.ANDROID)
							.PutData("platformstr", CommonUtils.EnumToString(GGPlatform.ANDROID, true))
							.PutData("environment", GGEnvironment.PRODUCTION)
							.PutData("environmentstr", CommonUtils.EnumToString(GGEnvironment.PRODUCTION, true))
							.PutData("apprunmode", i_config.Mode == null ? GGMode.PRODUCTION : i_config.Mode.Value)
							.PutData("bundleid", AppSettings.bundleIdentifier)
							.PutData("bundleversion", AppSettings.version)
							.PutData("bundlebuildnumber", AppSettings.buildNumber);
			
			contextDataBuilder.EndContext();
		}
    }
}
