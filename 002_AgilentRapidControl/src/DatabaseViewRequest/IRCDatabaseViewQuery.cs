using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.KeyValueInterfaces;
using System.Linq;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Not visible to COM; it is used only by managed callers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IRCDatabaseViewQuery
    {
        /// <summary>
        /// This indicates the columns that the provider should
        /// give by key name and description.
        /// </summary>
        IRCKeyIdentificationCollection GetViewDescription();
        /// <summary>
        /// Generate a DatabaseView in response to an open query.
        /// </summary>
        IRCDatabaseView RetrieveView();
        /// <summary>
        /// This is an indication of the columns that make up
        /// the primary key to the viewer.
        /// </summary>
        IRCKeyIdentificationCollection GetPrimaryKey();
        /// <summary>
        /// Retrieve specific record from a view
        /// </summary>
        /// <param name="primaryKey">The primary key consists of key value pairs 
        /// key and values directly correlating with the keys and values from one record.
        /// </param>
        /// <returns>The requested record or null if the primary key is not found.</returns>
        IRCKeyValueCollection RetrieveRecord(IRCKeyValueCollection primaryKey);
    }
}
