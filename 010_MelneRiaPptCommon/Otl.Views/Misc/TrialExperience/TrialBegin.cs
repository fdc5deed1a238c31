/*
 * A message window with only an OK button, saying that the Plus trial has started.
 */
using Otl.Views.Common;

namespace Otl.Views.Misc.TrialExperience
{
    public class TrialBegin : InfoWindow
    {
        public TrialBegin()
            : base("MelneRia Plus Trial", "Your MelneRia Plus trial has started: all MelneRia Plus features are available until the trial ends.", "OK", null)
        {
        }
    }
}
