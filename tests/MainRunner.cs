using System;
using System.IO;

namespace IxdaRex.DataMaintainer.Tests
{
    /// <summary>
    /// Runs Program.Main as the command line would, capturing what it prints. Tests that use it
    /// share the "Console" collection, so they never run at the same time.
    /// </summary>
    public static class MainRunner
    {
        public static (int ExitCode, string Output) Run(params string[] args)
        {
            var original = Console.Out;
            using var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(original);
            }
        }
    }
}
