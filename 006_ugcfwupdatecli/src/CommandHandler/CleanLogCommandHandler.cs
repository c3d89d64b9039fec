/*
 * Builds the settings for a remote log clean from application config, lets command-line key=value
 * arguments override them, checks that an IP and an account remain, then runs
 * ugc_clean_log_cliservice.CleanLog over SSH with key authentication and turns its outcome into a
 * CommandResult. Config values win over the built-in defaults (port 22, account root), and
 * arguments win over config.
 */
using System;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class CleanLogCommandHandler: ComandHandler
    {
        
        public override Models.CommandResult Execute(string[] arguments)
        {
            // Starts as OK; each failing check below replaces the code and message and returns
            // early.
            Models.CommandResult result = new Models.CommandResult() { ResultCode = Models.ResultCode.OK, Message = "Success" };


           
            
            string ip = AppConfigHelper.GetValueByKey("ip");

            string port = "22";
            // The port is parsed with Convert.ToInt32 here and after every override, so a
            // non-numeric value throws FormatException instead of giving an ERROR result.
            int tempPort = Convert.ToInt32(port);

            if (!string.IsNullOrWhiteSpace(AppConfigHelper.GetValueByKey("port")))
            {
                port = AppConfigHelper.GetValueByKey("port");
                tempPort = Convert.ToInt32(port);
            }


            string account = "root";

            if (!string.IsNullOrWhiteSpace(AppConfigHelper.GetValueByKey("account")))
            {
                account = AppConfigHelper.GetValueByKey("account");
            }
            if (arguments.Length <= 0)
            {

            }
            else
            {
                foreach (string arg in arguments)
                {
                    // Only the text before the first '=' and the part up to any second '=' are
                    // used, and both are lowercased, so "IP=Host" sets ip to "host". An argument
                    // without '=' leaves the key empty and falls to default.
                    string[] keyValue = arg.Split('=');
                    string keyString = "";
                    string valueString = "";
                    if (keyValue.Length >= 2)
                    {
                        keyString = keyValue[0].ToLower().Trim();
                        valueString = keyValue[1].ToLower().Trim();
                    }
                    switch (keyString)
                    {

                        case "ip":

                            // An empty value keeps the earlier setting instead of clearing it; the
                            // same holds for port and account.
                            ip = string.IsNullOrWhiteSpace(valueString) ? ip : valueString;
                            break;
                        case "port":

                            port = string.IsNullOrWhiteSpace(valueString) ? port : valueString;
                            tempPort = Convert.ToInt32(port);
                            break;
                        case "account":
                        // "act" is accepted as a short form of account.
                        case "act":
                            account = string.IsNullOrWhiteSpace(valueString) ? account : valueString;
                            break;

                        default:
                            break;


                    }
                }
            }
            // Checked only after the overrides, so an IP missing from config can still come from
            // an argument.
            if (string.IsNullOrWhiteSpace(ip))
            {
                result.ResultCode = Models.ResultCode.ERROR;
                result.Message = "Ip should not be null";
                return result;


            }
            if (string.IsNullOrWhiteSpace(account))
            {
                result.ResultCode = Models.ResultCode.ERROR;
                result.Message = "Account should not be null";
                return result;


            }
            
            Services.ugc_clean_log_cliservice operation = new Services.ugc_clean_log_cliservice();
            operation.HostIp = ip;
            // Login relies on the private keys from config; the password is left empty.
            operation.Password = "";
            operation.PrivateKeyFileArray = AppConfigHelper.GetPrivateKey();
            operation.Port = tempPort;

            operation.UserName = account;
            if (!operation.CleanLog())
            {
                result.ResultCode = Models.ResultCode.ERROR;
                result.Message = "Clean log failed";
            }
            return result;
        }
    }
}
