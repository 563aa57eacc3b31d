/*
 * Command model that reports the outcome of a stop request. ToMessage serializes the whole object,
 * including Result, through the injected serializer. It wraps the result in a high-priority
 * broadcast addressed from and to this module's id.
 */
using System;
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;

namespace AppLauncherHubModule.Models
{
    internal class StopWelvoDexResponse : CommandBase
    {
        public StopWelvoDexResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }
        public WelvoDexResult Result { get; set; }


        public override Message ToMessage()
        {
            return new Message
            {
                TargetId = MessageConstants.TargetBroadcastId,
                Priority = MessagePriority.High,
                Data = CommandSerializer.Serialize(this),
                DataType = (ushort)Commands.StopWelvoDexResponse,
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
