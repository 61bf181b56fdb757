/*
 * One end of a named pipe carrying whole string messages: the server end is created with the
 * pipe and waits for its client in Open; the client end connects in Open. Each message is sent
 * as a length-prefixed UTF-8 string. Receive returns null once the other end has closed.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Microsoft.Win32.SafeHandles;
using IXVEVO.SupportFramework.ServiceManager.Utilities;

namespace IXVEVO.SupportFramework.Common.Utilities
{
    public class ManagedPipe : IDisposable
    {
        private readonly string _name;
        private readonly ManagedPipeType _type;
        private readonly BlockingMode _mode;
        private PipeStream _stream;
        private BinaryReader _reader;
        private BinaryWriter _writer;
        private readonly object _writeLock = new object();

        public ManagedPipe(string name, ManagedPipeType type, BlockingMode mode, uint inBufferSize, uint outBufferSize)
        {
            _name = name;
            _type = type;
            _mode = mode;
            if (type == ManagedPipeType.Server)
            {
                _stream = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous, (int)inBufferSize, (int)outBufferSize);
            }
        }

        /// <summary>
        /// Server: waits for the client to connect. Client: connects to the server, waiting for it
        /// in Wait mode and failing at once in NoWait mode.
        /// </summary>
        public void Open()
        {
            if (_type == ManagedPipeType.Server)
            {
                ((NamedPipeServerStream)_stream).WaitForConnection();
            }
            else
            {
                var client = new NamedPipeClientStream(".", _name, PipeDirection.InOut, PipeOptions.Asynchronous);
                _stream = client;
                client.Connect(_mode == BlockingMode.Wait ? System.Threading.Timeout.Infinite : 0);
            }
            _reader = new BinaryReader(_stream, Encoding.UTF8, true);
            _writer = new BinaryWriter(_stream, Encoding.UTF8, true);
        }

        public void Send(string message)
        {
            lock (_writeLock)
            {
                _writer.Write(message);
                _writer.Flush();
            }
        }

        public string Receive()
        {
            try
            {
                return _reader.ReadString();
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        /// <summary>
        /// The pipe's handle, through which the service end asks which process its client is.
        /// </summary>
        internal SafePipeHandle Handle
        {
            get { return _stream.SafePipeHandle; }
        }

        public void ReleaseHandle()
        {
            var stream = _stream;
            if (stream != null)
            {
                stream.Close();
            }
        }

        public void Dispose()
        {
            var stream = System.Threading.Interlocked.Exchange(ref _stream, null);
            if (stream != null)
            {
                stream.Dispose();
            }
        }
    }
}
