using AppLauncherHubModule.Models;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Newtonsoft.Json;

namespace AppLauncherHubModule.Models
{
	/// <summary>
	/// Reply to AppLauncherRequest, also broadcast; it sets SourceId, which the request leaves
	/// unset.
	/// </summary>
	public class AppLauncherResponse : CommandBase
	{
		public AppLauncherResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}


		public string MessageProperty { get; set; }

		public override Message ToMessage()
		{
			// DataType 1 is also used by WelvoDexLaunchRequest, so a receiver cannot tell these
			// two apart by DataType alone.
			var message = new Message()
			{
				Priority = MessagePriority.High,
				SourceId = System.Guid.Parse("9c860efc-0dde-43d3-9dd7-1d7e4772ec0b"),
				Data = CommandSerializer.Serialize<AppLauncherResponse>(this),
				DataType = 1,
				SourceModuleId = System.Guid.Parse("9c860efc-0dde-43d3-9dd7-1d7e4772ec0b"),
				TargetId = MessageConstants.TargetBroadcastId,
				TargetModuleId = System.Guid.Parse("9c860efc-0dde-43d3-9dd7-1d7e4772ec0b"),
			};

			return message;
		}

		public override string PrintObject()
		{
			return this.GetType().Name ?? "";
		}
	}
}
