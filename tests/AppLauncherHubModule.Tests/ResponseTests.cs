/*
 * Checks the messages sent to the client page: ToMessage puts the response's Commands value in
 * DataType, targets the broadcast id, and serialises the properties as UTF-8 JSON with
 * WelvoDexResult written as a number.
 */
using System.Text;
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Models;
using AppLauncherHubModule.Static;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Ninject;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// What the client page reads: each reply's DataType and its JSON.
	public class ResponseTests
	{
		/// <summary>
		/// A new StandInHub resets and fills the kernel before the serializer is resolved from it.
		/// </summary>
		private static ICommandSerializer Serializer()
		{
			new StandInHub();
			return NinjectConfig.GetKernel().Get<ICommandSerializer>();
		}

		private static void AssertMessage(Message message, Commands dataType, string json)
		{
			Assert.Equal((int)dataType, message.DataType);
			Assert.Equal(MessageConstants.TargetBroadcastId, message.TargetId);
			Assert.Equal(json, Encoding.UTF8.GetString(message.Data));
		}

		[Fact]
		public void StatusReplySaysWhetherTheAppRuns()
		{
			var response = new UiDataResponse(Serializer()) { Result = WelvoDexResult.Success, WelvoDexLaunched = true };

			// Success serialises as 1; the client reads the number, so these strings pin the
			// enum's values.
			AssertMessage(response.ToMessage(), Commands.UiDataResponse, "{\"Result\":1,\"WelvoDexLaunched\":true}");
		}

		[Fact]
		public void LaunchAndStopRepliesCarryTheirResult()
		{
			var serializer = Serializer();

			// AlreadyStarted is 2, Error 5 and AlreadyStopped 3; renumbering WelvoDexResult would
			// break these checks and the client's reading of them.
			AssertMessage(new WelvoDexLaunchResponse(serializer) { Result = WelvoDexResult.AlreadyStarted }.ToMessage(), Commands.WelvoDexLaunchResponse, "{\"Result\":2}");
			AssertMessage(new WelvoDexLaunchResponse(serializer) { Result = WelvoDexResult.Error }.ToMessage(), Commands.WelvoDexLaunchResponse, "{\"Result\":5}");
			AssertMessage(new StopWelvoDexResponse(serializer) { Result = WelvoDexResult.AlreadyStopped }.ToMessage(), Commands.StopWelvoDexResponse, "{\"Result\":3}");
		}
	}
}
