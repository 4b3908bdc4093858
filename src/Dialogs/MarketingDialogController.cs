/*
 * Shows a modal dialog for picking a node from the Marketing navigator tree, and validates the
 * pick when the dialog is posted. The GET action turns the query arguments into a
 * SelectDialogModel and renders the "Select" view. The POST action returns a "Submitted" modal
 * result when a node was picked. Otherwise it rebuilds the dialog from the original request
 * arguments, with the error attached.
 */
namespace Norrovia.Management.Marketing.Dialogs
{
    using System;
    using Norrovia.Core;
    using Norrovia.Management.Marketing.Dialogs.Models;
    using Norrovia.Management.Marketing.Nodes;
    using Norrovia.Management.Actions;
    using Norrovia.SystemTools;
    using System.Collections.Generic;
    using System.Web.Mvc;

    [RouteArea("Admin")]
    [RoutePrefix("Marketing/Dialogs")]
    public class MarketingDialogController : Controller
    {
        [Route("Select")]
        public ActionResult Select(string title, string root, int? mode, bool? isMultiselect)
        {
            if (string.IsNullOrEmpty(title))
            {
                title = Translator.Translate("Select");
            }

            // The raw integer is cast to MarketingNodeType without a range check, so any number
            // passes through as an enum value.
            MarketingNodeType? selectMode = (MarketingNodeType?)mode;

            var view = "Select";
            var model = new SelectDialogModel
            {
                Title = title,
                Parameters = selectMode.HasValue ? new Dictionary<string, object> { { "SelectMode", selectMode } } : null,
                NavigatorRoot = root,
                IsMultiSelect = isMultiselect.GetValueOrDefault(false)
            };

            return View(view, model);
        }

        [HttpPost]
        [Route("Select")]
        public ActionResult Select(SelectDialogModel model)
        {
            if (string.IsNullOrEmpty(model.Selected))
            {
                // The error is keyed to the visible read-only textbox, not to the hidden Selected
                // field, so the message shows next to what the user sees.
                ModelState.AddModelError("SelectedNameForDisplay", Translator.Translate("Required"));
            }

            if (ModelState.IsValid)
            {
                return new ModalActionResult("Submitted", model);
            }

            // Re-reads the original query values and calls the GET action, which builds a new
            // model from them; the posted selection is not carried into the re-rendered dialog.
            int? mode = null;
            if (!string.IsNullOrEmpty(Request["mode"]))
            {
                mode = Converter.ToInt32(Request["mode"]);
            }
            bool? multiSelect = null;
            if (!string.IsNullOrEmpty(Request["isMultiselect"]))
            {
                multiSelect = Converter.ToBoolean(Request["isMultiselect"]);
            }

            return Select(Request["title"], Request["root"], mode, multiSelect);
        }
    }
}
