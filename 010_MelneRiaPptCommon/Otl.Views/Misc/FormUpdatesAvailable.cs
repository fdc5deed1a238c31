/*
 * A dialog offering a newer version. Its text is built from the view model, and Download opens
 * UpdateUrl and closes the dialog. An optional checkbox turns automatic update checks off.
 */
using System.Windows.Controls;
using MelneRia;
using Otl.Views.Common;
using Otl.Views.MISC.ViewModels;

namespace Otl.Views.MISC
{
    /// <summary>Tells that a newer version is available and opens its download page.</summary>
    public class FormUpdatesAvailable : InfoWindow
    {
        private readonly FormUpdatesAvailableViewModel _model;
        private readonly CheckBox _dontShow = new CheckBox { Content = "Don't check for updates automatically" };

        /// <summary>
        /// The message is formatted from model in the base constructor call, so model must not be
        /// null.
        /// </summary>
        public FormUpdatesAvailable(FormUpdatesAvailableViewModel model)
            : base("MelneRia Update",
                   string.Format("A new version of MelneRia {0} is available: {1}. You have version {2}.\n\nDo you want to download it now?",
                                 model.IsPlusEdition ? "Plus" : "Free", model.NewVersion, model.CurrentVersion),
                   "Download", "Later")
        {
            _model = model;
            if (model.IsDontShowCheckboxVisible)
            {
                Body.Children.Add(_dontShow);
            }
            // Runs however the window closes, so ticking the box and choosing Later still turns
            // checks off; a box that was never added stays unchecked and nothing is written.
            Closed += (sender, e) =>
            {
                if (_dontShow.IsChecked == true)
                {
                    OtlUserSettings.SetCheckAutomaticUpdates(false);
                }
            };
        }

        protected override void OnAccept()
        {
            Utils.StartBrowser(_model.UpdateUrl);
            DialogResult = true;
        }
    }
}
