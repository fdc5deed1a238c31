/*
 * A fixed-text information window shown before activation, with a welcome title, an explanation, a
 * Continue button and null as the last argument.
 */
using Otl.Views.Common;

namespace Brabetro.Views.Welcome
{
    /// <summary>
    /// Greets the user before the activation dialog.
    /// </summary>
    public class WelcomeBeforeActivation : InfoWindow
    {
        public WelcomeBeforeActivation()
            : base("Welcome to MelneRia", "Thank you for installing MelneRia! MelneRia adds a MelneRia tab to PowerPoint from which you create and edit timelines.\n\nNext, activate MelneRia with your licence key: until then, its timeline buttons stay disabled.", "Continue", null)
        {
        }
    }
}
