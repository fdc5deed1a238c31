/*
 * Describes document templates read from a JSON resource and serves them in order.
 * TemplatesManager loads the list once on first use under a lock and keeps it in a static field
 * shared by all callers. When parsing fails it falls back to an empty list. Neighbouring templates
 * are found by OrderNumber one below or above the given number.
 */
namespace MelneRia
{
    using System;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using log4net;
    using Newtonsoft.Json;

    /// <summary>
    /// With DataContract on the class, Json.NET binds only members marked DataMember. IsRequired
    /// makes a missing property fail deserialization, which leaves the manager with an empty list.
    /// </summary>
    [Serializable, DataContract(Namespace = ""), DebuggerDisplay("Order = {_orderNumber}  Name={_title}  ")]
    public class TemplateDataObject
    {
        private string _title;
        private string _description;
        private string _folderName;
        private int _orderNumber;

        private bool _isPlusEditionOnly;

        #region properties

        [DataMember(IsRequired = true, Order = 0)]
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        [DataMember(IsRequired = true, Order = 1)]
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        [DataMember(IsRequired = true, Order = 2)]
        public string FolderName
        {
            get
            {
                return _folderName;
            }

            set
            {
                _folderName = value;
            }
        }

        [DataMember(IsRequired = true, Order = 3)]
        public int OrderNumber
        {
            get
            {
                return _orderNumber;
            }

            set
            {
                _orderNumber = value;
            }
        }

        [DataMember(IsRequired = true, Order = 4)]
        public bool IsPlusEditionOnly
        {
            get
            {
                return _isPlusEditionOnly;
            }

            set
            {
                _isPlusEditionOnly = value;
            }
        }
        #endregion
    }

    public static class TemplatesManager
    {

        /// <summary>
        /// Stays null until the first load; after that every caller gets the same list instance.
        /// </summary>
        private static List<TemplateDataObject> _allTemplates = null;
        public static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object SyncLock = new object();

        public static List<TemplateDataObject> GetListOfTemplates()
        {
            EnsureTemplatesCreated();
            return _allTemplates;
        }

        public static void EnsureTemplatesCreated()
        {
            // Checked again inside the lock, so two threads arriving together parse the resource
            // only once.
            if (_allTemplates == null)
            {
                lock (SyncLock)
                {
                    if (_allTemplates == null)
                    {
                        try
                        {
                            Deserialize();
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                            _allTemplates = new List<TemplateDataObject>();
                        }

                    }
                }
            }
        }

        public static TemplateDataObject GetPreviosTemplate(int order)
        {
            EnsureTemplatesCreated();

            // Order 0 has no predecessor; otherwise Find returns null when no template carries
            // order - 1.
            if (order == 0)
            {
                return null;
            }

            return _allTemplates.Find(x => x.OrderNumber == (order - 1));
        }
        public static TemplateDataObject GetNextTemplate(int order)
        {
            EnsureTemplatesCreated();
            // Returns null when order equals the number of templates; Find also returns null when
            // no template has order + 1.
            if (order == _allTemplates.Count)
            {
                return null;
            }

            return _allTemplates.Find(x => x.OrderNumber == (order + 1));
        }

        public static void Deserialize()
        {
            // Strips newlines and tabs from the embedded resource text before parsing. It assigns
            // the shared field directly, outside the lock.
            string cleanTemplates = DataObjects.Resource.Templates.Replace(System.Environment.NewLine, string.Empty).Replace("\t", string.Empty);
            _allTemplates = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TemplateDataObject>>(cleanTemplates);
        }
    }
}
