// Stands in for the hub SDK (Intel.Unite.Common): only the members the plug-in calls.
namespace Intel.Unite.Common.Core
{
	public class KeyValuePair
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}

	public class UserInfo
	{
	}

	public class HubInfo
	{
	}
}
