// Stand-in for Microsoft.Office.Interop.Outlook (Outlook is a host program; not rebuilt): the Ol* enums the code uses, with Outlook's numbers.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlBodyFormat
    {
        olFormatHTML = 2
    }

    public enum OlAttachmentType
    {
        olByValue = 1,
        olEmbeddeditem = 5
    }
}
