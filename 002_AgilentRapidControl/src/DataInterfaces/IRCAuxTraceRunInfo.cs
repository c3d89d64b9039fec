/*
 * Run settings for an aux trace: a run-time adjustment flag, plus scaling and post-run acquisition
 * settings that are each held as their own interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("F8D2A36B-8BE1-4066-9AE6-5D69B23FEBD5")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCAuxTraceRunInfo : IRCTraceRunInfoBase
  {
    bool AdjustRunTime { get; set; }
    IRCTraceRunInfoScaling Scaling { get; set; }
    IRCTraceRunInfoPostRunACQ PostRunACQ { get; set; }
  }
}
