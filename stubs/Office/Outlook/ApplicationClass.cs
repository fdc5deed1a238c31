// Stand-in for Microsoft.Office.Interop.Outlook.ApplicationClass (Outlook is a host program; not rebuilt): in-memory mail items; Display opens no window.
using System;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class ApplicationClass : Application
    {
        /// <summary>
        /// Every item type gives a mail item here, unlike Outlook, where CreateItem returns an item
        /// of the requested type.
        /// </summary>
        public object CreateItem(OlItemType ItemType) => new MemoryMailItem();
    }

    public sealed partial class MemoryMailItem : MailItem, Attachments
    {
        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
        public string Subject { get; set; } = "";
        public string To { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public Attachments Attachments => this;

        public void Display(object Modal = null)
        {
        }

        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var path = Convert.ToString(Source);
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot find the attachment file.", path);
            return new MemoryAttachment();
        }
    }

    // Attachment properties (MAPI) only matter to a real mail.
    public sealed partial class MemoryAttachment : Attachment, PropertyAccessor
    {
        public PropertyAccessor PropertyAccessor => this;

        public void SetProperty(string SchemaName, object Value)
        {
        }
    }
}
