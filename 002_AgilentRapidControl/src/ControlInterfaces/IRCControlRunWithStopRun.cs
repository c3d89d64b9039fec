namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface extends the run control by stopping a run.
  /// </summary>
  public interface IRCControlRunWithStopRun : IRCControlRun
  {
    /// <summary>
    /// Stops the run.
    /// </summary>
    void StopRun();
  }
}
