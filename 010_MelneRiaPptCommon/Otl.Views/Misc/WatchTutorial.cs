using DataObjects.WebSite;
using MelneRia;
using Otl.Views.Common;

namespace Brabetro.Views.Misc
{
    /// <summary>
    /// Offers the quick start tutorial video; DialogResult is true when the user chose to watch it.
    /// </summary>
    public class WatchTutorial : InfoWindow
    {
        public WatchTutorial()
            : base("MelneRia Tutorial", "Watch the quick start tutorial to see how to create and edit a timeline with MelneRia.", "Watch tutorial", "Close")
        {
        }

        protected override void OnAccept()
        {
            Utils.StartBrowser(KnownUrls.OtlFwLinkPlayQuickStartTutorialVideo);
            DialogResult = true;
        }
    }
}
