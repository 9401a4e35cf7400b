/*
 * Entry point that reads both pipe names from one comma-separated argument and runs the launcher
 * until the server exits. For example, "in,out" gives input pipe "in" and output pipe "out".
 */
using System;

using System.Threading.Tasks;


namespace TeamsFx.LanguageServerLauncher
{
    internal class Program
    {

        private static async Task Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Empty args for pipe name!");
                return;
            }

            string pipeName = args[0];
            // Extra names are ignored, so "a,b,c" still uses a and b.
            var pipes = pipeName.Split(',');
            if (pipes.Length < 2)
            {
                Console.WriteLine("Invalid args for pipe name!");
                return;
            }

            var launcher = new LanguageServerLauncher(pipes[0], pipes[1]);
            launcher.WaitForServerExit();
        }
    }


}
