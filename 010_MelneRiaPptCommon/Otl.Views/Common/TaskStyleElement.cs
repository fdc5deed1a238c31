namespace Brabetro.Views.Common
{
    /// <summary>
    /// The task element whose position the wizard's task style tab edits.
    /// </summary>
    public enum TaskStyleElement
    {
        Durations,
        PercentageComplete
    }
}
