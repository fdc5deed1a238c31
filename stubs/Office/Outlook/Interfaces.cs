// Stand-in for Microsoft.Office.Interop.Outlook (Outlook is a host program; not rebuilt): the mail interfaces the code uses.
namespace Microsoft.Office.Interop.Outlook
{
    public partial interface Application
    {
        object CreateItem(OlItemType ItemType);
    }

    public partial interface MailItem
    {
        OlBodyFormat BodyFormat { get; set; }
        string Subject { get; set; }
        string To { get; set; }
        string HTMLBody { get; set; }
        Attachments Attachments { get; }
        void Display(object Modal = null);
    }

    public partial interface Attachments
    {
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }

    public partial interface Attachment
    {
        PropertyAccessor PropertyAccessor { get; }
    }

    public partial interface PropertyAccessor
    {
        void SetProperty(string SchemaName, object Value);
    }
}
