using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Services;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class InstallGcFirmwareCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            var args = ConnectionArguments.Parse(arguments);
            CommandResult refusal = args.Refusal();
            if (refusal != null)
            {
                return refusal;
            }

            string type;
            // A missing type leaves null, which falls to the default case. Values keep their case,
            // so "Main_Board" is not accepted.
            args.Values.TryGetValue("type", out type);
            ugc_fwupdate_cliService service;
            switch (type)
            {
                case "main_board":
                    // The password is always empty; authentication rests on the key files set
                    // below.
                    service = new ugc_mainboard_fwupdate_cliService(args.Ip, args.Port, args.Account, "");
                    break;
                case "chan1":
                case "chan2":
                case "chan3":
                case "chan4":
                    service = new ugc_channel_fwupdate_service(args.Ip, args.Port, args.Account, "");
                    break;
                case "pump1":
                case "pump2":
                    service = new ugc_pumpboard_fwupdate_cliService(args.Ip, args.Port, args.Account, "");
                    break;
                case "gasifier":
                    service = new ugc_gasifier_fwupdate_service(args.Ip, args.Port, args.Account, "");
                    break;
                case "cb":
                    service = new ugc_fieldcase_fwupdate_service(args.Ip, args.Port, args.Account, "");
                    break;
                default:
                    return new CommandResult { ResultCode = ResultCode.PARAM_ERROR, Message = "The firmware type is not supported:" + type };
            }

            string path;
            // The paths are set only when given; otherwise the service keeps its own values.
            if (args.Values.TryGetValue("sourcepath", out path))
            {
                service.FirmwareFileSourcePath = path;
            }

            if (args.Values.TryGetValue("targetpath", out path))
            {
                service.FirmwareFileTargetPath = path;
            }

            // This is empty when no key file is configured or the file does not exist.
            service.PrivateKeyFileArray = AppConfigHelper.GetPrivateKey();
            service.FirmwareType = type;
            // Options are lower-cased by Parse, so "-V" and "-A" count too. "-a" turns the reboot
            // off.
            service.Verbose = args.Options.Contains("-v");
            service.Reboot = !args.Options.Contains("-a");
            return service.InstallFirmwareToGc();
        }
    }
}
