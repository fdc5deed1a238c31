/*
 * Plain data for the update dialog: the versions shown, the edition wording, the download address
 * and whether the opt-out box appears.
 */
namespace Otl.Views.MISC.ViewModels
{
    public class FormUpdatesAvailableViewModel
    {
        public string CurrentVersion { get; set; }

        public string NewVersion { get; set; }

        public bool IsPlusEdition { get; set; }

        public string UpdateUrl { get; set; }

        public bool IsDontShowCheckboxVisible { get; set; }
    }
}
