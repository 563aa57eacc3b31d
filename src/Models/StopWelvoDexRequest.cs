/*
 * A command with no payload properties of its own; its broadcast message asks this module's
 * instances to stop, and the request is identified by the DataType taken from Commands.
 */
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using System;

namespace AppLauncherHubModule.Models
{
	class StopWelvoDexRequest : CommandBase
	{
		public StopWelvoDexRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}

		public override Message ToMessage()
		{
			return new Message()
			{
				Priority = MessagePriority.High,
				Data = CommandSerializer.Serialize<StopWelvoDexRequest>(this),
				DataType = (ushort)Commands.StopWelvoDexRequest,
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
