/*
 * Holds the posted template name and description, along with the hidden id of the source email.
 */
namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models
{
    public class SaveAsTemplateDialogModel
    {
        public int EmailId { get; set; }
        public string TemplateName { get; set; }
        public string TemplateDescription { get; set; }
    }
}
