/*
 * A response command that broadcasts a WelvoDexResult, inside a high-priority message, to this
 * module's instances; receivers recognise it by the DataType from Commands.WelvoDexLaunchResponse.
 */
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using AppLauncherHubModule.Constants;
using Newtonsoft.Json;
using System;

namespace AppLauncherHubModule.Models
{
	/// <summary>
	/// Carries a WelvoDexResult back to this module's instances.
	/// </summary>
	class WelvoDexLaunchResponse : CommandBase
	{
		public WelvoDexLaunchResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
		{
		}

		/// <summary>
		/// Nothing in this class sets Result; the caller must assign it before ToMessage, which
		/// serializes whatever value is present at that moment.
		/// </summary>
		public WelvoDexResult Result { get; set; }

		public override Message ToMessage()
		{
			return new Message()
			{
				Priority = MessagePriority.High,
				Data = CommandSerializer.Serialize<WelvoDexLaunchResponse>(this),
				DataType = (ushort)Commands.WelvoDexLaunchResponse,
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
