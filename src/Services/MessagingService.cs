/*
 * Forwards message sending to the platform sender; TrySendMessage returns the sender's result, and
 * MessageSize is read from the sender on each access.
 */
using AppLauncherHubModule.Interfaces;
using Intel.Unite.Common.Command;

namespace AppLauncherHubModule.Services
{
	public class MessagingService : IMessagingService
	{
		private IMessageSender _sender;

		public MessagingService(IMessageSender sender)
		{
			_sender = sender;
		}

		public int MessageSize => _sender.MessageSize;

		public bool TrySendMessage(Message message)
		{
			return _sender.TrySendMessage(message);
		}
	}
}
