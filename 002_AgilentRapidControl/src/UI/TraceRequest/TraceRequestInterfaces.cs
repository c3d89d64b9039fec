using System;
using System.Linq;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.UI.TraceRequest
{
    #region TraceSourceDeviceInfo_Interfaces

    /// <summary>
    /// This identifies the device a returned trace came from.
    /// </summary>
    [ComVisible(true)]
    [Guid("BB9E059A-47C0-4e97-9E62-D449D3310E12")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceSourceDeviceInfo
    {
        String ModuleID { get; }
        String DisplayName { get; }
        String DeviceName { get; }
        Int32 DeviceNumber { get; }
    }

    #endregion TraceSourceDeviceInfo_Interfaces

    #region TraceRequestInfo_Interfaces

    [ComVisible(true)]
    [Guid("F84C89C3-9CA4-4448-B62E-88EF3A184159")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceRequestInfo
    {
        /// <summary>
        /// Each flag selects one trace kind, and a matching result array exists for each in
        /// IRCTraceRequestResult.
        /// </summary>
        Boolean RequestChromTraces { get; }
        Boolean RequestAuxTraces { get; }
        Boolean RequestUVSpectrumTraces { get; }
    }

    #endregion TraceRequestInfo_Interfaces

    #region TraceRequestResult_Interfaces

    /// <summary>
    /// A Guid on an enum only tags its type-library entry; the values are 0 to 3 in declaration
    /// order and must stay in that order.
    /// </summary>
    [ComVisible(true)]
    [Guid("1FCF96C6-CB81-46c9-B22B-3A3E5E7D4C55")]
    public enum ETraceRequestResult
    {
        /// <summary>
        /// OK response from user. Trace is loaded.
        /// </summary>
        eOK,

        /// <summary>
        /// User response with Cancel. Nothing to do.
        /// </summary>
        eCancel,

        /// <summary>
        /// Missing permission need to read the trace from the system.
        /// </summary>
        eMissingPermission,
        
        /// <summary>
        /// Serious error. stop executing and close progross bar.
        /// </summary>
        eFault
    }

    [ComVisible(true)]
    [Guid("40AB2F09-2EAB-498d-90AF-92AEAE17E0A0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAuxTraceRequestResult
    {
        IRCTraceSourceDeviceInfo DeviceInfo { get; }

        IRCAuxTraceInfo TraceInfo { get; }

        /// <summary>
        /// TimeData and AuxData are separate arrays, so an implementation has to keep them paired
        /// index by index.
        /// </summary>
        double[] TimeData { get; }

        double[] AuxData { get; }
    }

    [ComVisible(true)]
    [Guid("D2E44D30-4B7D-46e5-AB46-BCD1C663C626")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCChromTraceRequestResult
    {
        IRCTraceSourceDeviceInfo DeviceInfo { get; }

        IRCChromTraceInfo TraceInfo { get; }

        /// <summary>
        /// Same pairing as the aux result: TimeData and ChromData are read index by index.
        /// </summary>
        double[] TimeData { get; }

        double[] ChromData { get; }
    }

    [ComVisible(true)]
    [Guid("0F94F363-C1E5-451e-885E-D6159CF9BAD0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectrumTraceRequestResult
    {
        IRCTraceSourceDeviceInfo DeviceInfo { get; }

        IRCUVSpectrumTraceInfo TraceInfo { get; }

        /// <summary>
        /// Spectra carry their own data objects and have no separate time array.
        /// </summary>
        IRCUVSpectra[] SpectraData { get; }
    }

    /// <summary>
    /// Interface between UI component and SW component that actually stores traces. 
    /// The user can request traces at any time. The traces are supposedly stored in 
    /// in the SW component.
    /// </summary>
    [ComVisible(true)]
    [Guid("E65EEBEB-3EC5-493c-A435-84B812B05576")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceRequestResult
    {
        /// <summary>
        /// The trace arrays are only meaningful when RequestResult is eOK.
        /// </summary>
        ETraceRequestResult RequestResult { get; }

        IRCChromTraceRequestResult[] ChromTraces { get; }
        
        IRCAuxTraceRequestResult[] AuxTraces { get; }

        IRCUVSpectrumTraceRequestResult[] SpectrumTraces { get; }
    }

    #endregion TraceRequestResult_Interfaces

    /// <summary>
    /// Interface from a component that will present a user interface
    /// (providing a list of traces available in the cache and requesting the
    /// list of traces to load).
    /// </summary>
    [ComVisible(true)]
    [Guid("9141B3A7-0397-4e97-AF25-1BAD13986055")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUITraceProvider
    {
        /// <summary>
        /// The result comes back through an out parameter, because a dual interface returns HRESULT
        /// at the COM boundary.
        /// </summary>
        void RequestTraces(IRCTraceRequestInfo requestInfo, out IRCTraceRequestResult requestResult);
    }
}
