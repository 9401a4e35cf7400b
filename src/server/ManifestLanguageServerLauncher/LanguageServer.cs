/*
 * Serves the Language Server Protocol over a StreamJsonRpc connection, with this object's
 * attributed methods as the request and notification handlers. The constructor registers the
 * handlers and starts listening. The client's exit notification disposes the connection, which
 * raises Disconnected and releases WaitForExit.
 */
using System;
using System.IO;
using System.Threading;

using Newtonsoft.Json.Linq;
using StreamJsonRpc;

namespace TeamsFx.LanguageServer
{
    // LanguageServer serves the Language Server Protocol over JSON-RPC on the given streams.
    public class LanguageServer
    {
        private readonly JsonRpc rpc;
        /// <summary>
        /// A manual-reset event stays signalled once set, so WaitForExit also returns for calls
        /// made after the disconnect.
        /// </summary>
        private readonly ManualResetEvent exited = new ManualResetEvent(false);

        public LanguageServer(Stream sender, Stream reader)
        {
            this.rpc = new JsonRpc(sender, reader);
            // NotifyClientOfEvents false keeps the public events from being sent to the client as
            // notifications.
            this.rpc.AddLocalRpcTarget(this, new JsonRpcTargetOptions { NotifyClientOfEvents = false });
            this.rpc.Disconnected += (s, e) =>
            {
                this.Disconnected?.Invoke(this, EventArgs.Empty);
                this.exited.Set();
            };
            this.rpc.StartListening();
        }

        public event EventHandler OnInitialized;

        public event EventHandler Disconnected;

        public void WaitForExit()
        {
            this.exited.WaitOne();
        }

        [JsonRpcMethod("initialize")]
        public object Initialize(JToken arg)
        {
            // The capabilities object is empty, so the client is told no optional features are
            // supported.
            return new { capabilities = new { } };
        }

        [JsonRpcMethod("initialized")]
        public void Initialized(JToken arg)
        {
            this.OnInitialized?.Invoke(this, EventArgs.Empty);
        }

        [JsonRpcMethod("shutdown")]
        public object Shutdown()
        {
            return null;
        }

        [JsonRpcMethod("exit")]
        public void Exit()
        {
            // Disposing ends the connection, which fires the Disconnected handler registered in
            // the constructor.
            this.rpc.Dispose();
        }
    }
}
