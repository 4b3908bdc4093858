/*
 * Handles the admin dialogs for flow folders and flows. Folder create and edit follow the same
 * steps as the email folder dialogs, using FlowFolderNode. The GET action builds a
 * FolderDialogModel. The POST action resolves the node id to a path, calls FlowFolderNode, and
 * either returns a ModalActionResult named "Submitted" or shows the dialog again. Deleting a
 * folder or a flow is done in two steps: the GET action loads the item and fills a confirmation
 * dialog with a translated message and the item's id in NodeId. The POST action reads that id back
 * and deletes the item through the EmailMarketing services.
 */
using Norrovia.Core;
using Norrovia.Management.Actions;
using Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Norrovia.SystemTools;
using System.Web.Mvc;

namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing
{
    /// <summary>
    /// Class FlowController.
    /// </summary>
    [RouteArea("Admin")]
    [RoutePrefix("Marketing/Dialogs/EmailMarketing/Flows")]
    public class FlowController : Controller
    {
        #region FlowFolder

        [Route("CreateFolder")]
        public ActionResult CreateFolder(string nodeId)
        {
            var model = new FolderDialogModel() { Title = Translator.Translate("Create folder"), NodeId = nodeId };
            return View("CreateFolder", model);
        }

        [HttpPost]
        [Route("CreateFolder")]
        public ActionResult CreateFolder(FolderDialogModel model)
        {
            var path = MarketingNavigator.GetPathFromNodeId(model.NodeId);
            // A null folder from CreateFolder is reported as a "Required" error on Name. That
            // error makes ModelState invalid, so the dialog is shown again.
            var folder = FlowFolderNode.CreateFolder(path, model.Name);

            if (folder == null)
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
                model.Title = Translator.Translate("Create folder");
            }

            if (ModelState.IsValid)
            {
                var folderNode = new FlowFolderNode(path, folder);
                // NodeId changes from the parent node to the new folder's node id before the
                // dialog is submitted.
                model.NodeId = folderNode.Id;
                return new ModalActionResult("Submitted", model);
            }

            return View("CreateFolder", model);
        }

        [Route("EditFolder")]
        public ActionResult EditFolder(string nodeId, string name)
        {
            var model = new FolderDialogModel() { Title = Translator.Translate("Edit folder"), NodeId = nodeId, Name = name };
            return View("EditFolder", model);
        }

        [HttpPost]
        [Route("EditFolder")]
        public ActionResult EditFolder(FolderDialogModel model)
        {
            var path = MarketingNavigator.GetPathFromNodeId(model.NodeId);
            // The folder at the path is renamed, and a null result shows the dialog again with an
            // error, the same as in create.
            var folder = FlowFolderNode.EditFolder(path, model.Name);

            if (folder == null)
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
                model.Title = Translator.Translate("Edit folder");
            }

            if (ModelState.IsValid)
            {
                return new ModalActionResult("Submitted", model);
            }

            return View("EditFolder", model);
        }

        [HttpGet]
        [Route("DeleteFolder")]
        public ActionResult DeleteFolder(int folderId)
        {
            // The folder is loaded first so that both the title and the message can include its
            // name, which replaces "%1%" in the translated text.
            var folder = Norrovia.EmailMarketing.Services.FlowFolders.GetFolder(folderId);
            string title = Translator.Translate("Delete folder: %1%", "%1%", folder.Name);
            string name = Translator.Translate("The folder will be completely removed and cannot be restored. Do you want to continue to delete '%1%'?", "%1%", folder.Name);
            // NodeId carries the numeric folder id as text rather than a navigator node id, and
            // Name carries the confirmation message that the view displays.
            var model = new FolderDialogModel() { Title = title, NodeId = folder.Id.ToString(), Name = name };

            return View("DeleteConfirmation", model);
        }

        [HttpPost]
        [Route("DeleteFolder")]
        public ActionResult DeleteFolder(FolderDialogModel model)
        {
            // The id is read back from the NodeId that the confirmation dialog posted in its
            // hidden field.
            var folderId = Converter.ToInt32(model.NodeId);

            Norrovia.EmailMarketing.Services.FlowFolders.Delete(folderId);

            // The deleted folder's numeric id is passed to the submitted result.
            return new ModalActionResult("Submitted", folderId);
        }

        #endregion

        #region Flow
        
        [HttpGet]
        [Route("DeleteFlow")]
        public ActionResult DeleteFlow(int flowId)
        {
            // Flows reuse FolderDialogModel and the DeleteConfirmation view, with the flow id in
            // NodeId and the message in Name.
            var flow = Norrovia.EmailMarketing.Services.Flows.GetFlow(flowId);
            string title = Translator.Translate("Delete flow: %1%", "%1%", flow.Name);
            string name = Translator.Translate("The will be completely removed and cannot be restored. Do you want to continue to delete '%1%'?", "%1%", flow.Name);
            var model = new FolderDialogModel() { Title = title, NodeId = flow.Id.ToString(), Name = name };

            return View("DeleteConfirmation", model);
        }

        [HttpPost]
        [Route("DeleteFlow")]
        public ActionResult DeleteFlow(FolderDialogModel model)
        {
            // The flow id posted from the confirmation dialog is parsed from NodeId.
            var flowId = Converter.ToInt32(model.NodeId);

            Norrovia.EmailMarketing.Services.Flows.Delete(flowId);

            // The deleted flow's numeric id is passed to the submitted result, the same as for
            // folder deletion.
            return new ModalActionResult("Submitted", flowId);
        }
        #endregion
    }
}
