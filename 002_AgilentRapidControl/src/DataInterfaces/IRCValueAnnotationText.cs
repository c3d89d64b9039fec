namespace Agilent.RapidControl.DataInterfaces
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCValueAnnotationText is an interface to 
    /// inform a Rapid Control Program of a text value that we wish.
    /// </summary>
    [ComVisible(true)]
    [Guid("C9AA2A18-541B-473D-9553-353E26691CFA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCValueAnnotationText :
        IRCValueAnnotationBase
    {
        /// <summary>
        /// This is the "Text" used to describe this value - if applicable.
        /// </summary>
        [DispId(1)]
        string Text
        {
            // The annotation text, if any.
            get;
        }
    }
}
