/*
 * Gives other code in this assembly the runtime_features\fixed_app_name target setting, looked up
 * again on every access.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.TargetSettings;

namespace _3S.ElreVia.ObneLia
{
	[TypeGuid("{21513FC2-1E5B-4AE5-8BAD-17B6FDD7985C}")]
	class LocalTargetSettings : ITargetSettingsUser
	{
		internal static IRegisteredTargetSetting FixedAppName
		{
			get { return APEnvironment.TargetSettingsProvider.GetSetting("runtime_features\\fixed_app_name"); }
		}
	}
}
