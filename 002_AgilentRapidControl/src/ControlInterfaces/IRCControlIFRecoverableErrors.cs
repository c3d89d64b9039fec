using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// This interface enables the definition of recoverable errors. It is used for
    /// error recovery handling
    /// </summary>
    [Guid("5C880330-AAAF-4188-8929-ECE2434F1BD1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRCControlIFRecoverableErrors
    {
        /// <summary>
        /// Set recoverable errors behavior.
        /// </summary>
        /// <param name="behavior">Recoverable error behavior.</param>
        void SetRecoverableErrorsBehavior(IRCRecoverableErrorBehavior[] behavior);
    }
}
