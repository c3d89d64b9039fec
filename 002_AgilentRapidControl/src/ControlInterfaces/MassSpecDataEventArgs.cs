/*
 * Carries one trace's batch of mass spectrometer scans to event handlers, with a flag marking the
 * final batch.
 */
using System;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
    public class MassSpecDataEventArgs : EventArgs
    {
        public int TraceNumber { get; set; }
        public IRCMassSpecScan[] ScanData { get; set; }
        public bool EndOfData { get; set; }
    }
}
