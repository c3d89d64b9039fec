using System;
using System.Configuration;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class ReadConfigCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                // Only the first argument is read, the rest are ignored. The key is lower-cased as
                // WriteConfig stores it.
                string key = arguments[0].ToLower().Trim();
                string value = AppConfigHelper.GetValueByKey(key);
                // Only a missing key is an error; a key stored with an empty value prints "key="
                // and succeeds.
                if (value == null)
                {
                    return new CommandResult { ResultCode = ResultCode.PARAM_ERROR, Message = "Key not found:" + key };
                }

                Console.WriteLine(key + "=" + value);
                return new CommandResult { ResultCode = ResultCode.OK, Message = "Success", ExtraData = value };
            }

            foreach (KeyValueConfigurationElement setting in AppConfigHelper.GetAllValues())
            {
                Console.WriteLine(setting.Key + "=" + setting.Value);
            }

            return new CommandResult { ResultCode = ResultCode.OK, Message = "Success" };
        }
    }
}
