/*
 * Exception types that carry a numeric code in HResult alongside their message. RCControlException
 * takes one of its RCActions values as that code. RCFatalException always uses one fixed code, and
 * RCNotImplementedException another. The unchecked casts let hex constants above int.MaxValue be
 * stored as negative int values.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.Types
{
	[ComVisible(false)]	
	public class RCControlException : System.ApplicationException
    {
		public enum RCActions
		{
			LogAndAbortSequence = unchecked((int)0x8A001001),
			LogAndAbortCurrentRunOnly = unchecked((int)0x8A001002),
			LogAndAbortSequenceAfterRunCompletes = unchecked((int)0x8A001003),
			LogWarningMessage = unchecked((int)0x8A001004),
			LogInformationMessage = unchecked((int)0x8A001005),
			LogDataAuditTrailEntry = unchecked((int)0x8A001006),
            LogAndUserStoppedCurrentRun = unchecked((int)0x8A001007)
		}

        public RCControlException(RCActions lActionCode, string strErrorMessage) :
            base(strErrorMessage)
        {
            HResult = (int)lActionCode;
        }

        /// <summary>
        /// Joins both messages with a line break, so "Pump stalled" with an inner "Timeout" gives
        /// the two texts on separate lines. ex must not be null, because its Message is read before
        /// the base constructor runs.
        /// </summary>
        public RCControlException(RCActions lActionCode, string strErrorMessage, System.Exception ex) :
            base(strErrorMessage + "\n" + ex.Message, ex)
        {
            HResult = (int)lActionCode;
        }

        public RCControlException(RCActions lActionCode, System.Exception ex) :
            base(ex.Message, ex)
        {
            HResult = (int)lActionCode;
        }
    }

	/// <summary>
	/// Obsolete without error set, so uses still compile and only produce a warning.
	/// </summary>
	[ComVisible(false)]	
	[System.Obsolete("This has been depreciated. Use System.NotImplementedException instead.")]
    public class RCNotImplementedException : System.ApplicationException
    {
        public RCNotImplementedException() :
            base("")
        {
            HResult = unchecked((int)0x80000001);
        }
    }

	[ComVisible(false)]
	public class RCFatalException : System.ApplicationException
    {
        public RCFatalException(string strErrorMessage) :
            base(strErrorMessage)
        {
            HResult = unchecked((int)0x8A002001);
        }

        public RCFatalException(string strErrorMessage, System.Exception ex) :
            base(strErrorMessage + "\n" + ex.Message, ex)
        {
            HResult = unchecked((int)0x8A002001);
        }

        public RCFatalException(System.Exception ex) :
            base(ex.Message, ex)
        {
            HResult = unchecked((int)0x8A002001);
        }
    }
}
