using System;
using System.Collections.Generic;

namespace Agilent.RapidControl.Types
{
    /// <summary>
    /// This exception is thrown if device or module capabilities etc. do not fulfill requirements specified in requirement objects
    /// e.g. if a component wants to use a RC module which is not supported by a pump.
    /// </summary>
    public class RCRequirementNotMetException : Exception
    {
        /// <summary>
        /// The default message lists no requirements, so Message gets no bracketed suffix.
        /// </summary>
        public RCRequirementNotMetException() : this("Requirements are not met.", null, null)
        { }


        /// <summary>
        /// Each entry describes one missing or unsupported requirement.
        /// </summary>
        public string[] UnsupportedRequirements { get; } = new string[0];


        /// <summary>
        /// The sequence is copied into a new array, so later changes to the caller's collection do
        /// not show; null keeps the empty array. Example: "Failed" with {"A","B"} gives Message
        /// "Failed [ A ; B ]".
        /// </summary>
        public RCRequirementNotMetException(string message, IEnumerable<string> unsupportedRequirements = null, Exception innerException = null) : base(message, innerException)
        {
            if (unsupportedRequirements != null)
                UnsupportedRequirements = new List<string>(unsupportedRequirements).ToArray();
        }


        /// <summary>
        /// Without this overload, passing a message and an inner exception by position would not
        /// compile, because Exception is not an IEnumerable&lt;string&gt;.
        /// </summary>
        public RCRequirementNotMetException(string message, Exception innerException) : this(message, null, innerException)
        { }


        /// <summary>
        /// Includes information about missing/unsupported requirements,
        /// if they were specified when exception was thrown.
        /// </summary>
        public override string Message => base.Message + (UnsupportedRequirements.Length > 0 
                                                            ? " [ " + string.Join(" ; ", UnsupportedRequirements) + " ]" 
                                                            : string.Empty);
    }
}
