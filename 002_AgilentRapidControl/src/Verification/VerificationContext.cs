using System;

namespace Agilent.RapidControl.Verification
{
    /// <summary>
    /// Contexts in which IsRequiredAttribute marks a key as required; combined as flags.
    /// </summary>
    [Flags]
    public enum VerificationContext
    {
        Consumable = 1,
        Column = 2,
        LC = 4,
        GC = 8
    }
}
