using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Program.Tests.ZennoNiaRegistrationConsole
{
    // Main writes to Console and sets Environment.ExitCode: tests that capture them share one collection.
    [Collection("Console")]
    public class RegistrationConsoleTests
    {
        // Runs ZennoNia.RegistrationConsole through its own entry point; returns what it printed and its exit code.
        private static (string Output, int ExitCode) Run(params string[] args)
        {
            MethodInfo main = Assembly.Load(new AssemblyName("ZennoNia.RegistrationConsole")).EntryPoint;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Environment.ExitCode = 0;
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
                return (output.ToString(), Environment.ExitCode);
            }
            finally
            {
                Console.SetOut(console);
                Environment.ExitCode = 0;
            }
        }

        [Fact]
        public void Category_RegistrationRefuses_PrintsNothingAndExitsOne()
        {
            var (output, exitCode) = Run("product_category=VSE");

            Assert.Equal("", output);
            Assert.Equal(1, exitCode);
        }

        [Fact]
        public void NoCategory_PrintsUsageAndExitsZero()
        {
            var (output, exitCode) = Run();

            Assert.StartsWith(Environment.NewLine + "Usage: " + Environment.NewLine, output);
            Assert.EndsWith("IxteZo, IxteZoUpgrade, 3Play, VSE, TalkShow, NdiConnect" + Environment.NewLine, output);
            Assert.Equal(0, exitCode);
        }

        // A later argument overrides an earlier, empty one.
        [Fact]
        public void LastCategoryGiven_GoesToRegistration()
        {
            var (output, exitCode) = Run("product_category=", "product_category=VSE");

            Assert.Equal("", output);
            Assert.Equal(1, exitCode);
        }
    }
}
