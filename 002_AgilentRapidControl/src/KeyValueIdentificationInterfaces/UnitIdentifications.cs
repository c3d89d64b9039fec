/*
 * Builds and compares unit descriptions, each made of a localized name, a symbol, a unit-system id
 * and a prefix id. The factory methods turn a missing symbol, system or prefix into empty,
 * "Undefined" and empty, and the derived-unit factory turns lists of numerator and denominator
 * symbols into one symbol string. Predefined units are static fields. Equality everywhere goes
 * through one shared comparer that checks symbol, system and prefix but ignores the localized
 * name, so units that differ only in display name count as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	public static class UnitIdentifications
	{
		private static EqualForCalculationComparerClass s_EqualForCalculationComparer;

		#region 'static' factory members

		/// <summary>
		/// The prefix is put in front of the name and replaces any stored prefix id, while symbol
		/// and system stay: AddPrefix(SiLengthMeter, "k") gives name "km", symbol "m" and prefix
		/// "k".
		/// </summary>
		public static IRCKeyIdentificationUnitEx AddPrefix(this IRCKeyIdentificationUnitEx notPrefixedUnit, string unitPrefixId)
		{
		    return new UnitIdentification(unitPrefixId + notPrefixedUnit.Unit, notPrefixedUnit.UnitSymbol, notPrefixedUnit.UnitSystemId, unitPrefixId);
		}
		public static IRCKeyIdentificationUnitEx Create(string localizedName, string unitSymbol, string unitSystemId, string unitPrefixId = null)
		{
			// The name is kept exactly as given, null included; only symbol, system and prefix are
			// normalized.
			return new UnitIdentification(localizedName, unitSymbol ?? string.Empty, unitSystemId ?? "Undefined", unitPrefixId ?? string.Empty);
		}
		public static IRCKeyIdentificationUnitEx CreateNotLocalized(string unitSymbol, string unitSystemId, string unitPrefixId = null)
		{
			// The name is prefix plus symbol, except in the "Numbers" system where it is empty; a
			// null prefix concatenates as empty. SiMicroVolt gets name "µV", symbol "V" and prefix
			// "µ", and Numbers_pH gets an empty name with symbol "pH".
			return new UnitIdentification((unitSystemId == "Numbers") ? string.Empty : unitPrefixId + unitSymbol, unitSymbol ?? string.Empty, unitSystemId ?? "Undefined", unitPrefixId ?? string.Empty);
		}
		public static IRCKeyIdentificationUnitEx Copy(this IRCKeyIdentificationUnitEx unit)
		{
			return new UnitIdentification(unit.Unit, unit.UnitSymbol, unit.UnitSystemId, unit.UnitPrefixId);
		}
		public static IRCKeyIdentificationUnitEx CreateDerivedNotLocalized(IEnumerable<string> numeratorSymbols, IEnumerable<string> denominatorSymbols, string unitSystemId, string unitPrefixId = null)
		{
			// Only a null denominator list is rejected; a null numerator list is read as empty and
			// becomes "1".
			if (denominatorSymbols == null) throw new RCFatalException("denominatorSymbols must not be null", new ArgumentNullException("denominatorSymbols"));

			string[] n = numeratorSymbols as string[] ?? (new List<string>(numeratorSymbols ?? new string[] { })).ToArray();
			string[] d = denominatorSymbols as string[] ?? (new List<string>(denominatorSymbols)).ToArray();

			string Nu = symbolsToUnitStringComponent(n, false);
			string De = symbolsToUnitStringComponent(d, true);

			// An empty denominator adds no slash: numerator ["m"] with denominator ["s"] gives
			// "m/s", and an empty numerator with denominator ["s"] gives "1/s".
			string unitSymbol = (De != string.Empty) ? Nu + "/" + De : Nu;

			return CreateNotLocalized(unitSymbol, unitSystemId, unitPrefixId);
		}
		public static IRCKeyIdentificationUnitEx CreateDerivedNotLocalized(IEnumerable<string> numeratorSymbols, string unitSystemId, string unitPrefixId = null)
		{
			return CreateDerivedNotLocalized(numeratorSymbols, new string[]{}, unitSystemId, unitPrefixId);
		}
		/// <summary>
		/// Counts repeats of each symbol and writes the count as an exponent, so the numerator
		/// ["m","m","s"] gives "m²·s". Denominator terms are joined with "/", so "m" over
		/// ["s","kg"] becomes "m/s/kg". Terms follow the dictionary's enumeration order. An empty
		/// list gives "1" for a numerator and an empty string for a denominator; four or more of
		/// one symbol throw RCFatalException.
		/// </summary>
		private static string symbolsToUnitStringComponent(string[] unitSymbols, bool forDenominator)
		{
			if (unitSymbols.Length == 0)
			{
				if (!forDenominator)
					return "1";

				return string.Empty;
			}

			var unitDict = new Dictionary<string,int>(unitSymbols.Length);

			foreach (var us in unitSymbols)
			{
				if (unitDict.ContainsKey(us))
					unitDict[us] += 1;
				else
					unitDict[us] = 1;
			}

			var strDivs = new List<string>(unitDict.Count);

			foreach (var kvp in unitDict)
			{
				switch (kvp.Value)
				{
					case 1: strDivs.Add(kvp.Key); break;
					case 2: strDivs.Add(kvp.Key+"²"); break;
					case 3: strDivs.Add(kvp.Key+"³"); break;
					default:
						throw new RCFatalException("Symbol exponents greater than 3 are not supported.");
				}
			}

			var result = string.Join(forDenominator ? "/" : "·", strDivs.ToArray());

			return result;
		}

		public static IRCKeyIdentificationUnitEx ChangeUnitName(this IRCKeyIdentificationUnitEx unitEx, string localizedUnitName)
		{
			// Only in the "Undefined" system does the new name also replace the symbol, which
			// changes equality; in other systems the symbol is kept, so the renamed unit still
			// equals the original.
			return new UnitIdentification(localizedUnitName, unitEx.UnitSystemId == "Undefined" ? localizedUnitName : unitEx.UnitSymbol, unitEx.UnitSystemId, unitEx.UnitPrefixId);
		}
		public static IRCKeyIdentificationUnitEx CreateForDisplayOnly(string localizedName)
		{
			return new UnitIdentification(localizedName, localizedName, "Undefined", string.Empty);
		}
		#endregion

		#region 'Static' built-in units
		/// <summary>
		/// DimensionlessUnity and Null differ only in system id, so they are not equal to each
		/// other; ToString prints both as an empty string.
		/// </summary>
		public static readonly IRCKeyIdentificationUnitEx DimensionlessUnity = new UnitIdentification(string.Empty, string.Empty, "Generic");

		public static readonly IRCKeyIdentificationUnitEx Null = new UnitIdentification(string.Empty, string.Empty, "Null");

		//'SI-basic'
		public static readonly IRCKeyIdentificationUnitEx SiMassKilogram = new UnitIdentification("kg", "kg", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiMassGram = new UnitIdentification("g", "g", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiLengthMeter = new UnitIdentification("m", "m", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiTimeSecond = new UnitIdentification("s", "s", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiElectricCurrentAmpere = new UnitIdentification("A", "A", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiTemperatureKelvin = new UnitIdentification("K", "K", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiTemperatureCelsius = new UnitIdentification("°C", "°C", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiAmountSubstanceMol = new UnitIdentification("mol", "mol", "SI");

		public static readonly IRCKeyIdentificationUnitEx SiLuminousIntensityCandela = new UnitIdentification("cd", "cd", "SI");

		//'SI'/others derived, not localized
		public static readonly IRCKeyIdentificationUnitEx SiMilliLiterPerMinute = CreateNotLocalized("L" + "/" + "min", "SI", "m");
		public static readonly IRCKeyIdentificationUnitEx SiMicroVolt = CreateNotLocalized("V", "SI", "µ");
		public static readonly IRCKeyIdentificationUnitEx Numbers_pH = CreateNotLocalized("pH", "Numbers", null);
		public static readonly IRCKeyIdentificationUnitEx Numbers_counts = CreateNotLocalized("counts", "Numbers", null);
		#endregion

		/// <summary>
		/// Creates the comparer on first access and returns that same instance on every later call.
		/// </summary>
		public static EqualityComparer<IRCKeyIdentificationUnitEx> EqualForCalculationComparer {get { return s_EqualForCalculationComparer ?? (s_EqualForCalculationComparer = new EqualForCalculationComparerClass()); } }

		public static bool EqualForCalculation(this IRCKeyIdentificationUnitEx unitA, IRCKeyIdentificationUnitEx unitB)
		{
			// Only unitA is checked, because an extension method can be called on a null receiver;
			// a null unitB just compares unequal.
			if (unitA == null) throw new ArgumentNullException("Extension-method argument 'unitA' must not be null.");

			return EqualForCalculationComparer.Equals(unitA, unitB);
		}
		public static bool EqualExceptPrefix(this IRCKeyIdentificationUnitEx unitA, IRCKeyIdentificationUnitEx unitB)
		{
			// True only when the prefixes differ while system and symbol match, so two identical
			// units give false; SiMicroVolt against an SI "V" with an empty prefix gives true.
			return (unitA.UnitPrefixId != unitB.UnitPrefixId) && (unitA.UnitSystemId == unitB.UnitSystemId) && (unitA.UnitSymbol == unitB.UnitSymbol);
		}

		/// <summary>
		/// Private implementation behind every unit this class hands out; properties are set only
		/// during construction, and the three-argument constructor leaves the prefix empty.
		/// </summary>
		class UnitIdentification : IRCKeyIdentificationUnitEx, IEquatable<IRCKeyIdentificationUnitEx>
		{
			#region Implementation: IRCKeyIdentificationUnitEx & IRCKeyIdentificationUnit
			public string UnitPrefixId { get; private set; } = "";
			public UnitIdentification(string unit, string unitSymbol, string unitSystemId)
			{
				Unit = unit;
				UnitSymbol = unitSymbol;
				UnitSystemId = unitSystemId;
			}
			public UnitIdentification(string unit, string unitSymbol, string unitSystemId, string prefixId)
				: this(unit, unitSymbol, unitSystemId)
			{
				UnitPrefixId = prefixId;
			}
			public string Unit { get; private set; }
			public string UnitSymbol { get; private set; }
			public string UnitSystemId { get; private set; }

			#endregion

			#region special members

			/// <summary>
			/// Delegates to the shared comparer so that Equals, GetHashCode and EqualForCalculation
			/// agree; the localized Unit name is never compared.
			/// </summary>
			public bool Equals(IRCKeyIdentificationUnitEx other)
			{
				return UnitIdentifications.EqualForCalculationComparer.Equals(this, other);
			}
			public override bool Equals(object obj)
			{
				if (ReferenceEquals(obj, null)) return false;

				if (ReferenceEquals(this, obj)) return true;

				var other = obj as IRCKeyIdentificationUnitEx;

				if (other == null)
					return false;

				return Equals(other);
			}
			public override int GetHashCode()
			{
				var hashCode = UnitSymbol.GetHashCode();
				hashCode = (hashCode * 397) ^ UnitSystemId.GetHashCode();
				hashCode = (hashCode * 397) ^ UnitPrefixId.GetHashCode();
				return hashCode;
			}
			public override string ToString()
			{
				// Units equal to DimensionlessUnity or Null print as empty; all others show name,
				// symbol, prefix and system.
				return Equals(DimensionlessUnity) || Equals(Null) ? string.Empty : "[" + Unit + "] (Symbol:" + UnitSymbol + ", Prefix:" + UnitPrefixId + ", System:" + UnitSystemId + ")";
			}
			#endregion
		}
		class EqualForCalculationComparerClass : EqualityComparer<IRCKeyIdentificationUnitEx>
		{
			public override bool Equals(IRCKeyIdentificationUnitEx x, IRCKeyIdentificationUnitEx y)
			{
				// The reference check first makes two nulls equal, and a single null is unequal;
				// strings are compared ordinally.
				if (ReferenceEquals(x, y)) return true;
				if (ReferenceEquals(x, null)) return false;
				if (ReferenceEquals(y, null)) return false;
				return
					string.Equals(x.UnitSymbol, y.UnitSymbol)
					&& string.Equals(x.UnitSystemId, y.UnitSystemId)
					&& string.Equals(x.UnitPrefixId, y.UnitPrefixId);
			}
			public override int GetHashCode(IRCKeyIdentificationUnitEx obj)
			{
				if (ReferenceEquals(obj, null)) return 0;
				var hashCode = obj.UnitSymbol.GetHashCode();
				hashCode = (hashCode * 397) ^ obj.UnitSystemId.GetHashCode();
				hashCode = (hashCode * 397) ^ obj.UnitPrefixId.GetHashCode();
				return hashCode;
			}
		}
	}
}
