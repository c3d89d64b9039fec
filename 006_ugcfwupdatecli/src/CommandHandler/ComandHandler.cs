/*
 * Base CLI command: unless overridden, Execute ignores its arguments and returns a NOT_IMPLEMENTED
 * result.
 */
namespace ugc_fwupdate_cli.CommandHandler
{
    public class ComandHandler
    {
        public virtual Models.CommandResult Execute(string[] arguments)
        {
            return new Models.CommandResult() { ResultCode = Models.ResultCode.NOT_IMPLEMENTED, Message = "Command not implemented" };
        }
    }
}
