/*
 * String constants for the SI prefix symbols, from Y down to y, used when building or comparing
 * unit symbols. They are compile-time constants, so their values are copied into every assembly
 * that references them, and changing one means rebuilding those callers.
 */
using System;

namespace Agilent.RapidControl.Types.UnitSystems
{
    public static class PrefixId
    {
        public const String Y = "Y";
        public const String Z = "Z";
        public const String E = "E";
        public const String P = "P";
        public const String T = "T";
        public const String G = "G";
        public const String M = "M";
        public const String k = "k";
        public const String h = "h";
        public const String da = "da";
        public const String Unity = "";
        public const String d = "d";
        public const String c = "c";
        public const String m = "m";
        /// <summary>
        /// Holds a non-ASCII character, so a text comparison only matches that exact character, not
        /// a look-alike.
        /// </summary>
        public const String my = "µ";
        public const String n = "n";
        public const String p = "p";
        public const String f = "f";
        public const String a = "a";
        public const String z = "z";
        public const String y = "y";
    }
}
