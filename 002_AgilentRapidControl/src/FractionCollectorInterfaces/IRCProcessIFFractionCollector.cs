using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.FractionCollectorInterfaces
{
	[ComVisible(true)]
	[Guid("77531FAE-5255-4c6b-83A9-C79EE56D416D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCProcessIFFractionCollector
	{
		/*!
		Retrieves the current segment vial ID default value from the fraction collector

		@param[out] vial
		Returns the fraction collector default segment vial in ID format
		*/
		void GetDefaultVial(out string vial);

		/*!
		Verifies if a valid segment vial ID is specified. The FC Type may have specific rules to
		determine if the vial is valid.

		@param[in] vial
		Indicates the vial ID to be checked with the fraction collector if the vial is valid

		@param[out] error
		Returns the error message if the vial ID is invalid (i.e. vial was out of range for a 100 position vial rack)

		@return True if vial ID can be specified to the FC. False if not valid
		*/
		bool ValidateVial(string vial, out string error);

        /*!
		Given a vial ID and an increment, will return a valid 'next' vial number
		*/
		bool IncrementVial(string currentVial, int incrementBy, out string nextVial);

		/*!
		Indicates the valid vial description, if the VD has a specific vial rack that's supported.
		This will provide additional information as to what are valid vial ID(s).

		@param[out] shortLabel
		Indicates a short description for the vial format (such as 'Location').  This is intended to
		be used in a drop-down selection without wrapping, so keep short.

		@param[out] completeMessage
		Indicates a full message to help a user interpret the valid vial information. This will
		most likely show up on a tooltip (which does wrap), so enter a complete message as to how
		the VD accepts vial IDs.
		*/
		void GetValidVialDescription(out string shortLabel, out string completeMessage);

		/*!
		Retrieves a list containing only valid choices for vial IDs given.
		*/
		void GetValidVialPositions(out IRCVialPositionEntry[] vialPositions);

	}

	/// <summary>
	/// Recovery vial counterpart of the fraction collector default and validation calls.
	/// </summary>
	[ComVisible(true)]
	[Guid("DFE1AB81-464F-4C31-A33C-9DF226409F79")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCProcessIFRecoveryCollector
	{
		void GetDefaultRecoveryVial(out string vial);
		bool ValidateRecoveryVial (string vial, out string error);
	}
}
