// Stand-in for Microsoft.Office.Interop.Outlook.ApplicationClass (Outlook is a host program; not rebuilt): in-memory mail items; Display records the item instead of opening a window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class ApplicationClass : Application
    {
        // Every mail item shown with Display(), oldest first.
        public static readonly List<MailItem> DisplayedItems = new List<MailItem>();

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType != OlItemType.olMailItem) throw new NotSupportedException("Only mail items are kept by this stand-in.");
            return new MemoryMailItem();
        }
    }

    public sealed partial class MemoryMailItem : MailItem
    {
        private readonly MemoryAttachments _attachments = new MemoryAttachments();

        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
        public string Subject { get; set; } = "";
        public string To { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public Attachments Attachments => _attachments;
        public bool Displayed { get; private set; }

        public void Display(object Modal = null)
        {
            Displayed = true;
            ApplicationClass.DisplayedItems.Add(this);
        }
    }

    public sealed partial class MemoryAttachments : Attachments
    {
        private readonly List<Attachment> _items = new List<Attachment>();

        public int Count => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var path = Convert.ToString(Source);
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot find the attachment file.", path);
            var type = Type is OlAttachmentType t ? t : OlAttachmentType.olByValue;
            var attachment = new MemoryAttachment(path, DisplayName as string ?? System.IO.Path.GetFileName(path), type);
            _items.Add(attachment);
            return attachment;
        }
    }

    public sealed partial class MemoryAttachment : Attachment, PropertyAccessor
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal MemoryAttachment(string path, string displayName, OlAttachmentType type)
        {
            FileName = System.IO.Path.GetFileName(path);
            DisplayName = displayName;
            Type = type;
        }

        public string FileName { get; }
        public string DisplayName { get; }
        public OlAttachmentType Type { get; }
        public PropertyAccessor PropertyAccessor => this;
        public void SetProperty(string SchemaName, object Value) => _properties[SchemaName] = Value;
        public object GetProperty(string SchemaName) => _properties.TryGetValue(SchemaName, out var value) ? value : null;
    }
}
