/*
 * Command model that answers a UI data request with a result code and a launched flag. ToMessage
 * serializes both into a high-priority broadcast tagged UiDataResponse, sent from and to this
 * module's id.
 */
using System;
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;


namespace AppLauncherHubModule.Models
{
    internal class UiDataResponse : CommandBase
    {
        public UiDataResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }
        /// <summary>
        /// Defaults to Unknown because that member is 0, so an unset result never reads as Success.
        /// </summary>
        public WelvoDexResult Result { get; set; }

        /// <summary>
        /// Defaults to false when the sender never sets it.
        /// </summary>
        public bool WelvoDexLaunched { get; set; }

        public override Message ToMessage()
        {
            return new Message
            {
                TargetId = MessageConstants.TargetBroadcastId,
                Priority = MessagePriority.High,
                Data = CommandSerializer.Serialize(this),
                DataType = (ushort)Commands.UiDataResponse,
                SourceModuleId = new Guid(ModuleConstants.ModuleId),
                TargetModuleId = new Guid(ModuleConstants.ModuleId)
            };
        }

        public override string PrintObject()
        {
            return GetType().Name;
        }
    }
}
