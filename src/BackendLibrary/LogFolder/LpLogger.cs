/*
 * Writes info messages to standard error with an "I: " prefix, which keeps them off standard
 * output.
 */
using System;

namespace BackendLibrary.LogFolder
{
    public static class LpLogger
    {
        public static void LOG_I(string message)
        {
            Console.Error.WriteLine("I: " + message);
        }
    }
}
