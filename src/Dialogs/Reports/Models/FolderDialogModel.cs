/*
 * Holds the folder dialog's fields, where Folder is a path relative to the reports root.
 */
namespace Norrovia.Management.Marketing.Dialogs.Reports.Models
{
    public class FolderDialogModel
    {
        public string Title { get; set; }
        public string NodeId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The current folder name; the rename action uses it to locate the source directory.
        /// </summary>
        public string OldName { get; set; }
        public string Folder { get; set; }
    }
}
