using System;
using System.Threading;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Services;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.CommandHandler
{
    public class SystemPerformaceCommandHandler : ComandHandler
    {
        public override CommandResult Execute(string[] arguments)
        {
            var args = ConnectionArguments.Parse(arguments);
            CommandResult refusal = args.Refusal();
            if (refusal != null)
            {
                return refusal;
            }

            var service = new ugc_performance_service
            {
                HostIp = args.Ip,
                Port = args.Port,
                UserName = args.Account,
                PrivateKeyFileArray = AppConfigHelper.GetPrivateKey()
            };
            // The thread is a background one, so it never keeps the process alive. Join below has
            // no timeout and waits until StartSendTopCommand sees Stop and returns.
            var worker = new Thread(service.StartSendTopCommand) { IsBackground = true };
            worker.Start();
            Console.WriteLine("Press Enter to stop recording");
            // When input is redirected and already at its end, ReadLine returns null at once and
            // recording stops straight away.
            Console.ReadLine();
            service.Stop = true;
            worker.Join();
            return new CommandResult { ResultCode = ResultCode.OK, Message = "Success" };
        }
    }
}
