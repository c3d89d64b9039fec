/*
 * String constants for SI base and derived unit symbols, plus units used with general or non-SI
 * conversion and other accepted units. Several values repeat strings from PrefixId: m, T, h and d
 * appear in both tables. A bare symbol string therefore cannot tell a unit from a prefix unless
 * the caller knows which table it came from. As constants, the values are compiled into callers,
 * so changing one requires rebuilding them.
 */
using System;

namespace Agilent.RapidControl.Types.UnitSystems
{
    public static class SISymbol
    {
        #region BaseUnits
        public const String m = "m";
        /// <summary>
        /// kg already includes the k prefix; the plain g symbol is declared further down.
        /// </summary>
        public const String kg = "kg";
        public const String s = "s";
        public const String A = "A";
        public const String K = "K";
        public const String mol = "mol";
        public const String cd = "cd";
        #endregion BaseUnits

        #region DerivedUnits
        public const String Hz = "Hz";
        public const String rad = "rad";
        public const String sr = "sr";
        public const String N = "N";
        public const String Pa = "Pa";
        public const String J = "J";
        public const String W = "W";
        public const String C = "C";
        public const String V = "V";
        public const String F = "F";
        /// <summary>
        /// Holds a non-ASCII character, so matching needs exactly that character.
        /// </summary>
        public const String Ohm = "Ω";
        public const String S = "S";
        public const String Wb = "Wb";
        public const String T = "T";
        public const String H = "H";
        public const String lm = "lm";
        public const String lx = "lx";
        public const String Bq = "Bq";
        public const String Gy = "Gy";
        public const String kat = "kat";
        #endregion DerivedUnits

        #region UnitsRequiredWithGeneralOrNonSIConversion
        public const String g = "g";
        public const String Da = "Da";
        public const String Celsius = "°C";
        public const String hour = "h";
        public const String min = "min";
        public const String day = "d";
        public const String liter = "L";
        #endregion UnitsRequiredWithGeneralOrNonSIConversion

        #region AcceptedUnits
        public const String deg = "deg";
        public const String arcmin = "arcmin";
        public const String arcsec = "arcsec";
        public const String gon = "gon";
        public const String bar = "bar";
        /// <summary>
        /// Its value is the liter and min strings joined by a slash.
        /// </summary>
        public const String volFlowRateLPM = "L/min";
        #endregion AcceptedUnits

        [Obsolete("Please do not use. Use UnitIdentifications.DimensionlessUnity, UnitIdentifications.Null to implement respective UnitEx-instances.")]
        public const String Empty = "";
    }
}
