using System;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class WriteConfigCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            // No arguments is an error here, while ReadConfig with none lists every setting.
            if (arguments == null || arguments.Length == 0)
            {
                return new CommandResult { ResultCode = ResultCode.PARAM_ERROR, Message = "No key=value to write" };
            }

            foreach (string arg in arguments)
            {
                string[] keyValue = arg.Split(new[] { '=' }, 2);
                // An empty key is refused but an empty value is not: "key=" stores an empty
                // string.
                if (keyValue.Length < 2 || string.IsNullOrWhiteSpace(keyValue[0]))
                {
                    return new CommandResult { ResultCode = ResultCode.PARAM_ERROR, Message = "Invalid argument:" + arg };
                }

                // Each pair is saved as soon as it is read, so when a later argument is invalid
                // the earlier pairs stay written.
                AppConfigHelper.SetValueByKey(keyValue[0].ToLower().Trim(), keyValue[1].Trim());
                Console.WriteLine(keyValue[0].ToLower().Trim() + "=" + keyValue[1].Trim());
            }

            return new CommandResult { ResultCode = ResultCode.OK, Message = "Success" };
        }
    }
}
