namespace Agilent.RapidControl.DataInterfaces
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCValueAnnotationBase is an interface to 
    /// inform a Rapid Control Program of a set of annotation values that it
    /// should support.
    /// </summary>
    [ComVisible(true)]
    [Guid("4B491E8A-43F0-4085-9B2A-895AED7E3192")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCValueAnnotationBase
    {
        /// <summary>
        /// This is the x1 X Value.
        /// </summary>
        [DispId(1)]
        double XValue
        {
            // Valid only when XValueSpecified is true.
            get;
        }

        /// <summary>
        /// Specifies if this XValue is specified.
        /// </summary>
        [DispId(2)]
        bool XValueSpecified
        {
            // Check this flag before reading XValue.
            get;
        }

        /// <summary>
        /// Describe the YValue for x1,y1.
        /// </summary>
        [DispId(3)]
        double YValue
        {
            // Valid only when YValueSpecified is true.
            get;
        }

        /// <summary>
        /// Specifies if this YValue is specified.
        /// </summary>
        [DispId(4)]
        bool YValueSpecified
        {
            // Check this flag before reading YValue.
            get;
        }
    }
}
