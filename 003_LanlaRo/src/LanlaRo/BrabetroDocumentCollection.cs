/*
 * Keeps a single process-wide map from slide id to OtlDocument. The map is created on the first
 * read of Instance through the nested LazyLoader's static field.
 */
using System.Collections.Generic;


namespace LanlaRo {
    public sealed class BrabetroDocumentCollection {
        static BrabetroDocumentCollection() { }

        private BrabetroDocumentCollection() { }

        private readonly Dictionary<long, OtlDocument> _slideToDocumentMap = new Dictionary<long,OtlDocument>();
        public Dictionary<long, OtlDocument> SlideToDocumentMap {
            get { return _slideToDocumentMap; }
        }

        /// <summary>
        /// Returns false and keeps the existing document when slideId is already mapped. The
        /// indexer setter overwrites instead, and its getter throws KeyNotFoundException for an
        /// unmapped id.
        /// </summary>
        public bool Add(long slideId, OtlDocument brabetroDocument) {
            if (_slideToDocumentMap.ContainsKey(slideId))
                return false;
            _slideToDocumentMap.Add(slideId, brabetroDocument);
            return true;
        }

        public OtlDocument this[long slideId] {
            get { return _slideToDocumentMap[slideId]; }
            set { _slideToDocumentMap[slideId] = value; }
        }

        public static BrabetroDocumentCollection Instance {
            get { return LazyLoader.Instance; }
        }

        private class LazyLoader {
            static LazyLoader() { }

            internal static readonly BrabetroDocumentCollection Instance = new BrabetroDocumentCollection();
        }
    }
}
