/*
 * Prints usage text for the CLI's commands to the console and reports success. The aliases shown
 * match the names CommandFactory accepts, so adding or renaming a case there means updating this
 * text as well.
 */
using System;
using System.Linq;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class HelpCommandHandler:ComandHandler
    {
        /// <summary>
        /// Ignores arguments and always returns OK with message "Success"; the help text goes
        /// straight to the console rather than into the result's Message.
        /// </summary>
        public override Models.CommandResult Execute(string[] arguments)
        {
            Models.CommandResult result = new Models.CommandResult();
            result.ResultCode = ResultCode.OK;
            result.Message = "Success";
            // SystemConstants.Version is read once from the executing assembly's file version, so
            // the banner shows the running binary's version.
            Console.WriteLine(" Ugc firmware updatele cli provides config set/get operation,firmware install operation (Version:" + SystemConstants.Version + ")");

            Console.WriteLine("     Write config");

            // The three write forms correspond to the write_config, wc and writeconfig cases in
            // CommandFactory; each argument is given as one key=value pair.
            Console.WriteLine("         write_config [key1]=[value1] [key2]=[value2]... [keyN]=[valueN]");

            Console.WriteLine("         wc [key1]=[value1] [key2]=[value2]... [keyN]=[valueN]");

            Console.WriteLine("         writeconfig [key1]=[value1] [key2]=[value2]... [keyN]=[valueN]");


            Console.WriteLine("     Read config");

            Console.WriteLine("         read_config [key]");

            Console.WriteLine("         rc [key]");

            Console.WriteLine("         readconfig [key]");

            Console.WriteLine("     Install firmware");

            // Options start with a dash and come before the key=value pairs; -v and -a are the two
            // described.
            Console.WriteLine("         install -[option] [key=value]");
            Console.WriteLine("         The option may be -v/-a etc.");

            Console.WriteLine("             -v: If this option is added in command, the output will include all the output content from the target GC");

            Console.WriteLine("             -a: If this option is added in command, cli tool will not reboot target GC");


            Console.WriteLine("         The key may be ip/port/account/sourcepath/targetpath/type etc.");

            Console.WriteLine("             ip: The target GC ip address");

            Console.WriteLine("             port: The target GC connection port");

            Console.WriteLine("             account: The account to login to GC");
            

            Console.WriteLine("             sourcepath: The source of firmware");

            Console.WriteLine("             targetpath: The target path to be installed in the target GC");

            Console.WriteLine("             type: The type of firmware you like to install:main_board,chan1,chan2,chan3,chan4,pump1,pump2,gasifier,cb");

            Console.WriteLine("     Reboot Instrument");

            // reboot, clean_log and performance take only the connection keys ip, port and
            // account, unlike install, which also takes paths and a firmware type.
            Console.WriteLine("         reboot [key=value]");
            Console.WriteLine("         The key may be ip/port/account.");

            Console.WriteLine("             ip: The target GC ip address");

            Console.WriteLine("             port: The target GC connection port");

            Console.WriteLine("             account: The account to login to GC");


            // clean_log and performance have no short aliases in CommandFactory, so only these
            // spellings work.
            Console.WriteLine("     Clean Log");

            Console.WriteLine("         clean_log [key=value]");
            Console.WriteLine("         The key may be ip/port/account.");

            Console.WriteLine("             ip: The target GC ip address");

            Console.WriteLine("             port: The target GC connection port");

            Console.WriteLine("             account: The account to login to GC");

            Console.WriteLine("     Performance");

            Console.WriteLine("         performance [key=value]");
            Console.WriteLine("         The key may be ip/port/account.");

            Console.WriteLine("             ip: The target GC ip address");

            Console.WriteLine("             port: The target GC connection port");

            Console.WriteLine("             account: The account to login to GC");

            // help is matched only by this exact name, in any letter case, in CommandFactory.
            Console.WriteLine("     help");
            Console.WriteLine("         Show this description");

            return result;
        }
    }
}
