using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Defines a consumer of database views.  Basically
    /// will be a VM of some sort that will want to 
    /// bind to a IRCDatabaseView to display information.
    /// </summary>
    [ComVisible(false)]
    public interface IRCDatabaseViewConsumer : IRCIFBase
    {
        /// <summary>
        /// A driver will implement the Consume method to consume
        /// a requested view request.
        /// </summary>
        /// <remarks>
        /// The consumer should retrieve the query in which a signature
        /// verifies that the consumer intended to receive without the
        /// provider necessarily knowing details of those requests.
        /// </remarks>
        void Consume(IRCDatabaseViewProvider provider);
    }
}
