/*
 * Holds the folder dialogs' title, the typed folder name and a node id.
 */
namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models
{
    public class FolderDialogModel
    {
        public string Title { get; set; }
        public string NodeId { get; set; }
        public string Name { get; set; }
    }
}
