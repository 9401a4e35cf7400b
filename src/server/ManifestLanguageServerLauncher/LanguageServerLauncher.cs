/*
 * Connects as a client to two existing named pipes, one for input and one for output, and runs a
 * language server over them. The constructor connects both pipes before it creates the server, so
 * the pipe servers must already be listening. WaitForServerExit then blocks until the server
 * finishes. The disconnect handler ends the whole process.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;

using TeamsFx.LanguageServer;

namespace TeamsFx.LanguageServerLauncher
{
    // LanguageServerLauncher wraps the LanguageServer and handles connecting, waiting for exit and the callback events.
    public class LanguageServerLauncher
    {
        /// <summary>
        /// Set once in the constructor, and every other member works through it.
        /// </summary>
        private readonly LanguageServer.LanguageServer languageServer;

        // Launches the service on the in/out Pipe.
        public LanguageServerLauncher(string inPipe, string outPipe)
        {
            // Create pipe access rule
            SecurityIdentifier authenticatedUsersSID = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            PipeAccessRule pipeAccessRule = new PipeAccessRule(authenticatedUsersSID, PipeAccessRights.ReadWrite, AccessControlType.Allow);
            PipeSecurity pipeSecurity = new PipeSecurity();
            pipeSecurity.AddAccessRule(pipeAccessRule);

            NamedPipeClientStream reader = new NamedPipeClientStream(inPipe);
            NamedPipeClientStream writer = new NamedPipeClientStream(outPipe);

            // Connect without a timeout waits for each pipe's server end in turn, input first, so
            // a missing pipe stalls construction here.
            reader.Connect();
            writer.Connect();

            this.languageServer = new LanguageServer.LanguageServer(writer, reader);
            this.languageServer.OnInitialized += this.OnInitialized;
            this.languageServer.Disconnected += this.OnDisconnected;
        }

        public void WaitForServerExit()
        {
            // Blocks the calling thread until the language server exits.
            this.languageServer.WaitForExit();
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            Console.WriteLine("Server has been initiated!");
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            Console.WriteLine("Server has been disconnected!");
            // Exit code 0 ends the process even while WaitForServerExit is still blocking on
            // another thread.
            Environment.Exit(0);
        }
    }
}
