/*
 * Caches OtlDocument instances in a two-level dictionary, first by presentation name and then by
 * slide ID. Add creates the inner dictionary on first use and overwrites any document already
 * stored for that slide. Get and GetPresentationCache return null when a level is missing instead
 * of throwing.
 */
using System.Collections.Generic;

namespace LanlaRo
{
    public class PresentationDomCache
	{
        /// <summary>
        ///  Keeps track of named presentations.
        ///  Key is the presentation name, value is a dictionary of documents per slide ID
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, OtlDocument>> _internalCache = new Dictionary<string, Dictionary<int, OtlDocument>>();

        /// <summary>
        /// Returns the live dictionary, so callers can change the cache directly.
        /// </summary>
        public Dictionary<string, Dictionary<int, OtlDocument>> InternalCache { get { return _internalCache; } }

        /// <summary>
        /// A null presentation name throws ArgumentNullException from the dictionary.
        /// </summary>
        public void Add(string newPresentationName, int slideId, OtlDocument otlDocument)
		{
			if (!InternalCache.ContainsKey(newPresentationName))
			{
				InternalCache.Add(newPresentationName, new Dictionary<int, OtlDocument>());
			}
            InternalCache[newPresentationName][slideId] = otlDocument;
		}

        public OtlDocument Get(string presentationName, int slideId)
        {
            if (!InternalCache.ContainsKey(presentationName))
            {
                return null;
            }
            if (!InternalCache[presentationName].ContainsKey(slideId))
            {
                return null;
            }
            return InternalCache[presentationName][slideId];
        }

		/// <summary>
		/// Removing the last slide leaves an empty inner dictionary for the presentation; only
		/// RemovePresentationCache drops the name itself.
		/// </summary>
		public bool Remove(string presentationName, int slideId)
		{
			if (!InternalCache.ContainsKey(presentationName))
			{
				return false;
			}
		    if (!InternalCache[presentationName].ContainsKey(slideId))
		    {
		        return false;
		    }
            InternalCache[presentationName].Remove(slideId);
            return true;
		}

		public bool RemovePresentationCache(string presentationName)
		{
			return InternalCache.Remove(presentationName);
		}

		public bool ContainsKey(string presentationName, int slideId)
		{
			return InternalCache.ContainsKey(presentationName) && InternalCache[presentationName].ContainsKey(slideId);
		}

	    /// <summary>
	    /// Hands back the stored inner dictionary itself, not a copy, so edits by the caller change
	    /// the cache.
	    /// </summary>
	    public Dictionary<int, OtlDocument> GetPresentationCache(string presentationName)
	    {
	        if (!InternalCache.ContainsKey(presentationName))
	        {
	            return null;
	        }
	        return InternalCache[presentationName];
	    }
	}

}
