/*
 * Describes time-stamped markers on monitor trace data: a base marker that carries only a time, an
 * annotation marker that adds text, and a trace info extension that exposes an array of markers.
 */
using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.TraceMarker
{
    [ComVisible(true)]
    [Guid("1A1A33CC-8F7D-42fd-B3BE-75D681421E93")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceDataMarker
    {
        Double Time { get; }
    }

    [ComVisible(true)]
    [Guid("ACFCF21B-A892-4ec0-A01E-44A6C4E387F6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnnotationTraceDataMarker : IRCTraceDataMarker
    {
        String Text { get; }
    }

    [ComVisible(true)]
    [Guid("6044F886-A55D-4b33-A85D-37069CCCCDD2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMonitorTraceDataInfoMarker : IRCMonitorTraceDataInfo
    {
        /// <summary>
        /// The array is typed to the base marker, so test each element for
        /// IRCAnnotationTraceDataMarker before reading Text.
        /// </summary>
        IRCTraceDataMarker[] MonitorTraceDataMarker { get; }
    }

}
