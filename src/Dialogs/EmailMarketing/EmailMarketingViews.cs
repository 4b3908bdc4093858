/*
 * Builds the email-marketing dialogs as element trees: two folder-name dialogs, a save-as-template
 * form, an email picker, and a move dialog that is handed to the shared MarketingDialogViews
 * picker. Each builder method creates an ElementBuilderFactory typed on its dialog model and
 * chains setters whose lambdas bind inputs to that model's properties. It ends with .Element to
 * return the finished Dialog. Only SelectEmail reads state while building: it takes the
 * controller's current model to choose the folder the tree expands to, the items URL the grid
 * loads and the email that starts selected. Clicking a tree node refills the grid, and picking a
 * grid row submits the dialog.
 */
using Norrovia.AspNet;
using Norrovia.AspNet.Views;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models;
using Norrovia.Management.Users;
using Norrovia.SystemTools;
using Norrovia.UI.Elements;
using Norrovia.UI.Elements.Actions;
using Norrovia.UI.Elements.Displays;
using Norrovia.UI.Elements.Inputs;
using Norrovia.UI.Elements.Layouts;
using Norrovia.UI.Elements.Screens;
using System.Collections.Generic;

namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing
{
    public partial class EmailMarketingViews : ElementViews
    {
        /// <summary>
        /// Builds a one-field dialog for a folder name. The title comes from
        /// FolderDialogModel.Title, so the controller sets the wording, and the typed text posts
        /// back as Name, with focus on the box when the dialog opens.
        /// </summary>
        public Dialog CreateFolder()
        {
            // The generic argument fixes which model the lambdas below can reference, so a
            // property missing from FolderDialogModel fails to compile.
            var builder = new ElementBuilderFactory<FolderDialogModel>();
            // The fixed id textbox1 and the empty validation message are the same as in
            // EditFolder, and the buttons are a translated Ok submit and Cancel pair.
            return builder.Dialog()
                      .SetTitle(model => model.Title)
                      .SetSize(DialogSize.Normal)
                      .WithSection(builder.Section()
                          .WithTextBox(builder.TextBox()
                              .SetId("textbox1")
                              .SetLabel(Translate("Name of folder"))
                              .SetModel(model => model.Name)
                              .SetValidationMessage("")
                              .SetAutofocus(true)
                          )
                      )
                      .WithSubmitCancel(Translate("Ok"), Translate("Cancel")).Element;
        }

        /// <summary>
        /// The element tree matches CreateFolder exactly, so any difference between the two dialogs
        /// lies in the Title and Name values the controller puts in the model, such as a Name
        /// already filled in.
        /// </summary>
        public Dialog EditFolder()
        {
            var builder = new ElementBuilderFactory<FolderDialogModel>();
            return builder.Dialog()
                      .SetTitle(model => model.Title)
                      .SetSize(DialogSize.Normal)
                      .WithSection(builder.Section()
                          .WithTextBox(builder.TextBox()
                              .SetId("textbox1")
                              .SetLabel(Translate("Name of folder"))
                              .SetModel(model => model.Name)
                              .SetValidationMessage("")
                              .SetAutofocus(true)
                          )
                      )
                      .WithSubmitCancel(Translate("Ok"), Translate("Cancel")).Element;
        }

        /// <summary>
        /// Reuses the shared marketing picker and passes this view object to it; the picker's
        /// layout is defined in MarketingDialogViews, not here.
        /// </summary>
        public Dialog MoveEmail() =>
            MarketingDialogViews.SelectPicker(this);

        /// <summary>
        /// Collects a name and a description for a template. The hidden EmailId keeps the source
        /// email's id in the form, so the posted SaveAsTemplateDialogModel still holds it. Unlike
        /// the folder dialogs, it uses a fixed translated title and sets no explicit size.
        /// </summary>
        public Dialog SaveAsTemplate()
        {
            var builder = new ElementBuilderFactory<SaveAsTemplateDialogModel>();
            return builder.Dialog()
                .SetTitle(Translate("Save as template"))
                .WithSection(
                    builder.Section()
                        .WithTextBox(
                            builder.TextBox()
                                .SetLabel(Translate("Name"))
                                .SetModel(model => model.TemplateName)
                                .SetAutofocus(true)
                        )
                        .WithTextBox(
                            builder.TextBox()
                                .SetLabel(Translate("Description"))
                                .SetModel(model => model.TemplateDescription)
                        )
                        .WithHidden(builder.Hidden()
                        .SetModel(model => model.EmailId)
                )
            )
            .WithSubmitCancel(Translate("Ok"), Translate("Cancel")).Element;
        }

        /// <summary>
        /// Builds a two-pane email picker: a folder tree on the left spans 4 columns, and a paged
        /// grid of that folder's emails on the right spans 8. Selecting a grid row writes its id
        /// into the hidden selectedEmail field, which is bound to Selected, and submits at once, so
        /// the choice returns without an Ok button and the dialog offers only Close. The grid shows
        /// 15 rows per page and keeps its selection. It identifies rows by a hidden Id column and
        /// displays subject, sender name, creation date and state.
        /// </summary>
        public Dialog SelectEmail()
        {
            var builder = new ElementBuilderFactory<EmailDialogModel>();

            // Requires the controller's model to be an EmailDialogModel. With any other type or no
            // model, the as-cast yields null and the next line throws a NullReferenceException.
            var dialogModel = Context.Controller.ViewData.Model as EmailDialogModel;
            // The previously chosen email id, which is passed to the grid's SetSelectedItem
            // further down.
            var selected = dialogModel.SelectedEmailId;

            // A non-empty FolderNode means the dialog reopens on a known folder. In that case
            // autoLoad makes the grid load at once instead of waiting for a tree click.
            var autoLoad = !string.IsNullOrEmpty(dialogModel.FolderNode);
            // Stays empty when there is no folder, and it seeds both the hidden selectedFolder
            // value and the grid's initial items URL.
            var nodeId = string.Empty;
            // Left null when there is no folder, so SetSelectedNodePath receives null.
            List<string> expandPath = null;
            if (autoLoad)
            {
                nodeId = dialogModel.FolderNode;

                expandPath = new System.Collections.Generic.List<string>();
                // Turns the node id back into a path, splits it into fragments, and the loop then
                // records the node id of every cumulative prefix. For example, fragments A, B and
                // C give the ids for MakePath("", A), then that path plus B, then that path plus
                // C. The last id is the folder itself, and the list becomes the tree's selected
                // node path.
                var pathFragments = MarketingNavigator.SplitPathToFragments(MarketingNavigator.GetPathFromNodeId(nodeId));
                var pathStep = "";
                foreach (var path in pathFragments)
                {
                    // Extends the running path by one fragment. Because pathStep is reused, each
                    // id covers all fragments so far rather than only the current one.
                    pathStep = MarketingNavigator.MakePath(pathStep, path);
                    // If the path splits into no fragments, expandPath is left as an empty list
                    // rather than null.
                    expandPath.Add(MarketingNavigator.GetNodeIdFromPath(pathStep));
                }
            }

            // The tree is rooted at the EMAIL node and loads from the Marketing navigator URL, and
            // SelectMode sends the OR of the listed node types to that data source. Menus,
            // adornments and the default trigger on the preselected node are switched off.
            // Clicking a node runs these actions in order: store the node's {id} in hidden
            // selectedFolder, which posts as FolderNode; point EmailsGrid at that node's items
            // URL; fetch; hide the nothing-selected infobar; and show the grid container. The data
            // source must change before the fetch, or the grid reloads the old folder.
            return
                builder.Dialog()
                       .SetTitle(model => model.Title)
                       .SetSize(DialogSize.Medium)
                       .SetHidePadding(true)
                       .WithSection(builder.Section()
                                           .SetColumns(4)
                                           .WithWrap(builder.ScrollableTreeWrapper()
                                                            .WithTreeView(builder.TreeView()
                                                                                 .SetId("tree1")
                                                                                 .SetDataSource(Norrovia.Management.NavigatorController
                                                                                                          .NavigateUrl("Marketing", null))
                                                                                 .SetRootNode(MarketingNavigator.GetNodeIdFromPath("EMAIL"))
                                                                                 .SetDataSourceParameters(new System.Collections.Generic.Dictionary<string, object>
                                                                                     {
                                                                                         {
                                                                                             "SelectMode", Nodes.MarketingNodeType.Dashboard |
                                                                                                 Nodes.MarketingNodeType.EmailTopFolder |
                                                                                                 Nodes.MarketingNodeType.EmailFolder |
                                                                                                 Nodes.MarketingNodeType.EmailDraftFolder |
                                                                                                 Nodes.MarketingNodeType.EmailScheduledFolder |
                                                                                                 Nodes.MarketingNodeType.EmailSentFolder |
                                                                                                 Nodes.MarketingNodeType.EmailSplitTestFolder |
                                                                                                 Nodes.MarketingNodeType.SmpRoot |
                                                                                                 Nodes.MarketingNodeType.SmpAll |
                                                                                                 Nodes.MarketingNodeType.SmpTopFolder |
                                                                                                 Nodes.MarketingNodeType.SmpFolder |
                                                                                                 Nodes.MarketingNodeType.SmpDraftFolder |
                                                                                                 Nodes.MarketingNodeType.SmpScheduledFolder |
                                                                                                 Nodes.MarketingNodeType.SmpPublishedFolder |
                                                                                                 Nodes.MarketingNodeType.LeadsRoot |
                                                                                                 Nodes.MarketingNodeType.LeadsStatesRoot |
                                                                                                 Nodes.MarketingNodeType.LeadsState |
                                                                                                 Nodes.MarketingNodeType.LeadsNotLeads |
                                                                                                 Nodes.MarketingNodeType.LeadsPotentialLeads |
                                                                                                 Nodes.MarketingNodeType.LeadsExcludedCompanies |
                                                                                                 Nodes.MarketingNodeType.Sms |
                                                                                                 Nodes.MarketingNodeType.SplitTest |
                                                                                                 Nodes.MarketingNodeType.ProfileRoot |
                                                                                                 Nodes.MarketingNodeType.ProfileNew |
                                                                                                 Nodes.MarketingNodeType.ProfileUsage |
                                                                                                 Nodes.MarketingNodeType.Profile |
                                                                                                 Nodes.MarketingNodeType.LeadsApprovedLeads |
                                                                                                 Nodes.MarketingNodeType.EmailAutomationRoot
                                                                                         }


                                                                                     })
                                                                                 .SetExecuteDefaultTriggerForSelectedNode(false)
                                                                                 .SetEnableMenus(false)
                                                                                 .SetEnableAdornments(false)
                                                                                 .SetSelectedNodePath(expandPath)
                                                                                 .OnDefaultTrigger(new Actions.CompositeAction(new Core.UI.Actions.Action[]{
                                                new Actions.SetValueAction("selectedFolder", "{id}"),
                                                new Actions.GridDataSourceUpdateAction("EmailsGrid", Norrovia.Management.NavigatorController.ItemsUrl("Marketing", "{id}")),
                                                new Actions.GridFetchAction("EmailsGrid"),
                                                new Actions.ElementHideAction("#NothingSelectedInfobar"),
                                                new Actions.ElementShowAction("#" + GridView.GetContainerId("EmailsGrid"))
                                            })))).WithHidden(builder.Hidden()
                                                                    .SetId("selectedFolder")
                                                                    .SetName("FolderNode")
                                                                    .SetValue(nodeId)))
                       .WithSection(builder.Section()
                                           .SetColumns(8)
                                           .WithGridView(builder.GridView()
                                                                .SetId("EmailsGrid")
                                                                .SetRowCount(15)
                                                                .SetNavigation(GridViewNavigationType.Pagination)
                                                                .SetDataSource(Norrovia.Management.NavigatorController.ItemsUrl("Marketing", nodeId))
                                                                .SetKeepSelection(true)
                                                                .SetAutoLoad(autoLoad)
                                                                .SetSelectedItem(selected)
                                                                .OnSelect(new Actions.CompositeAction(new Core.UI.Actions.Action[]{
                                                                    new Actions.SetValueAction(){ Target="selectedEmail" },
                                                                    new Norrovia.UI.Elements.Actions.SubmitAction()
                                                                }))
                                                                .WithGridColumn(builder.GridColumn()
                                                                    .SetVisible(false)
                                                                    .SetIdentifier(true)
                                                                    .SetId("Id")
                                                                    .SetTitle("ID"))
                                                                .WithGridColumn(builder.GridColumn()
                                                                    .SetId("Subject")
                                                                    .SetTitle("Subject")
                                                                    .SetTruncateText(true)
                                                                    .SetEnableTooltip(true))
                                                                .WithGridColumn(builder.GridColumn()
                                                                    .SetId("SenderName")
                                                                    .SetTitle("From name"))
                                                                .WithGridColumn(builder.GridColumn()
                                                                    .SetId("CreatedDate")
                                                                    .SetTitle("Created")
                                                                )
                                                                .WithGridColumn(builder.GridColumn()
                                                                                       .SetId("State")
                                                                                       .SetTitle("State")))
                                                            .WithHidden(builder.Hidden()
                                                                               .SetId("selectedEmail")
                                                                               .SetModel(model => model.Selected)))
                       .WithClose("Close")
                       .Element;
        }
    }
}
