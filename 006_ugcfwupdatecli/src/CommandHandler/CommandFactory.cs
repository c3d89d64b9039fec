/*
 * Maps a command name typed on the command line to a new handler instance, with several aliases
 * accepted for the config commands.
 */
using System;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class CommandFactory
    {
        public static ComandHandler GetCommandByType(string commandType)
        {
            // Matching is case-insensitive, so "WC" and "WriteConfig" both reach
            // WriteConfigCommandHandler; a null commandType throws here instead of reaching
            // default.
            switch (commandType.ToLower())
            {

                case "write_config":
                case "wc":
                case "writeconfig":
                    return new WriteConfigCommandHandler();


                case "rc":
                case "read_config":
                case "readconfig":
                    return new ReadConfigCommandHandler();


                case "install":
                    return new InstallGcFirmwareCommandHandler();

                case "help":
                    return new HelpCommandHandler();

                case "reboot":
                    return new RebootCommandHandler();

                case "version":
                    return new VersionCommandHandler();
               
                case "clean_log":
                    return new CleanLogCommandHandler();

                case "performance":
                    return new SystemPerformaceCommandHandler();

                // Unrecognized names yield null rather than an exception, so the result must be
                // checked before Execute is called.
                default:
                    return null;
            }
        }
    }
}
