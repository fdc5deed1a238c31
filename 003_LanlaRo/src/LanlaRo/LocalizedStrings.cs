/*
 * Loads the string resources tied to TimelineConstants once, for one UI culture, with fallback to
 * parent cultures. Key lookups then run case-insensitively against that single resource set.
 */
using System.Globalization;
using System.Resources;
using LanlaRo.Resources;

namespace LanlaRo
{
    public class LocalizedStrings
    {
        public readonly CultureInfo Culture;
        private readonly ResourceSet _resourceSet;

        public LocalizedStrings(string uiCulture)
        {
            this.Culture = new CultureInfo(uiCulture);
            var resourceManager = new ResourceManager(typeof(TimelineConstants));
            this._resourceSet = resourceManager.GetResourceSet(this.Culture, true, true);
        }

        public string Get(string key)
        {
            return this._resourceSet.GetString(key, true);
        }
    }
}
