/*
 * COM-visible event data for log entries: a message held in Message and MessageEN, a category, a
 * requested reaction and an optional zero-based sequence line. For recoverable errors,
 * RecoverableErrorInformation nests an identifier and an ErrorInteractionInformation. That object
 * holds the text shown to the user and the reactions offered. All members are plain settable
 * properties with no validation.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.Types
{
	[Guid("A3386F8B-4482-4722-B4f2-9616660F0C21")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class ExtendedLogEventArg : EventArgs
	{
		public enum LogCategory
		{
			Error,
			Warning,
			Information,
			InteractionInformation,
		}

		/// <summary>
		/// This nested Action hides System.Action inside the class; Reaction holds one of its
		/// values.
		/// </summary>
		public enum Action
		{
			None,
			AbortRun,
			AbortSequence,
			PauseSequenceExecution,
			StopSequenceExecution,
		}

		public string Message { get; set; }
		
		public string MessageEN { get; set; }

		public LogCategory Category { get; set; }

		public Action Reaction { get; set; }

		/// <summary>
		/// 0 based value that indicates the line number where the 'error' occured.
		/// negative value (-1) indicates invalid value
		/// </summary>
		public int SequenceLine { get; set; }
		/// <summary>
		/// Set independently of SequenceLine; no code here keeps the two consistent.
		/// </summary>
		public bool SequenceLineSpecified { get; set; }
		public RecoverableErrorInformation RecoverableErrorInformation { get; set; }
	}

	[Guid("F12FCBB4-A6BA-47d5-86E6-15804CFA7186")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class RecoverableErrorInformation
	{
		public string ID { get; set; }
		public ErrorInteractionInformation ErrorInteractionInformation { get; set; }
	}

	[Guid("E70EC563-6A5F-477b-B8A1-541D0FEFC96D")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class ErrorInteractionInformation
	{
		public string UserMessage { get; set; }
		public InteractiveErrorReaction[] UserOptions { get; set; }

	}
}
