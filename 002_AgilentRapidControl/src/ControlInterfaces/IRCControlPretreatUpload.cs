using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// This class provides access to uploading information from a managed device, the pretreat commands.
    /// </summary> 
  [Guid("71486E07-E0A8-4445-841B-0EA0BA4A4B98")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPretreatUpload : IRCControlIFBase
  {

    /// <summary>
    /// Description of pretreatment settings.  This should be implemented as a C++ block in the labcontrol folder named pretreatupload.cpp.
    /// This method enables the device to report (upload) the method parameters (for example)
    /// with the sample in the ACQ console. Some instrumentes (FCAS, NGA) use a COM call that 
    /// goes to the labcontrol source folder and posted in the C++ file. The C++ file can continue
    /// to invoke a  file copy or database query as necessary.
    /// </summary>
    /// <example>Example of pretreatupload.cpp
    ///\#include "stdafx.h"
    ///\#include <Labcontrol.h>
    /// 
    /// HRESULT __stdcall CControl::UploadPretreatSettings (BSTR *xmlString) {
    ///    return S_OK;}</example>
    void UploadPretreatSettings(out string xmlPretreat);
  }
}
