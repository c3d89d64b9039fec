using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Interface to describe a driver's ability to provide
    /// <c>IRCDatabaseView</c>s based on generic internal databases
    /// running on a host PC.  This may include databases for subsequent
    /// instruments in an existing GC or LC chromatography environment.
    /// </summary>
    [ComVisible(false)]
    public interface IRCDatabaseViewProvider
    {
        /// <summary>
        /// Create a query for a Database view defining the type of database and columns
        /// that the client wants.  Other query methods define the context of
        /// the method and the Primary key.
        /// </summary>
        IRCDatabaseViewQuery GetQuery(EDatabaseViewType viewType,
                    IEnumerable<IRCKeyIdentification> requiredFields = null, 
                    IRCDatabaseViewProviderContext context = null);
        /// <summary>
        /// Returns the type of views supported by the supplier.
        /// </summary>
        IEnumerable<EDatabaseViewType> GetSupportedViewTypes(); 
    }
}
