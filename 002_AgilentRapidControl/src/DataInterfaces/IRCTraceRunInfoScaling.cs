namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCChromTraceRunInfoScaling is an interface that describes elements
    /// that we need to specify when selecting a data scale type when acquiring data.
    /// </summary>
    [ComVisible(true)]
    [Guid("C1674783-2D2E-40f8-8CBC-FA12E994701A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceRunInfoScaling
    {
        /// <summary>
        /// TraceScaleType indicates what scale we want to use when acquiring data.
        /// 0 = Automatic
        /// 1 = Factor
        /// 2 = Extended Range
        /// 3 = Maximum Range
        /// </summary>
        [DispId(1)]
        int TraceScaleType
        {
            get;
            // Plain int codes: 0 Automatic, 1 Factor, 2 Extended Range, 3 Maximum Range; no other
            // values are documented.
            set;
        }

        /// <summary>
        /// TraceMinScaleRange is the minimum range we should use when acquiring data.
        /// This range is used when the "Use Recommended Scale Factor" is unchecked
        /// at the time of acquiring a method... "Extended Range"
        /// </summary>
        [DispId(2)]
        double TraceMinScaleRange
        {
            get;
            // Per the XML comment, applies when the recommended scale factor is not used (Extended
            // Range).
            set;
        }

        /// <summary>
        /// TraceMaxScaleRange is the maximum range we should use when acquiring data.  
        /// This is used when the "Use Recommended Scale Factor" is checked at the time
        /// of acquiring a method... "CSD Recommended"
        /// </summary>
        [DispId(3)]
        double TraceMaxScaleRange
        {
            get;
            // Per the XML comment, applies when the recommended scale factor is used.
            set;
        }
    }
}
