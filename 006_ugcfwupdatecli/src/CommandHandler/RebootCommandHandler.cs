using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Services;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class RebootCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            var args = ConnectionArguments.Parse(arguments);
            CommandResult refusal = args.Refusal();
            if (refusal != null)
            {
                return refusal;
            }

            var operation = new ugc_reboot_cliservice
            {
                HostIp = args.Ip,
                Port = args.Port,
                UserName = args.Account,
                Password = "",
                PrivateKeyFileArray = AppConfigHelper.GetPrivateKey()
            };
            if (!operation.Reboot())
            {
                return new CommandResult { ResultCode = ResultCode.ERROR, Message = "Cann't connect to " + args.Ip };
            }

            return new CommandResult { ResultCode = ResultCode.OK, Message = "Success" };
        }
    }
}
