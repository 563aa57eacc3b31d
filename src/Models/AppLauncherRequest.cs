/*
 * Defines a command that serializes itself into a high-priority message sent from this module's id
 * to the broadcast target under the same module id, tagged with data type 2. It also defines a
 * plain class that holds one string field.
 */
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Newtonsoft.Json;
using System;

namespace AppLauncherHubModule.Models
{
	public class AppLauncherRequest : CommandBase
	{
		public AppLauncherRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}

		public string MessageProperty { get; set; }

		/// <summary>
		/// Each Guid.Parse call throws a FormatException if ModuleConstants.ModuleId is not a valid
		/// GUID string, so building the message fails before anything is sent.
		/// </summary>
		public override Message ToMessage()
		{
			return new Message()
			{
				Priority = MessagePriority.High,
				Data = CommandSerializer.Serialize(this),
				DataType = 2,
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

	public class JsonMessageObject
	{
		public string MessageProperty;
	}
}
