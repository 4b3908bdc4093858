/*
 * Carries the select dialog's inputs (title, navigator root, tree parameters, multi-select flag),
 * and returns the chosen node id in Selected.
 */
namespace Norrovia.Management.Marketing.Dialogs.Models
{
    using System.Collections.Generic;
    using Norrovia.SystemTools;

    public class SelectDialogModel
    {
        public bool IsMultiSelect { get; set; }

        public string NavigatorRoot { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        public string Title { get; set; }

        public string Selected { get; set; }
    }
}
