namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCRunContextInformation type is an interface to describe the details of the
    /// current run context of a device when an injection is done. 
    /// 
    /// NOTES
    /// 
    /// All values have an associated value you can query to determine if the property was 
    /// setup for the current run context.
    /// 
    /// For example if a method has "NULL" for the PretreatmentID, and PretreatmentIDSpecified
    /// boolean value will be "FALSE", meaning no pretreatment ID was involved with the method and/or run.
    /// </summary>
    [ComVisible(true)]
    [Guid("FA70A3D8-B8BA-4BB1-96A4-C718B1F1795A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCRunContextInformation: IRCInitializeDeviceFlags
    {
        // MethodID
        [DispId(4)]
        string MethodID
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(5)]
        bool MethodIDSpecified
        {
            // False means MethodID is not valid for this run.
            get;
        }

        // MethodName
        [DispId(6)]
        string MethodName
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(7)]
        bool MethodNameSpecified
        {
            // False means MethodName is not valid for this run.
            get;
        }

        // PretreatmentID
        [DispId(8)]
        string PretreatmentID
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(9)]
        bool PretreatmentIDSpecified
        {
            // False means PretreatmentID is not valid for this run.
            get;
        }

        // PretreatmentName
        [DispId(10)]
        string PretreatmentName
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(11)]
        bool PretreatmentNameSpecified
        {
            // False means PretreatmentName is not valid for this run.
            get;
        }

        // ProjectName
        [DispId(12)]
        string ProjectName
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(13)]
        bool ProjectNameSpecified
        {
            // False means ProjectName is not valid for this run.
            get;
        }

        // UserName
        [DispId(14)]
        string UserName
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(15)]
        bool UserNameSpecified
        {
            // False means UserName is not valid for this run.
            get;
        }

        // SequenceName
        [DispId(16)]
        string SequenceName
        {
            // The XML note says each value here has a paired ...Specified flag; check that flag
            // first, since null means not set up for this run.
            get;
        }
        [DispId(17)]
        bool SequenceNameSpecified
        {
            // False means SequenceName is not valid for this run.
            get;
        }
    }
}
