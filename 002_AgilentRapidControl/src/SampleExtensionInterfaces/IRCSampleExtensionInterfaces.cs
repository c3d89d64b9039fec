/*
 * Defines three COM dual interfaces that split sample extension handling into configuration,
 * control and processing roles, each deriving from IRCIFBase, plus a result interface and enum
 * used for validation. Configuration lists extension keys, control sets key-value pairs, and
 * processing validates such pairs.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.KeyValueIdentificationInterfaces;

namespace Agilent.RapidControl.SampleExtensionInterfaces
{
    [Guid("B57F6E90-6B9B-4350-B34D-291C1EE946DE")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigIFSampleExtension : IRCIFBase
    {
        IRCKeyIdentification[] GetSampleExtensions();
    }


    [Guid("6690D85A-EB61-4fd1-AE80-49C70621C29E")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCControlIFSampleExtension : IRCIFBase
    {
        void SetSampleExtensionValues(IRCKeyValue[] sampleExtensionValues);

    }


    [Guid("9E253B53-F51C-44ca-A829-4AAAA3CC49E2")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFSampleExtension : IRCIFBase
    {
        /// <summary>
        /// Results come back in two places: one IRCSampleExtensionValidationResult as the return
        /// value and an array of them through the out parameter, so callers must read both.
        /// </summary>
        IRCSampleExtensionValidationResult ValidateSampleExtensionValues(IRCKeyValue[] sampleExtensionValues,  out IRCSampleExtensionValidationResult[] validationResults);
    }



    [Guid("4B30E9AC-83EF-4a25-BC07-61F557DF9A49")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleExtensionValidationResult
    {
        ESampleExtensionValidationResult Result
        {
            get;
        }
        string ResultString { get; }
    }

    [Guid("8D0EE546-5226-4837-9B1B-5E288A2972F6")]
    [ComVisible(true)]
    public enum ESampleExtensionValidationResult
    {
        /// <summary>
        /// Values are implicit, so eOK is 0 and eInvalidArgument is 4; reordering the members
        /// changes the numbers COM clients see.
        /// </summary>
        eOK,
        eInvalidType,
        eInvalidValue,
        eUnknownID,
        eInvalidArgument
    }
}
