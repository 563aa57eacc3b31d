/*
 * Defines a response command that serializes itself into a high-priority broadcast message
 * addressed to this module's own id on the receiving side. It serializes with the generic
 * Serialize<AppLauncherResponse>.
 */
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Models;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Newtonsoft.Json;

namespace AppLauncherHubModule.Models
{
	public class AppLauncherResponse : CommandBase
	{
		public AppLauncherResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}


		public string MessageProperty { get; set; }

		/// <summary>
		/// Unlike AppLauncherRequest, this also sets SourceId, using the same parsed module id as
		/// SourceModuleId.
		/// </summary>
		public override Message ToMessage()
		{
			// DataType 1 is also used by WelvoDexLaunchRequest, so a receiver cannot tell these
			// two apart by DataType alone.
			return new Message()
			{
				Priority = MessagePriority.High,
				SourceId = System.Guid.Parse(ModuleConstants.ModuleId),
				Data = CommandSerializer.Serialize<AppLauncherResponse>(this),
				DataType = 1,
				SourceModuleId = System.Guid.Parse(ModuleConstants.ModuleId),
				TargetId = MessageConstants.TargetBroadcastId,
				TargetModuleId = System.Guid.Parse(ModuleConstants.ModuleId),
			};
		}

		public override string PrintObject()
		{
			// Returns only the type name, so a log line shows which command passed but not its
			// MessageProperty value.
			return this.GetType().Name ?? "";
		}
	}
}
