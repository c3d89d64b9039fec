using System;
using ugc_fwupdate_cli.CommandHandler;
using ugc_fwupdate_cli.Models;

namespace ugc_fwupdate_cli
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            SystemConstants.ConsoleModel = true;
            var type = "";
            string[] newArgs = null;
            ComandHandler comand;
            if (args.Length != 0)
            {
                type = args[0];
                newArgs = new string[args.Length - 1];
                for (var i = 0; i < args.Length - 1; i++)
                {
                    newArgs[i] = args[i + 1];
                }
            }
            else
            {
                type = "";
            }

            comand = null;
            while (string.IsNullOrWhiteSpace(type))
            {
                Console.WriteLine("Please provide command type:");
                type = Console.ReadLine();
                if (string.IsNullOrWhiteSpace(type))
                {
                    Console.WriteLine("Command type should not be null.");
                    var help = new HelpCommandHandler();
                    help.Execute(newArgs);
                    continue;
                }

                comand = CommandFactory.GetCommandByType(type);

                if (comand == null)
                {
                    Console.WriteLine("The command is not supported:");
                    type = "";

                    var help = new HelpCommandHandler();
                    help.Execute(newArgs);
                }

            }

            if (comand == null)
            {
                comand = CommandFactory.GetCommandByType(type);
            }

            if (comand == null)
            {
                Console.WriteLine("The command is not supported:");
                type = "";

                var help = new HelpCommandHandler();
                var hr = help.Execute(newArgs);
                Console.WriteLine($"ResultCode:{hr.ResultCode},ResultMessage:{hr.Message}");
                return hr.ResultCode;
            }

            var cmr = comand.Execute(newArgs);
            Console.WriteLine($"ResultCode:{cmr.ResultCode},ResultMessage:{cmr.Message}");
            return cmr.ResultCode;
        }
    }
}
