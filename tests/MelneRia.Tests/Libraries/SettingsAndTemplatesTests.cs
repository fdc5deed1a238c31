using System;
using System.Linq;
using DataObjects;
using Newtonsoft.Json.Linq;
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
            Assert.Equal("03/09/2027", OtlDateFormatManager.FormatDate('/', false, date, 0).Replace('.', '/'));
            Assert.Equal("9-3-2027", OtlDateFormatManager.FormatDate('-', true, date, 0));
            Assert.DoesNotContain(OtlDateFormatManager.GetSupportedDateFormatList('-', true), f => f.Contains("/"));
            Assert.Equal('.', OtlDateFormatManager.GetDateSeparatorFromDateFormat("dd.MM.yyyy"));
            Assert.Equal('/', OtlDateFormatManager.GetDateSeparatorFromDateFormat("MMM d"));
            Assert.Throws<ArgumentException>(() => OtlDateFormatManager.GetSupportedDateFormatList('x', false));
        }

        [Fact]
        public void UserSettingIsStoredAndReadBack()
        {
            OtlUserSettings.EnsureUserSettingsExist();
            OtlUserSettings.SetShowOverlapWarning(false);
            Assert.False(OtlUserSettings.GetShowOverlapWarning());
            OtlUserSettings.SetShowOverlapWarning(true);
            Assert.True(OtlUserSettings.GetShowOverlapWarning());
        }

        [Fact]
        public void TemplatesAreListedAndTheirDocumentsExtracted()
        {
            var templates = TemplatesManager.GetListOfTemplates();
            Assert.NotEmpty(templates);
            Assert.Equal(templates.Count, templates.Select(t => t.OrderNumber).Distinct().Count());

            foreach (var template in templates)
            {
                foreach (var isWide in new[] { true, false })
                {
                    var json = JObject.Parse(TemplateDataManager.ExtractJsonTemplate(template.FolderName, isWide));
                    Assert.NotEmpty((JArray)json["Milestones"]);
                }
                Assert.NotNull(TemplateDataManager.GetTemplatePreview(template.FolderName, true));
            }
            Assert.Throws<ArgumentException>(() => TemplateDataManager.ExtractJsonTemplate("No such template", false));
        }

        [Fact]
        public void CountersCountOnlyKnownPairs()
        {
            int Value(eCounters c, eCountersGroups g) =>
                CountersManager.CountersFileExists(DateTime.Now.Month, DateTime.Now.Year)
                    ? CountersManager.GetCounterFromDocument(c, g, CountersManager.GetCountersForMonth(DateTime.Now.Month, DateTime.Now.Year)).Value
                    : 0;

            var before = Value(eCounters.Share, eCountersGroups.Addin);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.Addin);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.Addin);
            Assert.Equal(before + 2, Value(eCounters.Share, eCountersGroups.Addin));

            var invalidBefore = Value(eCounters.Share, eCountersGroups.TimebandPosition);
            CountersManager.IncrementCounter(eCounters.Share, eCountersGroups.TimebandPosition);
            Assert.Equal(invalidBefore, Value(eCounters.Share, eCountersGroups.TimebandPosition));
        }
    }
}
