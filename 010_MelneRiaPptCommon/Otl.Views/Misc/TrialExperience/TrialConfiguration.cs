/*
 * Records under the user's settings registry key whether the trial-start and trial-finish messages
 * were shown. Each is a named value holding the time it was set.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using MelneRia;

namespace Otl.Views.Misc.TrialExperience
{
    /// <summary>Whether the user was told that the trial started / finished: dated values under the add-in's settings key.</summary>
    public static class TrialConfiguration
    {
        private const string TrialStarted = "TrialStarted";
        private const string TrialFinished = "TrialFinished";

        public static bool IsTrialStartedRegistryKeyPresent()
        {
            return IsValuePresent(TrialStarted);
        }

        public static void SetTrialStartedRegistryData()
        {
            SetValue(TrialStarted);
        }

        public static bool IsTrialFinishedRegistryKeyPresent()
        {
            return IsValuePresent(TrialFinished);
        }

        public static void SetTrialFinishedRegistryData()
        {
            SetValue(TrialFinished);
        }

        /// <summary>
        /// Only whether the value exists counts, not its timestamp; a missing key gives false
        /// rather than an error.
        /// </summary>
        private static bool IsValuePresent(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(OtlUserSettings.OtlRegKey))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        private static void SetValue(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OtlUserSettings.OtlRegKey))
            {
                // Written in round-trip ("O") format with the invariant culture, so the text is
                // the same under any locale; setting it again overwrites the time.
                key.SetValue(name, DateTime.Now.ToString("O", CultureInfo.InvariantCulture));
            }
        }
    }
}
