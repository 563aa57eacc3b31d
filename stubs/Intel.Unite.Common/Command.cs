// Stands in for the hub SDK (Intel.Unite.Common) and, in MessageSender, for the hub's messaging:
// only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Intel.Unite.Common.Command.Serialize;
using Newtonsoft.Json;

namespace Intel.Unite.Common.Command
{
	public enum MessagePriority
	{
		High
	}

	public class Message
	{
		public MessagePriority Priority { get; set; }
		public byte[] Data { get; set; }
		public int DataType { get; set; }
		public Guid SourceId { get; set; }
		public Guid SourceModuleId { get; set; }
		public Guid TargetId { get; set; }
		public Guid TargetModuleId { get; set; }
	}

	public static class MessageConstants
	{
		/// <summary>
		/// The target id that addresses every client and hub instance at once.
		/// </summary>
		public static readonly Guid TargetBroadcastId = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff");
	}

	public abstract class CommandBase
	{
		protected CommandBase(ICommandSerializer commandSerializer)
		{
			CommandSerializer = commandSerializer;
		}

		[JsonIgnore]
		public ICommandSerializer CommandSerializer { get; }

		public abstract Message ToMessage();

		public abstract string PrintObject();
	}

	public interface IMessageSender
	{
		int MessageSize { get; }

		bool TrySendMessage(Message message);
	}

	/// <summary>
	/// The stand-in hub's message sender: keeps every message it is given and prints its DataType
	/// and JSON payload.
	/// </summary>
	public class MessageSender : IMessageSender
	{
		private readonly TextWriter _output;

		public MessageSender(TextWriter output)
		{
			_output = output;
		}

		public List<Message> Sent { get; } = new List<Message>();

		public int MessageSize => 64 * 1024;

		public bool TrySendMessage(Message message)
		{
			lock (Sent)
			{
				Sent.Add(message);
			}
			_output.WriteLine($"message DataType {message.DataType}: {Encoding.UTF8.GetString(message.Data)}");
			return true;
		}
	}
}

namespace Intel.Unite.Common.Command.Serialize
{
	public interface ICommandSerializer
	{
		byte[] Serialize<T>(T command);
	}

	/// <summary>
	/// Serializes a command to UTF-8 JSON.
	/// </summary>
	public class JsonCommandSerializer : ICommandSerializer
	{
		public byte[] Serialize<T>(T command)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command));
		}
	}
}
