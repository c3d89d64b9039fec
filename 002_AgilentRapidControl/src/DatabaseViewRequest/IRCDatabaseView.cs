using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.KeyValueInterfaces;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Not visible to COM: it uses generic IEnumerable, so only managed callers can use it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IRCDatabaseView
    {
        /// <summary>
        /// Retrieve all of the records from the database view
        /// one at at time.  This record primarily is useful for cycling
        /// through the records of a database view in a sequenced basis.
        /// </summary>
        /// <returns>A set of records as keyvaluecollections.</returns>
        IEnumerable<IRCKeyValueCollection> GetRecords();
        /// <summary>
        /// Retrieve the number of specified columns in the Database view 
        /// </summary>
        int NumberOfColumns { get; }
        /// <summary>
        /// Retrieve the number of records/rows in the database view.
        /// </summary>
        int NumberOfRows { get; }
        /// <summary>
        /// Detemines if the database view is empty or not.
        /// </summary>
        bool IsEmpty { get; }
    }
}
