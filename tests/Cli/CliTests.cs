using System;
using System.IO;
using ugc_fwupdate_cli.CommandHandler;
using Xunit;

namespace Tests.Cli
{
    [Collection("Console")]
    public class CliTests
    {
        // Runs the program's own start (Main) and returns its result code and what it printed.
        internal static (int Code, string Output) Run(params string[] args)
        {
            var previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var code = (int)typeof(CommandFactory).Assembly.EntryPoint.Invoke(null, new object[] { args });
                return (code, output.ToString());
            }
            finally
            {
                Console.SetOut(previous);
            }
        }

        [Fact]
        public void HelpPrintsTheUsage()
        {
            var (code, output) = Run("help");
            Assert.Equal(0, code);
            Assert.Contains("type: The type of firmware you like to install:main_board", output);
        }

        [Fact]
        public void UnknownCommandIsRefusedWithTheHelp()
        {
            var (_, output) = Run("bogus");
            Assert.Contains("The command is not supported:", output);
            Assert.Contains("Install firmware", output);
            Assert.Contains("ResultCode:0,ResultMessage:Success", output);
        }

        [Fact]
        public void WriteConfigThenReadConfigRoundTrips()
        {
            var value = "v" + Guid.NewGuid().ToString("N");
            Assert.Equal(0, Run("write_config", "roundtrip=" + value).Code);
            var (code, output) = Run("rc", "roundtrip");
            Assert.Equal(0, code);
            Assert.Contains("roundtrip=" + value, output);
            Assert.Equal(-2, Run("read_config", "nosuchkey").Code);
        }

        [Theory]
        [InlineData("clean_log")]
        [InlineData("install")]
        [InlineData("version")]
        public void EmptyIpIsRefused(string command)
        {
            var (code, output) = Run(command, "ip=", "type=main_board");
            Assert.Equal(-1, code);
            Assert.Contains("Ip should not be null", output);
        }

        [Theory]
        [InlineData("clean_log")]
        [InlineData("reboot")]
        public void UnreachableInstrumentFails(string command)
        {
            Assert.Equal(-1, Run(command, "ip=127.0.0.1", "port=1").Code);
        }
    }
}
