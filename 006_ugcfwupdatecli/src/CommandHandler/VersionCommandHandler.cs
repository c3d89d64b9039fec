using System;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Services;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class VersionCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            var args = ConnectionArguments.Parse(arguments);
            CommandResult refusal = args.Refusal();
            if (refusal != null)
            {
                return refusal;
            }

            var service = new ugc_fwupdate_cliService
            {
                HostIp = args.Ip,
                Port = args.Port,
                UserName = args.Account,
                Password = "",
                PrivateKeyFileArray = AppConfigHelper.GetPrivateKey()
            };
            CommandResult result = service.GetVersionInfo();
            var info = result.ExtraData as MicroGC990VersionInfo;
            // An OK result without version data is turned into an error, so the loop below never
            // reads a null info.version.
            if (result.ResultCode == ResultCode.OK && (info == null || info.version == null))
            {
                result.ResultCode = ResultCode.ERROR;
                result.Message = "No version info";
            }

            if (result.ResultCode != ResultCode.OK)
            {
                return result;
            }

            // This prints every public property of MicroGC990Version. A null value prints as
            // "Name: " with nothing after it.
            foreach (var property in typeof(MicroGC990Version).GetProperties())
            {
                Console.WriteLine(property.Name + ": " + property.GetValue(info.version));
            }

            // ExtraData still holds the version info for the caller.
            result.Message = "Success";
            return result;
        }
    }
}
