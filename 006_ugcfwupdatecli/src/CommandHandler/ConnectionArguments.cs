using System;
using System.Collections.Generic;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    /// <summary>
    /// The ip, port and account of the target GC, read from the config and then from key=value
    /// arguments as CleanLogCommandHandler reads them; other keys and -options are kept.
    /// </summary>
    public class ConnectionArguments
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Account { get; set; }
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public List<string> Options { get; } = new List<string>();

        public static ConnectionArguments Parse(string[] arguments)
        {
            // Precedence is: the defaults port 22 and account root, then the config, then the
            // arguments. The config's ip may be null.
            var result = new ConnectionArguments { Ip = AppConfigHelper.GetValueByKey("ip"), Port = 22, Account = "root" };
            if (!string.IsNullOrWhiteSpace(AppConfigHelper.GetValueByKey("port")))
            {
                // A port that is not a number, here or in an argument, makes Convert.ToInt32 throw
                // a FormatException.
                result.Port = Convert.ToInt32(AppConfigHelper.GetValueByKey("port"));
            }

            if (!string.IsNullOrWhiteSpace(AppConfigHelper.GetValueByKey("account")))
            {
                result.Account = AppConfigHelper.GetValueByKey("account");
            }

            foreach (string arg in arguments ?? new string[0])
            {
                // Splitting only at the first '=' lets a value hold '=': "targetpath=/a=b" gives
                // key "targetpath" and value "/a=b".
                string[] keyValue = arg.Split(new[] { '=' }, 2);
                if (keyValue.Length < 2)
                {
                    // An argument without '=' becomes an option, lower-cased, so "-V" is kept as
                    // "-v".
                    result.Options.Add(arg.Trim().ToLower());
                    continue;
                }

                string keyString = keyValue[0].ToLower().Trim();
                string valueString = keyValue[1].Trim();
                // An empty value is skipped, so "ip=" leaves the config's ip in place instead of
                // clearing it.
                if (string.IsNullOrWhiteSpace(valueString))
                {
                    continue;
                }

                switch (keyString)
                {
                    case "ip":
                        result.Ip = valueString;
                        break;
                    case "port":
                        result.Port = Convert.ToInt32(valueString);
                        break;
                    case "account":
                    case "act":
                        result.Account = valueString;
                        break;
                    default:
                        // Keys are lower-cased, so "Type=x" and "type=y" are one key and the later
                        // one wins.
                        result.Values[keyString] = valueString;
                        break;
                }
            }

            return result;
        }

        /// <summary>The refusal CleanLogCommandHandler gives for an empty ip or account, or null.</summary>
        public CommandResult Refusal()
        {
            // Ip is checked before Account; the port is not checked.
            if (string.IsNullOrWhiteSpace(Ip))
            {
                return new CommandResult { ResultCode = ResultCode.ERROR, Message = "Ip should not be null" };
            }

            if (string.IsNullOrWhiteSpace(Account))
            {
                return new CommandResult { ResultCode = ResultCode.ERROR, Message = "Account should not be null" };
            }

            return null;
        }
    }
}
