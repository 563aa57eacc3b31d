/*
 * Sends command messages, reports success as a bool, and exposes a message size.
 */
using Intel.Unite.Common.Command;

namespace AppLauncherHubModule.Interfaces
{
    public interface IMessagingService
    {
        int MessageSize { get; }  
       
        bool TrySendMessage(Message message);
    }
}
