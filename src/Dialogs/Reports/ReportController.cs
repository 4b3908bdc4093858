/*
 * Creates and renames folders under a fixed reports root through two dialog flows, each with a GET
 * action and a POST action. A posted name is first cleaned by ReplaceCharacters. It is then
 * checked with IsInsideReportsFolder so that the parent and the result stay under the root. Only
 * then is the file operation run. Any failure adds an error to the Name field and re-renders the
 * dialog. Success fills NodeId and returns a "Submitted" modal result.
 */
namespace Norrovia.Management.Marketing.Dialogs.Reports
{
    using Norrovia.Content.Files;
    using Norrovia.Content.Files.Information;
    using Norrovia.Core;
    using Norrovia.Management.Actions;
    using Norrovia.Management.Marketing.Dialogs.Reports.Models;
    using Norrovia.Management.Marketing.Nodes.Reports;
    using Norrovia.SystemTools;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;

    [RouteArea("Admin")]
    [RoutePrefix("Marketing/Dialogs/Reports")]
    public class ReportController : Controller
    {
        /// <summary>
        /// Every folder path built here is this root followed by the model's relative Folder and a
        /// name.
        /// </summary>
        internal const string ReportsPath = "/System/OMC/Marketing reports";

        [Route("CreateFolder")]
        public ActionResult CreateFolder(string folder)
        {
            return View("CreateFolder", new FolderDialogModel { Title = Translator.Translate("Create folder"), Folder = folder });
        }

        [HttpPost]
        [Route("CreateFolder")]
        public ActionResult CreateFolder(FolderDialogModel model)
        {
            if (string.IsNullOrEmpty(model.Name))
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
            }
            else
            {
                List<string> warnings = null;
                // Any warning blocks the create, and the model keeps the cleaned name, so the
                // re-rendered textbox shows the proposed replacement.
                model.Name = ReplaceCharacters("folder", model.Name, out warnings);
                if (warnings.Any())
                {
                    ModelState.AddModelError("Name", string.Join("\r\n", warnings));
                }
                else if (!IsInsideReportsFolder(model.Folder, 0) || !IsInsideReportsFolder(model.Folder + "/" + model.Name, 1))
                {
                    ModelState.AddModelError("Name", Translator.Translate("Invalid folder"));
                }
                else
                {
                    OperationReport result = FilesAndFolders.MakeFolder(ReportsPath + "/" + model.Folder, model.Name);

                    // A failed operation that carries no messages adds no error, so the dialog is
                    // still submitted.
                    if (!result.OperationSucceeded && result.Messages.Any())
                    {
                        ModelState.AddModelError("Name", result.Messages.First().MessageText);
                    }
                }
            }

            if (ModelState.IsValid)
            {
                model.NodeId = ReportRootNode.GetReportNodeId(model.Folder, model.Name);
                return new ModalActionResult("Submitted", model);
            }

            // Title is set again so the re-rendered dialog always shows the create heading.
            model.Title = Translator.Translate("Create folder");
            return View("CreateFolder", model);
        }

        [Route("EditFolder")]
        public ActionResult EditFolder(string folder, string oldName)
        {            
            return View("EditFolder", new FolderDialogModel { Title = Translator.Translate("Rename folder"), Folder = folder, Name = oldName, OldName = oldName });
        }

        [HttpPost]
        [Route("EditFolder")]
        public ActionResult EditFolder(FolderDialogModel model)
        {
            // Cleaning runs before the empty check. A whitespace-only name therefore comes back
            // unchanged, together with a "Required" warning.
            model.Name = ReplaceCharacters("folder", model.Name, out var warnings);
            if (string.IsNullOrEmpty(model.Name))
            {
                ModelState.AddModelError("Name", Translator.Translate("Required"));
            }
            else if (warnings.Any())
            {
                ModelState.AddModelError("Name", string.Join("\r\n", warnings));
            }
            else if (!IsInsideReportsFolder(model.Folder + "/" + model.OldName, 1) || !IsInsideReportsFolder(model.Folder + "/" + model.Name, 1))
            {
                ModelState.AddModelError("Name", Translator.Translate("Invalid folder"));
            }
            else
            {
                string sourceDirectoryPath = ReportsPath + "/" + model.Folder + "/" + model.OldName;
                string targetDirectoryPath = ReportsPath + "/" + model.Folder + "/" + model.Name;
                OperationReport result = FilesAndFolders.RenameFolder(sourceDirectoryPath, targetDirectoryPath);

                if (!result.OperationSucceeded && result.Messages.Any())
                {
                    ModelState.AddModelError("Name", result.Messages.First().MessageText);
                }
            }

            if (ModelState.IsValid)
            {
                model.NodeId = ReportRootNode.GetReportNodeId(model.Folder, model.Name);
                return new ModalActionResult("Submitted", model);
            }

            model.Title = Translator.Translate("Rename folder");
            return View("EditFolder", model);
        }

