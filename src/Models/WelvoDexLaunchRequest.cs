/*
 * A command with no payload properties of its own; it broadcasts a high-priority launch request to
 * this module's instances, and receivers tell it apart by the DataType taken from Commands.
 */
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using System;

namespace AppLauncherHubModule.Models
{
	class WelvoDexLaunchRequest : CommandBase
	{
		public WelvoDexLaunchRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}

		public override Message ToMessage()
		{
			return new Message()
			{
				Priority = MessagePriority.High,
				Data = CommandSerializer.Serialize<WelvoDexLaunchRequest>(this),
				DataType = (ushort)Commands.WelvoDexLaunchRequest,
				SourceModuleId = Guid.Parse(ModuleConstants.ModuleId),
				TargetId = MessageConstants.TargetBroadcastId,
				TargetModuleId = Guid.Parse(ModuleConstants.ModuleId),
			};
		}

		public override string PrintObject()
		{
			return this.GetType().Name ?? "";
		}
	}
}
