using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// This class provides access to uploading information from a managed device, the method.
    /// </summary>
  [Guid("A7ECAEA3-F195-48d4-A1ED-095AC84B0C89")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlMethodUpload : IRCControlIFBase
  {

    /// <summary>
    /// Description of method.  This should be implemented as a C++ block in the labcontrol folder named methodupload.cpp.
    /// This method enables the device to report and store (upload) the method parameters (for example)
    /// with the sample in the ACQ console.
    /// Some instrumentes (FCAS, NGA) use a COM call that goes to the labcontrol
    /// source folder and posted in the C++ file. The C++ file can continue to invoke a
    /// file copy or database query as necessary.
    /// </summary>
    /// <example> Example C++ file (methodupload.cpp)
    ///\#include "stdafx.h"
    ///\#include <Labcontrol.h>
    ///
    ///HRESULT __stdcall CControl::UploadSettings (BSTR *xmlString) {
    ///    return S_OK;
    ///}</example>
    void UploadSettings(out string xmlMethod);
  }
}