        /// <summary>
        /// Walks the path segments, split on '/' or '\', and tracks depth. An empty or "." segment
        /// is skipped. A segment made only of dots, such as "..", goes up a level, and any other
        /// segment goes down one. Dropping below 0 fails at once. Example: "a/../.." gives 1, 0,
        /// then -1, so false. "x/y" with minDepth 1 ends at depth 2, so true. A null or empty path
        /// has depth 0, so it passes only when minDepth is 0.
        /// </summary>
        private static bool IsInsideReportsFolder(string relativePath, int minDepth)
        {
            var depth = 0;
            foreach (var part in (relativePath ?? string.Empty).Split('/', '\\'))
            {
                var segment = part.Trim();
                if (segment.Length == 0 || segment == ".")
                {
                    continue;
                }

                // Trim('.') makes "...", "...." and similar segments count as a step up, the same
                // as "..".
                if (segment.Trim('.').Length == 0)
                {
                    depth--;
                    if (depth < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    depth++;
                }
            }

            return depth >= minDepth;
        }

        /// <summary>
        /// Returns the name with disallowed characters removed or replaced, and fills warnings with
        /// a reason for each change. Example: " a+b#c " is trimmed to "a+b#c" and ends as "a_b_c".
        /// The warnings are then a header, the '+' line, the '#' line and "will be renamed".
        /// </summary>
        private static string ReplaceCharacters(string subject, string fileName, out List<string> warnings)
        {
            warnings = new List<string>();

            if (string.IsNullOrWhiteSpace(fileName))
            {
                warnings.Add("Required");
                // A blank or over-long name is returned untouched, without trimming, because the
                // caller rejects it anyway.
                return fileName;
            }

            if (fileName.Length > 255)
            {
                warnings.Add("Max 255 characters");
                return fileName;
            }

            string cleanFileName = fileName.Trim();

            // Removes path separators and wildcard characters entirely, whereas the later checks
            // replace characters with '_'.
            var r = new Regex(@"[\\/*?:|""<>]");
            if (r.IsMatch(cleanFileName))
            {
                cleanFileName = r.Replace(cleanFileName, "");
                warnings.Add("It can not contain any of these characters \\/*?:|\"<>. ");
            }

            if (cleanFileName.IndexOf(',') > -1 || cleanFileName.IndexOf(';') > -1)
            {
                cleanFileName = cleanFileName.Replace(',', '_');
                cleanFileName = cleanFileName.Replace(';', '_');
                warnings.Add("You can't move or rename " + subject + "s containing ',' or ';' characters through the file manager. ");
            }

            if (cleanFileName.IndexOf('+') > -1)
            {
                cleanFileName = cleanFileName.Replace('+', '_');
                warnings.Add("Character '+' is invalid. ");
            }

            if (cleanFileName.IndexOf('\'') > -1)
            {
                cleanFileName = cleanFileName.Replace('\'', '_');
                warnings.Add("Character ''' is invalid. ");
            }

            if (cleanFileName.IndexOf('#') > -1)
            {
                cleanFileName = cleanFileName.Replace('#', '_');
                warnings.Add("Character '#' is invalid. ");
            }

            if (warnings.Any())
            {
                // The header and trailer are added only when a character rule fired, so a clean
                // name yields an empty list.
                warnings.Insert(0, "Warning! The " + subject + " name '" + fileName + "' contains invalid characters. ");
                warnings.Add("This " + subject + " will be renamed.");
            }

            // Repeated dashes are collapsed without any warning. Replace is non-overlapping, so
            // "a---b" becomes "a--b" and then "a-b", which is why the replace runs in a loop.
            while (cleanFileName.IndexOf("--") > -1)
            {
                cleanFileName = cleanFileName.Replace("--", "-");
            }
            return cleanFileName;
        }
    }
}
