/*
 * COM-visible event data naming, as a string, the sample container device that changed.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.Types
{   
	[Guid("82488428-9C4B-4c97-B453-4AAE79E56BF1")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class SampleContainerDeviceChangedEventArgs : EventArgs
	{
		public string SampleContainerDevice { get; set; }
	}
}
