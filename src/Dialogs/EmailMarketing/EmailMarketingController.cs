/*
 * Serves the admin email-marketing dialogs: creating and renaming email folders, moving emails
 * into a folder, saving an email as a template, resending an email and picking an email. Most
 * dialogs pair a GET action with a POST action. The GET action builds a model with a translated
 * title and renders a named view. The POST action does the work, then returns a ModalActionResult
 * named "Submitted" on success or shows the view again when ModelState holds errors. Navigator
 * node ids are turned into folder paths by MarketingNavigator, and the fragments of those paths
 * supply the top-level folder and folder ids stored on each email.
 */
using Norrovia.Core;
using Norrovia.Data;
using Norrovia.EmailMarketing;
using Norrovia.EmailMarketing.Flows;
using Norrovia.Extensibility.AddIns;
using Norrovia.Management.Actions;
using Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models;
using Norrovia.Management.Marketing.Dialogs.Models;
using Norrovia.Management.Marketing.Nodes;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Norrovia.SystemTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing
{
    /// <summary>
    /// Class EmailMarketingController.
    /// </summary>
    [RouteArea("Admin")]
    [RoutePrefix("Marketing/Dialogs/EmailMarketing")]
    public class EmailMarketingController : Controller
    {
        #region Email folder (EmailFolderNode)

        /// <summary>
        /// New folder dialog
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <returns>ViewResult.</returns>
        [Route("CreateFolder")]
        public ActionResult CreateFolder(string nodeId)
        {
            // The node id of the parent folder is kept on the model so the dialog can post it back
            // to the POST overload, which creates the folder under it.
            var model = new FolderDialogModel() { Title = Translator.Translate("Create folder"), NodeId = nodeId };
            return View("CreateFolder", model);
        }

        /// <summary>
        /// Create folder dialog
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        [Route("CreateFolder")]
        public ActionResult CreateFolder(FolderDialogModel model)
        {
            // The posted node id is turned back into a navigator path, and the new folder is
            // created under that path with the typed name.
            var path = MarketingNavigator.GetPathFromNodeId(model.NodeId);
            var folder = EmailFolderNode.CreateFolder(path, model.Name);

            // A null folder counts as a failed create, reported as "Required" on Name. The added
            // error makes ModelState.IsValid false below, so the dialog is shown again instead of
            // being submitted.
            if (folder == null)
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
                model.Title = Translator.Translate("Create folder");
            }

            if (ModelState.IsValid)
            {
                // NodeId is replaced with the new folder's node id, so the submitted result points
                // at the created folder rather than at its parent.
                var folderNode = new EmailFolderNode(path, folder);
                model.NodeId = folderNode.Id;
                return new ModalActionResult("Submitted", model);
            }

            return View("CreateFolder", model);
        }

        /// <summary>
        /// Edit folder dialog
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="name">The name.</param>
        /// <returns>ViewResult.</returns>
        [Route("EditFolder")]
        public ActionResult EditFolder(string nodeId, string name)
        {
            // The current name arrives with the request, so the edit dialog opens with it already
            // filled in.
            var model = new FolderDialogModel() { Title = Translator.Translate("Edit folder"), NodeId = nodeId, Name = name };
            return View("EditFolder", model);
        }

        /// <summary>
        /// Edit folder dialog
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        [Route("EditFolder")]
        public ActionResult EditFolder(FolderDialogModel model)
        {
            var path = MarketingNavigator.GetPathFromNodeId(model.NodeId);
            // The folder at the path is renamed, and a null result is handled the same way as in
            // create.
            var folder = EmailFolderNode.EditFolder(path, model.Name);

            if (folder == null)
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
                model.Title = Translator.Translate("Edit folder");
            }

            if (ModelState.IsValid)
            {
                // NodeId is returned unchanged here, since renaming keeps the folder at the same
                // path.
                return new ModalActionResult("Submitted", model);
            }

            return View("EditFolder", model);
        }

        #endregion

        #region Move selected Email to Folder
        /// <summary>
        /// Move dialog
        /// </summary>
        /// <returns>ActionResult.</returns>
        [Route("MoveEmail")]
        public ActionResult MoveEmail()
        {
            var title = Translator.Translate("Move Email");

            // The two node types are combined with a bitwise OR, so the selector accepts both a
            // top-level folder and a subfolder as the move target.
            MarketingNodeType selectMode = MarketingNodeType.EmailTopFolder | MarketingNodeType.EmailFolder;

            var model = new SelectDialogModel()
            {
                Title = title,
                Parameters = new Dictionary<string, object>() { { "SelectMode", selectMode } },
                // The root node shoud be  email.
                NavigatorRoot = MarketingNavigator.GetNodeIdFromPath(EmailTopLevelFoldersRootNode.NodePath),
                IsMultiSelect = false
            };

            return View("MoveEmail", model);
        }

        /// <summary>
        /// Move dialog
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        [Route("MoveEmail")]
        public ActionResult MoveEmail(SelectDialogModel model)
        {
            // With nothing selected, the error is attached to the display field of the selection,
            // and the dialog is rebuilt below.
            if (string.IsNullOrEmpty(model.Selected))
            {
                ModelState.AddModelError("SelectedNameForDisplay", Translator.Translate("Required"));
            }
            if (ModelState.IsValid)
            {
                var path = MarketingNavigator.GetPathFromNodeId(model.Selected);
                // For fragments root, 5, 12, skipping "root" leaves 5, 12, so the top folder id is
                // 5. The folder id becomes 12 because that path is not a top-level folder.
                var pathFragments = MarketingNavigator.SplitPathToFragments(path).Skip(1); // first fragment is always 'root'
                var topFolderId = Converter.ToInt32(pathFragments.First());

                // A folder id of 0 is kept when the target is a top-level folder. For example,
                // fragments root, 5 give top folder 5 and folder 0.
                int folderId = 0;
                if (!EmailTopLevelFolderNode.IsTopLevelFolder(path))
                {
                    folderId = Converter.ToInt32(pathFragments.Last());
                }
                // The email ids come from the raw "ID" request value as a comma-separated list,
                // not from the bound model.
                MoveEmail(Request["ID"], folderId, topFolderId);

                //// close the dialog
                return new ModalActionResult("Submitted", model);

            }

            // On failure a fresh GET model is rendered, so the posted selection is not kept. The
            // errors added to ModelState stay on the controller and reach that view.
            return MoveEmail();
        }

        /// <summary>
        /// This funciton moves the specified emails to another folder
        /// </summary>
        /// <param name="emailIds">The email ids.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="topFolderId">The top folder id.</param>
        private void MoveEmail(string emailIds, int folderId, int topFolderId)
        {
            // Empty entries are dropped before conversion, so "3,,7," yields 3 and 7. The query is
            // evaluated lazily by the loop below.
            var ids = from str in emailIds.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                      select Converter.ToInt32(str);

            // Distinct stops an id from being processed twice, and the positive filter drops zero
            // and negative results of the conversion.
            foreach (var emailId in ids.Distinct().Where(emailId => emailId > 0))
            {
                var email = Email.GetEmailById(emailId);
                // An id with no matching email is skipped, so the remaining emails are still
                // moved.
                if (email == null) { continue; }

                // Both folder ids are written before Save, so each saved email holds a matching
                // top folder and folder pair.
                email.TopFolderId = topFolderId;
                email.FolderId = folderId;
                email.Save();
            }
        }
        #endregion

        #region  Save as template
        /// <summary>
        /// Saves the current email as an email template
        /// </summary>
        /// <param name="emailId">The email we save</param>
        /// <returns>ActionResult.</returns>
        [Route("SaveAsTemplate")]
        public ActionResult SaveAsTemplate(int emailId)
        {
            // Only the email id is passed to the dialog, and the template name and description are
            // filled in by the user.
            return View("SaveAsTemplate", new SaveAsTemplateDialogModel() { EmailId = emailId });
        }

        /// <summary>
        /// Saves the current email as an email template
        /// </summary>
        /// <param name="model">The model describing the new email (template).</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        [Route("SaveAsTemplate")]
        public ActionResult SaveAsTemplate(SaveAsTemplateDialogModel model)
        {
            // The copy is made before the try block, so a failure while looking up or copying the
            // email is not turned into the 500 response below. Only a failure in Save is.
            Email email = Email.GetEmailById(model.EmailId).CopyAsTemplate(model.TemplateName, model.TemplateDescription);

            try
            {
                email.Save();
                return new ModalActionResult("Submitted", model);
            }
            catch (Exception exc)
            {
                // A failed save returns status 500 with the exception message instead of closing
                // the dialog.
                return new System.Web.Mvc.HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, exc.Message);
            }
        }
        #endregion

        #region Resend
        /// <summary>
        /// HttpPost: Resend an email
        /// </summary>
        /// <param name="id">int</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <returns>Instruments whether or not a new email (including MailGroups and MailGroupSelection) was created</returns>
        [HttpPost]
        [Route("~/Admin/Marketing/Api/EmailMarketing/ResendEmail")]
        public ActionResult ResendEmail(int id, string providerName)
        {
            // The resend provider is created by its add-in name and cast with "as", so the name
            // decides which resend behaviour builds the new email.
            var provider = AddInManager.CreateAddInInstance(providerName) as EmailResendProvider;
            Email email = Norrovia.EmailMarketing.Email.GetEmailById(id);
            Email newEmail = null;

            if (email != null)
            {
                newEmail = provider.CreateResendEmail(email);
            }

            // newEmail stays null both when no email has the id and when the provider returns
            // null. Both cases end in the exception that names the provider.
            if (newEmail != null)
            {
                // The new email's id and its folder ids are returned as JSON so the caller can
                // locate the copy.
                return Json(new { Id = newEmail.ID, folderId = newEmail.FolderId, topFolderId = newEmail.TopFolderId });
            }
            else
            {
                throw new Exception("A resend of type '" + providerName + "' could not be created");
            }
        }

        #endregion
        #region Select Email

        /// <summary>
        /// Select the specified email dialog
        /// </summary>
        /// <param name="emailId">The email to be initally selected - optional.</param>
        /// <returns>ViewResult.</returns>
        [Route("SelectEmail")]
        public ActionResult SelectEmail(int? emailId)
        {
            var model = new EmailDialogModel() { Title = Translator.Translate("Select Email") };

            // Only a positive id is looked up. A null, zero or negative id, or an unknown email,
            // opens the dialog on the all-emails node.
            var email = emailId.HasValue && emailId.Value > 0 ? Email.GetEmailById(emailId.Value) : null;
            if (email != null)
            {
                // The email's folder pair is turned into a folder path and then a node id, so the
                // navigator opens on the folder that holds the email with that email preselected.
                var nodeId = MarketingNavigator.GetNodeIdFromPath(EmailFolderNode.MakePath(email.FolderId, email.TopFolderId));
                model.FolderNode = nodeId;
                model.SelectedEmailId = email.ID.ToString();
                model.SelectedEmailTitle = email.Subject;
            }
            else
            {
                var emailsNode = new EmailAllNode();
                model.FolderNode = emailsNode.Id;
            }

            return View("SelectEmail", model);
        }

        /// <summary>
        /// Select the specified email dialog
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        [Route("SelectEmail")]
        public ActionResult SelectEmail(EmailDialogModel model)
        {
            if (!String.IsNullOrWhiteSpace(model.Selected))
            {
                // Selected holds a URL-encoded serialized object. It is decoded and deserialized
                // dynamically, and its Id and Subject are copied onto the model.
                var emailVal = Converter.Deserialize<dynamic>(HttpUtility.UrlDecode(model.Selected));
                model.SelectedEmailId = emailVal.Id;
                model.SelectedEmailTitle = emailVal.Subject;
            }

            // The result is submitted with or without a selection. A blank Selected leaves
            // whatever SelectedEmailId and SelectedEmailTitle were posted.
            return new ModalActionResult("Submitted", model);
        }
        #endregion
    }
}
