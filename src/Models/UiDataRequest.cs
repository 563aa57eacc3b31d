/*
 * Command model that asks for UI state. It adds no properties, so the Commands.UiDataRequest code
 * in DataType carries the request. ToMessage builds the same high-priority broadcast shape as the
 * response models, with this module's id as both source and target.
 */
using System;
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;

namespace AppLauncherHubModule.Models
{
    internal class UiDataRequest : CommandBase
    {
        public UiDataRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public override Message ToMessage()
        {
            return new Message
            {
                TargetId = MessageConstants.TargetBroadcastId,
                Priority = MessagePriority.High,
                Data = CommandSerializer.Serialize(this),
                DataType = (ushort) Commands.UiDataRequest,
                SourceModuleId = new Guid(ModuleConstants.ModuleId),
                TargetModuleId = new Guid(ModuleConstants.ModuleId)
            };
        }

        /// <summary>
        /// Returns only the type name, so log output shows no field values.
        /// </summary>
        public override string PrintObject()
        {
            return GetType().Name;
        }
    }
}
