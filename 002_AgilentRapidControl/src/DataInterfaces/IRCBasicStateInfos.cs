/*
 * Holds read-only string arrays of not-ready, error and offline messages.
 * StateInfoChangedEventHandler delivers an instance of it.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("C455D217-1151-4aad-A65C-E5164DA0FEDB")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCBasicStateInfos
  {
    string[] NotReadyInfo { get; }
    string[] ErrorInfo { get; }
    string[] OfflineInfo { get; }
  }
}
