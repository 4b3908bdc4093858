/*
 * Holds the email picker's title, its starting email and folder, and the posted choice in
 * Selected.
 */
namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models
{
    public class EmailDialogModel
    {
        public string Title { get; set; }
        public string Selected { get; set; }
        public string SelectedEmailId { get; set; }
        public string SelectedEmailTitle { get; set; }
        public string FolderNode { get; set; }
    }
}
