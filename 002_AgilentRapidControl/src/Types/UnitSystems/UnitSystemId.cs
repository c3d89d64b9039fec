/*
 * Constants naming unit systems; each value matches its member's name exactly, and as constants
 * they are compiled into every caller that uses them.
 */
using System;

namespace Agilent.RapidControl.Types.UnitSystems
{
    public static class UnitSystemId
    {
        public const String SI = "SI";
        public const String USC = "USC";
        public const String AgilentGC = "AgilentGC";
        public const String AgilentLC = "AgilentLC";
        public const String Generic = "Generic";
        public const String Undefined = "Undefined";
        public const String Null = "Null";
        public const String Numbers = "Numbers";
    }
}
