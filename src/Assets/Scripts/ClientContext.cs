/*
 * Client context that adds a delayed-action queue to the base context: Enqueue stores each action
 * with its delay, and each Update runs the base update and then lets the queue process.
 */
using System;
using System.Collections.Generic;

using Common.Nexus;
using UnityClient.Managers;
using Unity.Net;

namespace UnityClient
{
    internal class ClientContext : ClientContextBase
    {
        private readonly ActionQueue _queue;

        public ClientContext(LogMaker.Factory logFactory, IEnumerable<string> endpoints, int port)
            : base(logFactory, endpoints, port, DevelopManager.IsSecureConnection)
        {
            _queue = new ActionQueue(logFactory, false);
        }

        public override void Update()
        {
            base.Update();

            _queue.Process();
        }

        public override void Enqueue(Action action, TimeSpan delay)
        {
            _queue.Add(action, delay);
        }
    }
}
