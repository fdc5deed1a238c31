using Otl.Views.Common;

namespace Otl.Views.Misc.TrialExperience
{
    /// <summary>
    /// Tells that the trial has ended; DialogResult is true when the user wants to upgrade.
    /// </summary>
    public class TrialEnd : InfoWindow
    {
        public TrialEnd()
            : base("MelneRia Plus Trial", "Your MelneRia Plus trial has ended. MelneRia makes and edits timelines again once you activate it with a licence key.\n\nDo you want to upgrade to MelneRia Plus?", "Upgrade", "Not now")
        {
        }
    }
}
