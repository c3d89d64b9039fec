namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// A projected schedule of a sequence, relative to a starting state, and the state the
    /// sequence is in after the projected elements.
    /// </summary>
    public class RelativeSchedule
    {
        public RelativeSchedule(ScheduleElement[] elements, RelativeSequenceSystemState projectedState)
        {
            Elements = elements ?? new ScheduleElement[0];
            ProjectedState = projectedState;
        }

        public ScheduleElement[] Elements { get; private set; }

        public RelativeSequenceSystemState ProjectedState { get; private set; }
    }

    /// <summary>
    /// The active schedule with real start times: the elements already done and those projected.
    /// </summary>
    public class AbsoluteSchedule
    {
        public AbsoluteSchedule(AbsoluteScheduleElement[] elements, RelativeSequenceSystemState projectedState)
        {
            Elements = elements ?? new AbsoluteScheduleElement[0];
            ProjectedState = projectedState;
        }

        public AbsoluteScheduleElement[] Elements { get; private set; }

        public RelativeSequenceSystemState ProjectedState { get; private set; }
    }
}
