/*
 * Opens a TCP connection to the first reachable address among a list of endpoint URIs. Each
 * Connect starts a fresh ConnectorImpl that walks the list. A host given as an IP literal is used
 * as is; other hosts are resolved through DNS on a thread-pool thread. Each address is tried with
 * an asynchronous socket connect, moving on to the next address, then the next endpoint, on
 * failure. A failed full pass is retried after a growing delay up to three times before failure is
 * reported, and every result goes through the enqueue delegate to HandleConnected.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Common.Net
{
    public class Connector
    {
        private const string TcpScheme = "tcp";

        private readonly Nexus.LogMaker.Factory _logFactory;
        /// <summary>
        /// Attempt in progress; HandleConnected compares against it so only the latest Connect
        /// reports.
        /// </summary>
        private ConnectorImpl _impl;
        private readonly List<Uri> _endPoints = new List<Uri>();
        private readonly Action<Action> _enqueue;
        private readonly Func<Uri, Socket, IConnection> _factory;

        public Connector(Nexus.LogMaker.Factory logFactory, Action<Action> enqueue, Func<Uri, Socket, IConnection> factory)
        {
            _logFactory = logFactory;
            _enqueue = enqueue;
            _factory = factory;
        }

        public int CountEndPoints
        {
            get { return _endPoints.Count; }
        }

        public void AddEndPoint(Uri ep)
        {
            // Inserting at a position drawn from Count + 1 slots, the end included, keeps the list
            // in random order as it grows.
            _endPoints.Insert(Nexus.Random.Next(_endPoints.Count + 1), ep);
        }

        public void Connect(Action<IConnection, string> callback)
        {
            if(_impl != null)
            {
                _impl.Cancel();
                _impl = null;
            }
            // The previous attempt is cancelled first so its late results are dropped. The new
            // attempt walks the live list through its enumerator, and a List changed during
            // enumeration makes MoveNext throw, so endpoints should not be added while it runs.
            _impl = new ConnectorImpl(_logFactory, _endPoints.GetEnumerator(), 3, (connector, uri, socket) => _enqueue(() => HandleConnected(connector, uri, socket, callback)));
            _impl.Start();
        }

        public static Uri ParseEndPoint(string data, int port, string scheme = null)
        {
            var pos = data.IndexOf(Uri.SchemeDelimiter, StringComparison.InvariantCulture);
            if(pos == -1)
            {
                if(scheme == null)
                {
                    scheme = TcpScheme;
                }

                data = scheme + Uri.SchemeDelimiter + data;
                pos = scheme.Length;
            }
            if(port != -1)
            {
                pos = data.IndexOf(":", pos + 1, StringComparison.InvariantCulture);
                if(pos == -1 && port != 0)
                {
                    data += ":" + port;
                }
            }
            return new Uri(data);
        }

        /// <summary>
        /// On final failure uri and socket are both null, so the callback gets null for both the
        /// connection and the host.
        /// </summary>
        private void HandleConnected(ConnectorImpl connector, Uri uri, Socket socket, Action<IConnection, string> callback)
        {
            if(_impl == connector)
            {
                callback(socket == null? null : _factory(uri, socket), uri != null? uri.Host : null);
            }
        }
    }

    /// <summary>
    /// One connection attempt; its steps run on thread-pool and socket completion threads, so the
    /// cancel flag is read and written through Nexus.Atomic and checked where work resumes.
    /// </summary>
    class ConnectorImpl
    {
        private readonly Nexus.ILogger _log;
        private readonly IEnumerator<Uri> _endpoints;
        private readonly int _retries;
        private volatile int _leftRetries;
        private readonly Action<ConnectorImpl, Uri, Socket> _callback;
        private int _cancelled;
        private System.Net.IPAddress[] _lastEntries;
        private int _entryIndex;

        public ConnectorImpl(Nexus.LogMaker.Factory logFactory, IEnumerator<Uri> endpoints, int retries, Action<ConnectorImpl, Uri, Socket> callback)
        {
            _log = Nexus.LogMaker.GetClassLogger(logFactory, typeof(ConnectorImpl));
            _endpoints = endpoints;
            _retries = retries;
            _leftRetries = retries;
            _callback = callback;
            _cancelled = 0;
        }

        public void Start()
        {
            TryNextEndpoint();
        }

        public void Cancel()
        {
            Nexus.Atomic.Write(ref _cancelled, 1);
        }

        private void TryNextEndpoint()
        {
            if(_endpoints.MoveNext())
            {
                _log.Info("Connecting: {0}", _endpoints.Current);
                Resolve();
            }
            else if((_leftRetries -= 1) >= 0)
            {
                // With 3 retries the rounds wait 200, 400 and 600 ms as _leftRetries goes 2, 1, 0;
                // the next exhaustion takes it to -1 and reports failure.
                Nexus.Queue.Delay(ConnectTimerHandler, this, 200 * (_retries - _leftRetries));
            }
            else
            {
                _callback(this, null, null);
            }
        }

        /// <summary>
        /// An IP literal skips DNS and goes on in the current thread; other hosts are resolved on
        /// the thread pool.
        /// </summary>
        private void Resolve()
        {
            var ep = _endpoints.Current;
            try
            {
                System.Net.IPAddress ip;
                if(System.Net.IPAddress.TryParse(ep.Host, out ip))
                {
                    _lastEntries = new[] { ip };
                    Resolved();
                }
                else
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(DnsResolve, ep);
                }
            }
            catch(SocketException error)
            {
                _log.Error("Resolve {0} failed: {1}", ep.Host, error);
                if(Nexus.Atomic.Read(ref _cancelled) != 0)
                {
                    return;
                }
                TryNextEndpoint();
            }
        }

        private void Resolved()
        {
            _entryIndex = -1;
            _log.Debug("Resolved: {0}", Nexus.Output.Enumerable(_lastEntries));
            TryNextEntry();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the connect attempts that follow start there; shuffling
        /// spreads load across a host's addresses.
        /// </summary>
        private void DnsResolve(object obj)
        {
            var ep = (Uri)obj;
            try
            {
                var hostEntry = System.Net.Dns.GetHostEntry(ep.Host);
                _lastEntries = hostEntry.AddressList;
                Nexus.Utils.Shuffle(_lastEntries);
                Resolved();
            }
            catch(SocketException error)
            {
                _log.Error("DnsResolve {0} failed: {1}", ep.Host, error);
                if(Nexus.Atomic.Read(ref _cancelled) != 0)
                {
                    return;
                }
                TryNextEndpoint();
            }
        }

        private void TryNextEntry()
        {
            if(Nexus.Atomic.Read(ref _cancelled) != 0)
            {
                return;
            }
            // Resolved sets _entryIndex to -1, so the first pre-increment picks address 0; after
            // the last address the next endpoint is taken.
            if(++_entryIndex < _lastEntries.Length)
            {
                // Create SocketAsyncEventArgs context object
                var socketEventArg = new SocketAsyncEventArgs();
                // Setup the socket event handler
                socketEventArg.Completed += ConnectHandler;
                // Setup the endpoint to connect to
                socketEventArg.UserToken = this;
                // The endpoint URI needs an explicit port, because Uri.Port is -1 for a scheme
                // with no default port.
                socketEventArg.RemoteEndPoint = new System.Net.IPEndPoint(_lastEntries[_entryIndex], _endpoints.Current.Port);
                _log.Debug("Connecting to {0}", socketEventArg.RemoteEndPoint);

                var sock = new Socket(_lastEntries[_entryIndex].AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                // A false return means the connect finished synchronously and Completed will not
                // be raised, so the handler is called directly.
                if(!sock.ConnectAsync(socketEventArg))
                {
                    ConnectHandler(sock, socketEventArg);
                }
            }
            else
            {
                TryNextEndpoint();
            }
        }

        private void ConnectHandler(object sender, SocketAsyncEventArgs evt)
        {
            _log.Debug("ConnectHandler({0}, {1}), error = {2}", sender, evt, evt.SocketError);
            var sock = (Socket)sender;
            if(Nexus.Atomic.Read(ref _cancelled) != 0)
            {
                return;
            }
            if(evt.SocketError == SocketError.Success)
            {
                _callback(this, _endpoints.Current, sock);
            }
            else
            {
                TryNextEntry();
            }
        }

        private void ConnectTimerHandler(object state)
        {
            if(Nexus.Atomic.Read(ref _cancelled) != 0)
            {
                return;
            }
            // A new round rewinds the enumerator to the first endpoint.
            _endpoints.Reset();
            TryNextEndpoint();
        }
    }
}
