/*
 * Base client context that owns a Connector built from endpoint strings and a port, opens
 * connections through it, and creates storage under the persistent data path. Subclasses supply
 * Enqueue, which is handed to the connector as a zero-delay scheduler.
 */
using System;
using System.Collections.Generic;
using Client.Net;
using Common.Net;
using Common.Nexus;
using LocalStorage;

namespace Unity.Net
{
    public abstract class ClientContextBase : IClientContextBase
    {
        private readonly Common.Nexus.LogMaker.Factory _logFactory;
        private readonly Connector _connector;
        public string StoragePrefix;

        protected ClientContextBase(LogMaker.Factory logFactory, IEnumerable<string> endpoints, int port, bool secure)
        {
            _logFactory = logFactory;
            // The connector also gets CreateConnection as its factory for turning a URI and socket
            // into an IConnection.
            _connector = new Connector(logFactory, action => Enqueue(action, TimeSpan.Zero), CreateConnection);
            foreach (var endpoint in endpoints)
                _connector.AddEndPoint(Connector.ParseEndPoint(endpoint, port));
            DataFolder = UnityEngine.Application.persistentDataPath;
        }

        public abstract void Enqueue(Action action, TimeSpan delay);

        void IClientContextBase.Connect(Action<IConnection, string> callback)
        {
            _connector.Connect(callback);
        }

        LogMaker.Factory IClientContextBase.CreateLogFactory()
        {
            return _logFactory;
        }
        public bool RequiresEnqueue { get { return true; } }

        public string DeviceId { get { return null; } }
        public string DataFolder { get; private set; }

        public bool Loaded { get; private set; }

        public IStorage CreateStorage()
        {
            // A missing StoragePrefix is only logged, and storage is still created with a null
            // prefix, so set StoragePrefix before calling.
            if (StoragePrefix == null)
            {
                UnityEngine.Debug.LogError("CreateStorage w/o prefix");
            }
            UnityEngine.Debug.Log("DBreezeStorage() at " + DataFolder);
            return new DBreezeStorage(DataFolder, StoragePrefix);
        }

        public virtual void Update()
        {
        }


        private IConnection CreateConnection(Uri uri, System.Net.Sockets.Socket socket)
        {
            // Only the "ws" scheme gets a WebSocket layer over the threaded socket connection; any
            // other scheme uses the threaded connection directly.
            if (uri.Scheme == "ws")
            {
                var tcpConnection = new ThreadedConnection(_logFactory, socket);
                return new WebSocketConnection(_logFactory, tcpConnection, false);
            }
            return new ThreadedConnection(_logFactory, socket);
        }
    }
}
