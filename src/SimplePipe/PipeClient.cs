/*
 * Connects once to a named pipe on the local machine, then reads in the background and hands each
 * received chunk to OnReceive. Start connects with a timeout and posts the first read, and each
 * completed read with data invokes the callback and posts the next. Send writes asynchronously and
 * reports its result through a task. Stop, or a read or write failure, closes the single stream
 * made in the constructor, so an instance cannot be started again.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;

namespace SimplePipe
{
    public class PipeClient
    {
        /// <summary>
        /// Upper bound on one read, so a longer message can reach OnReceive as several calls, such
        /// as 2048, 2048 and 904 bytes for 5000.
        /// </summary>
        private const int BufferSize = 2048;
        public delegate void OnReceiveHandler(byte[] p_buffer, int p_nDataLen);
        /// <summary>
        /// Runs on the thread that completes the read, and is given the buffer and its count of
        /// valid bytes.
        /// </summary>
        public OnReceiveHandler OnReceive;
        private readonly NamedPipeClientStream m_PipeClient;

        public PipeClient(string p_sPipeName)
        {
            m_PipeClient = new NamedPipeClientStream(".", p_sPipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        }

        public bool Start(int p_nConnectTimeout = 3000)
        {
            try
            {
                // Blocks for up to the timeout in milliseconds; a timeout is caught and returned
                // as false.
                m_PipeClient.Connect(p_nConnectTimeout);
                BeginRead(new Info());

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
            try 
            {                
                if (m_PipeClient.IsConnected)
                {
                    // Waits until the server has read everything written so far, so that closing
                    // does not drop pending data.
                    m_PipeClient.WaitForPipeDrain();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                m_PipeClient.Close();
                m_PipeClient.Dispose();
            }
        }

        public bool IsConnected()
        {   
            try
            {
                // Reading this property throws when the pipe is not connected, and the catch turns
                // that into false.
                return m_PipeClient.NumberOfServerInstances > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<bool> Send(byte[] p_buffer)
        {
            var taskResult = new TaskCompletionSource<bool>(false);
            if(m_PipeClient.IsConnected)
            {
                m_PipeClient.BeginWrite(p_buffer, 0, p_buffer.Length, (IAsyncResult asyncResult) =>
                {
                    try
                    {
                        // A write failure yields false rather than a faulted task, because
                        // EndWriteCallBack catches it and stops the client.
                        taskResult.SetResult(EndWriteCallBack(asyncResult));
                    }
                    catch (Exception e)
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

        private bool BeginRead(Info p_info)
        {
            try
            {
                m_PipeClient.BeginRead(p_info.Buffer, 0, BufferSize, EndReadCallBack, p_info);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("BeginRead:" + e.Message);
                return false;
            }
        }

        private bool EndWriteCallBack(IAsyncResult asyncResult)
        {
            try
            {
                m_PipeClient.EndWrite(asyncResult);
                m_PipeClient.Flush();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("EndWriteCallBack:" + e.Message);
                Stop();
                return false;
            }
        }

        private void EndReadCallBack(IAsyncResult result)
        {
            try
            {
                var nDataLen = m_PipeClient.EndRead(result);
                // Zero bytes means the server closed its end; no new read is posted, so the loop
                // ends without calling Stop.
                if (nDataLen > 0)
                {
                    var info = (Info)result.AsyncState;
                    if (OnReceive != null)
                    {
                        OnReceive(info.Buffer, nDataLen > info.Buffer.Length ? info.Buffer.Length : nDataLen);
                    }

                    // A new Info per read means the next read never overwrites a buffer that a
                    // handler may still hold.
                    BeginRead(new Info());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("EndReadCallBack:" + e.Message);
                // Also catches exceptions thrown by OnReceive itself, which stop the client just
                // as a read error would.
                Stop();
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
