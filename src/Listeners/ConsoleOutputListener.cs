/*
 * Sends each listener message to standard output as its own line.
 */
using System;

using Fenlalio.CommonLibrary.Listeners;

namespace AlneDex.BatchInput.Common.Listeners
{
    public class ConsoleOutputListener : IListener
    {
        public void Write(string message)
        {
            Console.WriteLine(message);
        }
    }
}
