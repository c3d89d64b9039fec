/*
 * Event data for runtime progress updates: runtime state, how time to complete is reported, the
 * remaining and elapsed times, and the device name. The base values are fixed at construction. The
 * derived action type adds freely settable text and description.
 */
namespace Agilent.RapidControl.UI.PlugInProviderInterfaces
{
    using System;
    using Agilent.RapidControl.UI;
    using Agilent.RapidControl.Programming;
    using Agilent.RapidControl.Persistence;
    using Agilent.RapidControl.Types;


    public class RuntimeChangedEventArgs : EventArgs
    {
        public RuntimeChangedEventArgs(RuntimeStateEnum runtimeState, TimeToCompleteModeEnum timeToCompleteMode, double timeToComplete, double elapsedTime, string deviceName)
        {
            RuntimeState = runtimeState;
            TimeToCompleteMode = timeToCompleteMode;
            TimeToComplete = timeToComplete;
            ElapsedTime = elapsedTime;
            DeviceName = deviceName;           
        }
        public RuntimeStateEnum RuntimeState { get; private set; }   
        public TimeToCompleteModeEnum TimeToCompleteMode { get; private set; }
        public double TimeToComplete { get; private set; }
        public double ElapsedTime { get; private set; }
        public string DeviceName { get; private set; }      
    }

    /// <summary>
    /// Text and Description are not constructor arguments and stay null until set.
    /// </summary>
    public class ActionChangedEventArgs : RuntimeChangedEventArgs
    {
        public ActionChangedEventArgs(RuntimeStateEnum runtimeState, TimeToCompleteModeEnum timeToCompleteMode, double timeToComplete, double elapsedTime, string deviceName) :
            base(runtimeState, timeToCompleteMode, timeToComplete, elapsedTime, deviceName)
        {
        }
        public string Text { get; set; }
        public string Description { get; set; }       
    }

    /// <summary>
    /// Adds no members; only its type sets it apart from the base class.
    /// </summary>
    public class PosttimeChangedEventArgs : RuntimeChangedEventArgs
    {
        public PosttimeChangedEventArgs(RuntimeStateEnum runtimeState, TimeToCompleteModeEnum timeToCompleteMode, double timeToComplete, double elapsedTime, string deviceName) :
            base(runtimeState, timeToCompleteMode, timeToComplete, elapsedTime, deviceName)
        {
        }
    }
}
