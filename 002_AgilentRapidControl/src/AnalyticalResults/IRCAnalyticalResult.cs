using System.Runtime.InteropServices;

namespace Agilent.RapidControl.AnalyticalResults
{
    /// <summary>
    /// Container for the datafile result.
    /// The datafile result is an output file of the analytical instrument which is spooled to a location.
    /// </summary>
    [ComVisible(true)]
    [Guid("682A7C55-04A1-4390-A626-A2962B993243")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalDataFileResultData : IRCAnalyticalResultData
    {
        /// <summary>
        /// Gets the identifier of the data file which links all data file segments to one Data File Result. This identifier is independent of the device that produced the result.
        /// </summary>
        /// <remarks>
        /// Data File Result has an identifier to allow the device that produces the data file to influence the decision on the binary content of the resulting file. Because of stream mode or is
        /// feed forward scenario, Data File Result may be composed of data drops. These data drops have to be combined into a single file. This “join behavior” is decided by downstream providers.
        /// To support this decision the producer may change the identifier not the type of a data file result.
        /// </remarks> 
        string ID
        {
            // Segments sharing this ID are joined into one file by downstream providers; the
            // producer may change the ID to control that joining.
            get;
        }

        /// <summary>
        /// Gets the sequence number of the data file segment starting with the number 0 for the first segment.
        /// </summary>
        int SequenceNumber
        {
            // Starts at 0 for the first segment, so segments are ordered 0, 1, 2 when they are
            // joined.
            get;
        }

        /// <summary>
        /// Gets the type of the analytical data file result.
        /// </summary>
        /// <remarks>
        /// Extension to specify the binary content of the resulting file.
        /// </remarks>
        string Type
        {
            get;
        }

        /// <summary>
        /// Gets the data file segment of the resulting file.
        /// </summary>
        byte[] Content
        {
            // Holds one segment only, not the whole file.
            get;
        }
    }

    /// <summary>
    /// Base interface for result data information. Here in scenario "data padding" flag.
    /// </summary>
    [ComVisible(true)]
    [Guid("FD52E02C-6E00-4342-99B3-C3158807E536")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalResultDataInfo
    {
        /// <summary>
        /// Returns "End of Data" (true) or "Further Data" (false).
        /// </summary>
        bool EndOfData
        {
            // False means more data for the same result follows in a later call.
            get;
        }
    }

    /// <summary>
    /// Container for analytical result information.
    /// </summary>
    [ComVisible(true)]
    [Guid("47B7F51F-0196-4bbb-B3B1-853455A80DAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalResultInfo
    {
        /// <summary>
        /// Gets the result Analytical ID.
        /// This static id combined with the changing result run id identifies every Analytical Result in an run uniquely.
        /// </summary>
        string ID
        {
            // Unique within a run only when combined with the result run ID.
            get;
        }

        /// <summary>
        /// Gets the result name as specified in the configuration.
        /// This static name combined with the changing result ID identifies every result in an run uniquely.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the result description.
        /// </summary>
        string Description
        {
            get;
        }
    }


    /// <summary>
    /// Container for result run information of analytical result.
    /// </summary>
    [ComVisible(true)]
    [Guid("5DE830A9-53ED-4fb7-A82D-8228B9DD7CF0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalResultRunInfo
    {
        /// <summary>
        /// Gets the static result ID as specified in the configuration.
        /// This static ID combined with the result run ID, which is changing for each result, identifies every result in an run uniquely.
        /// </summary>
        string ID
        {
            get;
        }

        /// <summary>
        /// Indicates if user wants to receive results or not
        /// </summary>
        bool Acquire
        {
            get;
        }

        /// <summary>
        /// Gets the result name as specified in the configuration.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the result description defined by the user.
        /// </summary>
        string Description
        {
            get;
        }
    }

    /// <summary>
    /// Container for the instrument run diagnostic information.
    /// </summary>
    [ComVisible(true)]
    [Guid("8A5500A5-BE8F-45b9-B385-4AAEE12BD2B5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalRunDiagnosticResultData : IRCAnalyticalResultData
    {
        /// <summary>
        /// Gets diagnostic data (today the "EMF Conditions Log").
        /// </summary>
        Agilent.RapidControl.KeyValueInterfaces.IRCKeyValue[] Values
        {
            // Each entry is one key-value pair of diagnostic data.
            get;
        }
    }

    /// <summary>
    /// RapidControl interface for an analytical result configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("EBC325E3-75CD-46a9-B8BE-29110205AD53")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigIFAnalyticalResult
    {
        /// <summary>
        /// Retrieves the number of analytical results that are provided by the source.
        /// </summary>
        int GetTotalNumberOfAnalyticalResults();

        /// <summary>
        /// Retrieves a result configuration object of the resultNumber.
        /// </summary>
        void GetAnalyticalResultInfo(int resultNumber, out IRCAnalyticalResultInfo resultConfig);
    }



    /// <summary>
    /// RapidControl interface for analytical results.
    /// </summary>
    [ComVisible(true)]
    [Guid("1485A52B-CA81-437a-8ABA-D70EA1EA0918")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCControlAnalyticalResults
    {
        /// <summary>
        /// Retrieves the requested analytical results or an empty array, if no analytical results are available for the requested resultNumber.
        /// </summary>
        void GetAnalyticalResultData(int resultNumber, out IRCAnalyticalResultData[] resultData, out IRCAnalyticalResultDataInfo resultDataInfo);
    }
}
