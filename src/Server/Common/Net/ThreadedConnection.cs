/*
 * A connection served by its own background thread over a non-blocking socket. The loop reads
 * while reading is on and hands bytes to the base class reader. It then flushes queued output and
 * waits in Socket.Select for up to 100 ms. It ends when stopped or when there is nothing to read
 * or send, then reports closure. Output uses two buffers under one lock: _sendBuffer is being sent
 * from _sendPos, and writes arriving meanwhile collect in _pendingBuffer, which is swapped in once
 * the first drains.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Nexus;

namespace Common.Net
{
    public class ThreadedConnection : ConnectionBase
    {
        private readonly ILogger _log;
        private Thread _thread;
        private int _stopped;
        private readonly Socket _socket;
        private int _sendPos;
        /// <summary>
        /// Nonzero while the loop should read; StopReceiving clears it.
        /// </summary>
        private int _reading = 1;
        private ByteWriter _sendBuffer = new ByteWriter(256, 65536);
        private ByteWriter _pendingBuffer = new ByteWriter(256, 65536);
        private readonly object _mutex = new object();

        public ThreadedConnection(LogMaker.Factory logFactory, Socket socket)
            : base(logFactory)
        {
            _log = LogMaker.GetCurrentClassLogger(logFactory);
            _socket = socket;
            _socket.NoDelay = true;
            _socket.Blocking = false;
        }

        public override IPEndPoint RemoteEndPoint
        {
            get { return (IPEndPoint)_socket.RemoteEndPoint; }
        }

        public override IPEndPoint LocalEndPoint
        {
            get { return (IPEndPoint)_socket.LocalEndPoint; }
        }

        private void Execute()
        {
            var readList = new List<Socket>();
            var writeList = new List<Socket>();

            while(Atomic.Read(ref _stopped) == 0)
            {
                readList.Clear();
                writeList.Clear();
                var wait = true;

                lock(_mutex)
                {
                    // Receiver
                    if(Atomic.Read(ref _reading) != 0)
                    {
                        var buf = PrepareReader(256);

                        SocketError error;
                        var len = _socket.Receive(buf.Data, buf.Offset, buf.Count, SocketFlags.None, out error);
                        readList.Add(_socket);
                        // A zero-length read without WouldBlock means the peer closed, and any
                        // error other than WouldBlock also ends the loop; WouldBlock only means no
                        // data yet.
                        if(len > 0)
                        {
                            ExtendReader(len);
                            // ProcessData runs with _mutex held, so a handler that sends replies
                            // re-enters the lock on this thread, which Monitor allows.
                            ProcessData();
                        }
                        else if(error != SocketError.WouldBlock)
                        {
                            Atomic.Write(ref _stopped, 1);
                        }

                        wait = false;
                    }

                    // Sender
                    if(_sendBuffer.Position != 0)
                    {
                        DoSend();

                        if(_sendBuffer.Position != 0)
                        {
                            writeList.Add(_socket);
                        }

                        wait = false;
                    }
                }

                if(wait)
                {
                    // With reading stopped and nothing left to send there is no work, so the
                    // thread exits and reports closure.
                    break;
                }

                if(readList.Count != 0 || writeList.Count != 0)
                {
                    // Waits up to 100000 microseconds for readability or writability; Select trims
                    // the lists, which is why they are rebuilt each pass.
                    Socket.Select(readList, writeList, null, 100000);
                }
            }

            NotifyClosed();
        }

        public override void SendData(byte[] data, int offset, int count)
        {
            lock(_mutex)
            {
                // When idle the bytes are sent at once on the caller's thread; during a send they
                // go to the pending buffer, keeping their order.
                if(_sendBuffer.Position == 0)
                {
                    _sendPos = 0;
                    _sendBuffer.WriteBytes(data, offset, count);
                    DoSend();
                }
                else
                {
                    _pendingBuffer.WriteBytes(data, offset, count);
                }
            }
        }

        public override void Start()
        {
            _thread = new Thread(Execute) { IsBackground = true };
            _thread.Start();
        }

        public override void StopReceiving()
        {
            Atomic.Write(ref _reading, 0);
        }

        private void Finished(SocketError error)
        {
            _log.Error("Finished: {0}", error);
            Atomic.Write(ref _stopped, 1);
        }

        private void ConsumeSending(int len)
        {
            // For a 100-byte buffer, a send of 60 moves _sendPos to 60 and a send of 40 empties
            // it; then the pending buffer is swapped in and sending continues.
            if(_sendPos + len == _sendBuffer.Count)
            {
                _sendPos = 0;
                _sendBuffer.Reset();

                if(_pendingBuffer.Position != 0)
                {
                    var tmp = _sendBuffer;
                    _sendBuffer = _pendingBuffer;
                    _pendingBuffer = tmp;
                    DoSend();
                }
            }
            else
            {
                _sendPos += len;
                DoSend();
            }
        }

        private void DoSend()
        {
            SocketError error;
            // DoSend and ConsumeSending call each other until the data is gone or the socket would
            // block; leftover bytes are retried by the loop after Select.
            var len = _socket.Send(_sendBuffer.Data, _sendPos, _sendBuffer.Count - _sendPos, SocketFlags.None, out error);
            if(len > 0)
            {
                ConsumeSending(len);
            }
            else if(error != SocketError.WouldBlock)
            {
                Finished(error);
                return;
            }
        }
    }
}
