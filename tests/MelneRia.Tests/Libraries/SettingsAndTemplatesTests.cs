/*
 * Covers four areas of the add-in: date formats chosen by separator and region flag, the user's
 * working-days setting flowing into new documents, the bundled templates loading, and monthly
 * counters. The user settings and the current month's counters file persist between runs. For that
 * reason the working-days test restores the saved value, and the counter test measures relative to
 * the value read before it increments.
 */
using System;
using System.Linq;
using DataObjects;
using LanlaRo;
using MelneRia.Dom;
using Templates;
using Xunit;

namespace MelneRia.Tests.Libraries
{
    public class SettingsAndTemplatesTests
    {
        [Fact]
        public void DateFormatsFollowSeparatorAndRegion()
        {
            var date = new DateTime(2027, 3, 9);
            // With the flag false the date comes out month first and zero padded, so 9 March 2027
            // gives "03/09/2027". Dots are turned into slashes first, so a dotted result also
            // matches.
            Assert.Equal("03/09/2027", OtlDateFormatManager.FormatDate('/', false, date, 0).Replace('.', '/'));
            // With the flag true the day comes first without padding: "9-3-2027".
            Assert.Equal("9-3-2027", OtlDateFormatManager.FormatDate('-', true, date, 0));
            Assert.DoesNotContain(OtlDateFormatManager.GetSupportedDateFormatList('-', true), f => f.Contains("/"));
            Assert.Equal('.', OtlDateFormatManager.GetDateSeparatorFromDateFormat("dd.MM.yyyy"));
            // "MMM d" contains no '.', '-' or '/', and this case yields '/'.
            Assert.Equal('/', OtlDateFormatManager.GetDateSeparatorFromDateFormat("MMM d"));
            // A separator outside the supported set throws.
            Assert.Throws<ArgumentException>(() => OtlDateFormatManager.GetSupportedDateFormatList('x', false));
        }

        [Fact]
        public void ANewTimelineTakesTheWorkingDaysSetting()
        {
            OtlUserSettings.EnsureUserSettingsExist();
            int saved = OtlUserSettings.GetWorkingDays();
            // Flags for Monday to Saturday are combined and stored as an int, with Sunday left
            // out.
            var mondayToSaturday = (int)(WorkingDays.Monday | WorkingDays.Tuesday | WorkingDays.Wednesday | WorkingDays.Thursday | WorkingDays.Friday | WorkingDays.Saturday);
            OtlUserSettings.SetWorkingDays(mondayToSaturday);
            // The setting persists beyond the test, so finally puts the saved value back even when
            // an assertion fails.
            try
            {
                var doc = DocumentModelTests.NewDocument(TimeLineType.Gantt);
                Assert.Equal(mondayToSaturday, doc.Style.DefaultTaskSettings.WorkingDays);
                Assert.Equal(mondayToSaturday, doc.Tasks.Single().CustomSettings.WorkingDays);
            }
            finally
            {
                OtlUserSettings.SetWorkingDays(saved);
            }
        }

        [Fact]
        public void TemplatesAreListedAndTheirDocumentsLoad()
        {
            var templates = TemplatesManager.GetListOfTemplates();
            Assert.NotEmpty(templates);
            // Every template must have a distinct OrderNumber: the count equals the count of
            // distinct numbers.
            Assert.Equal(templates.Count, templates.Select(t => t.OrderNumber).Distinct().Count());

            foreach (var template in templates)
            {
                // Each template is extracted and loaded in both its wide and its non-wide JSON
                // form.
                foreach (var isWide in new[] { true, false })
                {
                    var doc = PresentationDom.Load(TemplateDataManager.ExtractJsonTemplate(template.FolderName, isWide));
                    Assert.NotEmpty(doc.Milestones);
                    Assert.NotEmpty(doc.Tasks);
                }
                Assert.NotNull(TemplateDataManager.GetTemplatePreview(template.FolderName, true));
            }
            // An unknown folder name throws ArgumentException.
            Assert.Throws<ArgumentException>(() => TemplateDataManager.ExtractJsonTemplate("No such template", false));
        }

        [Fact]
        public void CountersCountOnlyKnownPairs()
        {
            // Yields 0 while no counters file exists for the current month; otherwise it reads the
            // counter for the pair.
            int Value(eCounters c, eCountersGroups g) =>
                CountersManager.CountersFileExists(DateTime.Now.Month, DateTime.Now.Year)
                    ? CountersManager.GetCounterFromDocument(c, g, CountersManager.GetCountersForMonth(DateTime.Now.Month, DateTime.Now.Year)).Value
                    : 0;

            // Share under Addin is a counted pair, so two increments raise it by exactly 2.
            var before = Value(eCounters.Share, eCountersGroups.Addin);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.Addin);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.Addin);
            Assert.Equal(before + 2, Value(eCounters.Share, eCountersGroups.Addin));

            // Share under TimebandPosition is not an accepted pair, so the increment leaves its
            // value unchanged.
            var invalidBefore = Value(eCounters.Share, eCountersGroups.TimebandPosition);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.TimebandPosition);
            Assert.Equal(invalidBefore, Value(eCounters.Share, eCountersGroups.TimebandPosition));
        }
    }
}
