namespace MelneRia.Dom
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using LanlaRo;
    using log4net;
    using Microsoft.Office.Interop.PowerPoint;
    using Newtonsoft.Json;
    using OtlLicenseManagement;
    using RenviRo;

    // Each slide keeps its timeline document as JSON in its tags (a PptStream); documents are cached per presentation and slide id.
    public static class PresentationDom
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new IgnoreDataMemberContractResolver()
        };

        public static PresentationDomCache Cache { get; } = new PresentationDomCache();

        /// <summary>The document of the current slide, null when it has no timeline.</summary>
        public static OtlDocument CurrentDocument { get; private set; }

        /// <summary>SlideID of the current slide, 0 when none.</summary>
        public static int CurrentSlideId { get; private set; }

        public static OtlDocument Load(string json)
        {
            return JsonConvert.DeserializeObject<OtlDocument>(json, SerializerSettings);
        }

        /// <summary>The slide's document (from the cache, else read from the slide's tags), null when the slide has none.</summary>
        public static OtlDocument GetTimelineDomFromSlide(Slide slide)
        {
            if (slide == null)
            {
                return null;
            }

            var presentationName = PptUtils.GetParentPresentation(slide).FullName;
            var doc = Cache.Get(presentationName, slide.SlideID);
            if (doc != null)
            {
                return doc;
            }

            doc = ReadDocumentFromSlide(slide);
            if (doc != null)
            {
                Cache.Add(presentationName, slide.SlideID, doc);
            }

            return doc;
        }

        public static bool SlideHasTimeline(Slide slide)
        {
            return GetTimelineDomFromSlide(slide) != null;
        }

        /// <summary>Writes the document into the slide's tags (replacing the one there) and caches it for the slide.</summary>
        public static void SaveDocumentToSlide(Slide slide, OtlDocument doc)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(doc, SerializerSettings));
            using (var stream = new PptStream(slide))
            {
                stream.Cleanup();
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }

            Cache.Add(PptUtils.GetParentPresentation(slide).FullName, slide.SlideID, doc);
        }

        public static void SaveDocumentToSlideAndSetCurrentSlide(Slide slide, OtlDocument doc)
        {
            SaveDocumentToSlide(slide, doc);
            CurrentSlideId = slide.SlideID;
            CurrentDocument = doc;
        }

        /// <summary>Saves the current document into the current slide of the active presentation.</summary>
        public static void SaveCurrentDocument()
        {
            var slide = FindSlideInActivePresentation(CurrentSlideId);
            if (slide == null || CurrentDocument == null)
            {
                Logger.Warn("SaveCurrentDocument called, but there is no current slide or document");
                return;
            }

            SaveDocumentToSlide(slide, CurrentDocument);
        }

        /// <summary>Makes the slide with this id in the active presentation the current one (null: none) and loads its document.</summary>
        public static void SetCurrentSlide(int? slideId)
        {
            CurrentSlideId = slideId ?? 0;
            CurrentDocument = slideId.HasValue ? GetTimelineDomFromSlide(FindSlideInActivePresentation(slideId.Value)) : null;
        }

        /// <summary>True when a Plus edition timeline is opened while the Plus edition is not licensed.</summary>
        public static bool PlusIsOpenedInFreeEdition(BrabetroEdition edition)
        {
            return edition == BrabetroEdition.Plus && !LicenseManager.IsPlusEdition();
        }

        private static OtlDocument ReadDocumentFromSlide(Slide slide)
        {
            string json;
            using (var stream = new PptStream(slide))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                json = reader.ReadToEnd();
            }

            return string.IsNullOrEmpty(json) ? null : Load(json);
        }

        private static Slide FindSlideInActivePresentation(int slideId)
        {
            var presentation = PptUtils.GetActivePresentationSafe();
            if (presentation == null || slideId == 0)
            {
                return null;
            }

            try
            {
                return presentation.Slides.FindBySlideID(slideId);
            }
            catch (Exception ex)
            {
                Logger.Warn("Slide " + slideId + " not found in the active presentation", ex);
                return null;
            }
        }
    }
}
