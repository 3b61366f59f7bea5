/*
 * Builds one named context holding the SDK version, the app id from the config, a fixed Android
 * platform and production environment (each as enum and as string), the run mode, and the bundle
 * id, version and build number from AppSettings.
 */
using UnityEngine;

using BrataRen.Framework;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Core.App {

    internal static class CoreAppContextInitializer {

		public static void Run(GGAppConfig i_config) {			
			// A null Mode falls back to GGMode.PRODUCTION; a null i_config throws at its first use
			// here.
			ContextDataBuilder contextDataBuilder = 
				ContextBuilder.Create().BeginContext(CoreAppConsts.Context.NAME)
							.PutData("SDKVersion", CoreAppConsts.SDK_VERSION)
							.PutData(CoreAppConsts.Context.KEY__GG_APP_ID, i_config.GGAppID)
							.PutData(CoreAppConsts.Context.KEY__PLATFORM, GGPlatform.ANDROID)
							.PutData(CoreAppConsts.Context.KEY__PLATFORM_STR, CommonUtils.EnumToString(GGPlatform.ANDROID, true))
							.PutData(CoreAppConsts.Context.KEY__ENVIRONMENT, GGEnvironment.PRODUCTION)
							.PutData(CoreAppConsts.Context.KEY__ENVIRONMENT_STR, CommonUtils.EnumToString(GGEnvironment.PRODUCTION, true))
							.PutData(CoreAppConsts.Context.KEY__APP_RUN_MODE, i_config.Mode == null ? GGMode.PRODUCTION : i_config.Mode.Value)
							.PutData(CoreAppConsts.Context.KEY__BUNDLE_ID, AppSettings.bundleIdentifier)
							.PutData(CoreAppConsts.Context.KEY__BUNDLE_VERSION, AppSettings.version)
							.PutData(CoreAppConsts.Context.KEY__BUNDLE_BUILD_NUMBER, AppSettings.buildNumber);
			
			// Called after all PutData calls, ending the chain that BeginContext started.
			contextDataBuilder.EndContext();
		}
    }
}
