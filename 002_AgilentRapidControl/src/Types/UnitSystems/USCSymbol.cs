/*
 * String constants for US customary unit symbols; inch and foot hold the short forms in and ft.
 */
using System;

namespace Agilent.RapidControl.Types.UnitSystems
{
    public static class USCSymbol
    {
        public const String psi = "psi";
        public const String lbf = "lbf";
        public const String lb = "lb";
        public const String inch = "in";
        public const String foot = "ft";
        public const String Fahrenheit = "°F";
    }
}
