/*
 * Serves one client over a local named pipe: Start waits asynchronously for a connection, and the
 * connection callback posts the first read and raises OnClientConnected. Each read with data goes
 * to OnReceive and posts the next read, while a zero-byte read raises OnClientDisconnected and
 * stops the server. Stop and the callbacks share m_bStopping under m_lockingObject, so a callback
 * firing after Stop leaves the closed stream alone. The stream is never recreated, so after a
 * disconnect a new PipeServer is needed.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;

namespace SimplePipe
{
    public class PipeServer
    {
        private const int BufferSize = 2048;

        public delegate void OnClientConnectedHandler();
        public delegate void OnClientDisconnectedHandler();
        public delegate void OnReceiveHandler(byte[] p_buffer, int p_nDataLen);

        public OnClientConnectedHandler OnClientConnected;
        public OnClientDisconnectedHandler OnClientDisconnected;
        public OnReceiveHandler OnReceive;

        private readonly NamedPipeServerStream m_PipeServer;
        private readonly object m_lockingObject = new object();
        private bool m_bStopping;
        /// <summary>
        /// A random Guid per instance, so several servers on the same pipe name can be told apart;
        /// ServerId exposes it.
        /// </summary>
        public readonly string m_sId;

        public PipeServer(string pipeName, int maxNumberOfServerInstances)
        {
            // maxNumberOfServerInstances caps how many server streams, across PipeServer objects,
            // may share this pipe name; this object holds only one.
            m_PipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, maxNumberOfServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            m_sId = System.Guid.NewGuid().ToString();
        }

        public string ServerId { get { return m_sId; } }

        public bool Start()
        {
            try
            {
                // Returns at once; WaitForConnectionCallBack runs when a client connects or when
                // Stop closes the stream first.
                m_PipeServer.BeginWaitForConnection(WaitForConnectionCallBack, null);

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public void Stop()
        {
            lock (m_lockingObject)
            {
                // Set before closing, so callbacks completed by the close see it and return
                // without using the stream.
                m_bStopping = true;

                try
                {
                    if (m_PipeServer.IsConnected)
                    {
                        m_PipeServer.Disconnect();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    m_PipeServer.Close();
                    m_PipeServer.Dispose();
                }
            }
        }

        public Task<bool> Send(byte[] p_buffer)
        {   
            var taskResult = new TaskCompletionSource<bool>(false);
            if(m_PipeServer.IsConnected)
            {
                m_PipeServer.BeginWrite(p_buffer, 0, p_buffer.Length, (IAsyncResult asyncResult) => 
                {   
                    try
                    {   
                        // Unlike the client, EndWriteCallBack here catches nothing, so a failed
                        // write faults the returned task instead of giving false.
                        taskResult.SetResult(EndWriteCallBack(asyncResult));
                    }
                    catch(Exception e)
                    {
                        taskResult.SetException(e);
                    }
                }, null);
            }
            else
            {
                Console.WriteLine("Cannot send message, pipe is not connected");
                return taskResult.Task;
            }

            return taskResult.Task;
        }

        private bool BeginRead(Info info)
        {
            try
            {
                m_PipeServer.BeginRead(info.Buffer, 0, BufferSize, EndReadCallBack, info);

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        private void WaitForConnectionCallBack(IAsyncResult result)
        {
            // The unlocked check is a fast exit; the check inside the lock covers Stop setting the
            // flag in between.
            if(m_bStopping == true)
            {
                return;
            }

            lock (m_lockingObject)
            {
                if(m_bStopping == true)
                {
                    return;
                }

                m_PipeServer.EndWaitForConnection(result);

                BeginRead(new Info());

                // Runs while the lock is held; a handler may call Stop on this thread because the
                // lock is re-entrant, but Stop on another thread waits.
                if (OnClientConnected != null)
                {
                    OnClientConnected();
                }
            }
        }

        private bool EndWriteCallBack(IAsyncResult asyncResult)
        {
            m_PipeServer.EndWrite(asyncResult);
            m_PipeServer.Flush();

            return true;
        }

        private void EndReadCallBack(IAsyncResult result)
        {
            // Zero bytes means the client closed its end; that is the only path into the
            // disconnect branch. A read still pending when Stop closes the stream fails here.
            int nDataLen;
            try
            {
                nDataLen = m_PipeServer.EndRead(result);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return;
            }
            if (nDataLen > 0)
            {
                var info = (Info) result.AsyncState;
                
                if (OnReceive != null)
                {
                    OnReceive(info.Buffer, (nDataLen > info.Buffer.Length) ? info.Buffer.Length : nDataLen);
                }

                // Posting the next read only after the handler returns keeps OnReceive calls in
                // order and one at a time.
                BeginRead(new Info());
            }
            else
            {
                if(m_bStopping == true)
                {
                    return;
                }

                lock (m_lockingObject)
                {
                    if (m_bStopping == true)
                    {
                        return;
                    }

                    if (OnClientDisconnected != null)
                    {
                        // Raised inside the lock, so a concurrent Stop cannot run between this
                        // event and the shutdown below.
                        OnClientDisconnected();
                    }

                    // Re-enters the lock already held here, which Monitor allows; m_bStopping then
                    // makes any later callback return early.
                    Stop();
                }
            }
        }

        private class Info
        {
            public readonly byte[] Buffer;
            public readonly StringBuilder StringBuilder;

            public Info()
            {
                Buffer = new byte[BufferSize];
                StringBuilder = new StringBuilder();
            }
        }
    }
}
