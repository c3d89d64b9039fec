using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{        
  /// <summary>
  /// This interface is a special call-in interface, sender (source) of the events
  /// and specific with regard to the ACQ process (in contrary to, for example,
  /// something like the BrokerHelper or the devicestore). The AcqWork framework offers
  /// specific services and support for any kind of device and this interface enables
  /// sending and receiving notifications for managed debices. This interface is the most
  /// common interface.
  /// </summary>
  [Guid("0331C42A-247F-4348-957A-873FCDCC4372")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlIFBase : IRCControlIFBaseEvents
  {   
    #region Call-In Methods

    /// <summary>
    /// Call into the managed models to set connection information. This IRCConnectionInfo 
    /// contains information like the LAN address of the device.
    /// </summary>
    /// <param name="connectionInfo">Connection Information class.</param>
      void SetConnectionInfo(IRCConnectionInfo connectionInfo);
      
      /// <summary>
    /// Call into the managed devices to set configuration settings (persist data). An
    /// example is RIS (Rapid Integration System) uses this call (SampleRate) to set maximum
    /// channel speed. This persisting of data uses the XMLPersistStore mechanism
    /// internal to AcqWork.
    /// </summary>
    /// <param name="xmlConfigSettings">XSLT-based XML.</param>
      void SetConfigSettings(string xmlConfigSettings);

       /// <summary>
    /// Call into the managed devices to notify to initialize.
    /// </summary>
    void InitializeDevice();

    /// <summary>
    /// Call into the managed devices to download configuration settings. 
    /// An example is RIS providing time axis information using this call.
    /// </summary>
    /// <param name="xmlConfigSettings">XML formatted configuration settings.</param>
    void DownloadConfigSettings(string xmlConfigSettings);

    /// <summary>
    /// Call into the managed devices to terminate the device.
    /// </summary>
    void TerminateDevice();

    /// <summary>
    /// Call into the managed devices to start the run.
    /// </summary>
    void StartRun();

    /// <summary>
    /// Call into the managed devices to abort the run.
    /// </summary>
    void AbortRun();

    /// <summary>
    /// Call into the managed code for setting the the instrument Temp path & the instrument ID
    /// </summary>
    void SetInstrumentInfo(string tempPath, string instID);
    #endregion
  }
}
