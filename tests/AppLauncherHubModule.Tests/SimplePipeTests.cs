/*
 * Drives SimplePipe's PipeServer and PipeClient over a uniquely named pipe: connect, one message
 * each way, then disconnect. Each callback sets a ManualResetEventSlim that the test waits on for
 * at most Timeout, so a stalled step fails instead of hanging. A second test checks that a client
 * with no server fails to start and that its Send returns a task that has not completed.
 */
using System;
using System.Text;
using System.Threading;
using SimplePipe;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	public class SimplePipeTests
	{
		/// <summary>
		/// Bounds every wait; Wait(Timeout) returns false when time runs out, which the assertions
		/// turn into failures.
		/// </summary>
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

		[Fact]
		public void ServerAndClientExchangeBytesAndTheServerSeesTheClientLeave()
		{
			// A fresh name per run keeps tests from reaching a pipe another run left open.
			var pipeName = "applauncher-test-" + Guid.NewGuid().ToString("N");
			var server = new PipeServer(pipeName, 1);
			var connected = new ManualResetEventSlim();
			var disconnected = new ManualResetEventSlim();
			string serverGot = null, clientGot = null;
			var serverReceived = new ManualResetEventSlim();
			var clientReceived = new ManualResetEventSlim();
			server.OnClientConnected += () => connected.Set();
			server.OnClientDisconnected += () => disconnected.Set();
			// Only the first length bytes of the buffer are the message, so only those are
			// decoded.
			server.OnReceive += (buffer, length) => { serverGot = Encoding.UTF8.GetString(buffer, 0, length); serverReceived.Set(); };
			Assert.True(server.Start());

			var client = new PipeClient(pipeName);
			client.OnReceive += (buffer, length) => { clientGot = Encoding.UTF8.GetString(buffer, 0, length); clientReceived.Set(); };
			Assert.True(client.Start());
			Assert.True(connected.Wait(Timeout));

			// Send returns a task; waiting on it checks the write finished before the test waits
			// for the server's callback.
			Assert.True(client.Send(Encoding.UTF8.GetBytes("launch")).Wait(Timeout));
			Assert.True(serverReceived.Wait(Timeout));
			Assert.True(server.Send(Encoding.UTF8.GetBytes("started")).Wait(Timeout));
			Assert.True(clientReceived.Wait(Timeout));
			Assert.Equal("launch", serverGot);
			Assert.Equal("started", clientGot);

			client.Stop();
			// Stopping the client must make the server raise OnClientDisconnected.
			Assert.True(disconnected.Wait(Timeout));
		}

		[Fact]
		public void ClientWithNoServerFailsToStartAndCannotSend()
		{
			var client = new PipeClient("applauncher-test-" + Guid.NewGuid().ToString("N"));

			// With nothing listening, Start(200) must return false.
			Assert.False(client.Start(200));
			Assert.False(client.IsConnected());
			// The task is checked right after Send returns; a task that had already completed
			// would fail this.
			Assert.False(client.Send(new byte[] { 1 }).IsCompleted);
		}
	}
}
