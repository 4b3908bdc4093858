using Norrovia.AspNet.Views;
using Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models;
using Norrovia.Management.Marketing.Dialogs.Models;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Norrovia.SystemTools;
using Norrovia.UI.Elements;
using Norrovia.UI.Elements.Inputs;
using Norrovia.UI.Elements.Layouts;
using Norrovia.UI.Elements.Screens;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Norrovia.UI.Elements.Screens.Navigation;
using DialogHelper = Norrovia.UI.Elements.Screens.DialogHelper;
using ExpressionHelper = Norrovia.UI.Elements.Displays.ExpressionHelper;
using HiddenHelper = Norrovia.UI.Elements.Inputs.HiddenHelper;
using ListButtonHelper = Norrovia.UI.Elements.Inputs.ListButtonHelper;
using ListHelper = Norrovia.UI.Elements.Displays.ListHelper;
using ListItemHelper = Norrovia.UI.Elements.Displays.ListItemHelper;
using PanelHelper = Norrovia.UI.Elements.Layouts.PanelHelper;
using TextBoxHelper = Norrovia.UI.Elements.Inputs.TextBoxHelper;

namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing
{
    /// <summary>
    /// Class EmailMarketingViews.
    /// Implements the <see cref="Norrovia.AspNet.Views.ElementViews" />
    /// </summary>
    /// <seealso cref="Norrovia.AspNet.Views.ElementViews" />
    [ElementViews("Marketing/Dialogs/EmailMarketing/EmailMarketingController")]
    [ElementViews("Marketing/Dialogs/EmailMarketing")]
    public class EmailMarketingViews : ElementViews
    {
        #region Email Folder (MailFolderNode)

        /// <summary>
        /// Create folder dialog.
        /// </summary>
        /// <returns>Dialog.</returns>
        public Dialog CreateFolder()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();

            return DialogHelper.Dialog(factory).SetTitle(model => model.Title).SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory)
                    .WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox1").SetLabel(Translator.Translate("Name of folder"))
                                .SetModel(model => model.Name)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                   ))
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }

        /// <summary>
        /// Edit folder.
        /// </summary>
        /// <returns>Dialog.</returns>
        public Dialog EditFolder()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();

            return DialogHelper.Dialog(factory).SetTitle(model => model.Title).SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory).WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox1").SetLabel(Translator.Translate("Name of folder")).
                                                                                                         SetModel(model => model.Name)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                ))
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }
        #endregion
        #region Move Email

        public Screen MoveEmail()
        {
            var factory = new ElementBuilderFactory<SelectDialogModel>();

            return SelectTreeDialogView<SelectDialogModel, MarketingNavigator>(factory).SetTitle(model => model.Title)
                .WithSubmitCancel().Element;
        }

        #endregion 
        #region Save as template
        public Dialog SaveAsTemplate()
        {
            var factory = new ElementBuilderFactory<SaveAsTemplateDialogModel>();

            return DialogHelper.Dialog(factory).SetTitle(model => model.Title).WithSection(SectionHelper.Section(factory).WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox1").SetLabel(Translator.Translate("Template name")).
                                                                                                         SetModel(model => model.TemplateName)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                       ).WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox2").SetLabel(Translator.Translate("Template description")).
                                                                                                         SetModel(model => model.TemplateDescription)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                       )).WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }
        #endregion
        #region Select email dialog
        /// <summary>
        /// Navigates to the SelectEmail view.
        /// </summary>
        /// <returns>Screen.</returns>
        public Screen SelectEmail()
        {
            var factory = new ElementBuilderFactory<EmailDialogModel>();
            return new Screen(factory)
                    .WithPanel(PanelHelper.Panel(factory)
                    .WithPanelBack(PanelHelper.PanelBack(factory)
                        .WithList(ListHelper.List(factory)
                            .WithItemGroup(ListHelper.ListItemGroup(factory)
                                .WithItem(ListHelper.ListItem(factory).SetTitle(Translator.Translate("Name")).SetAttribute("style", "grid-column-span: 2;")
                                    .SetAdditionalInformation(Translator.Translate("Type")).SetAttribute("style", "grid-column-span: 1;"))
                                .WithItems<EmailDialogModel, MarketingNavigator>((model, navigator) =>
                                {
                                    MarketingNavigator.MarketingNodeDictionary<ListHelper.ListItem.Builder>(factory, ref navigator, model.FolderNode)
                                        .Add(EmailNode.NodeTypeName, (node, builder) =>
                                        {
                                            var emailNode = node as EmailNode;
                                            var email = emailNode.GetEmail();

                                            builder.SetIcon(Icon.File);
                                            builder.SetTitle(email.Subject);
                                            var additionalData = string.Empty;

                                            if (email.IsTemplate)
                                            {
                                                additionalData += "Template";
                                            }
                                            builder.SetAdditionalInformation(Regex.Replace(additionalData, "<.*?>", ""));

                                            var id = emailNode.DeviceId;
                                            if (email.FolderId <= 0)
                                                builder.SetLocationUrl(new UI.UrlBuilder().
                                                    Set("view", "Email").
                                                    Set("top", email.TopFolderId.ToString()).
                                                    Set("pell", "").
                                                    Set("currentList", "Emails").Set("currentListName", "Emails").
                                                    Add("selectEmailDialog", "1").Add("id", id).ToString());
                                            else
                                                builder.SetLocationUrl(new UI.UrlBuilder().
                                                    Set("view", "Email").
                                                    Set("customerview", "all").
                                                    Set("folder", email.TopFolderId + "$" + email.FolderId).
                                                    Set("currentList", email.FolderId + "_" + id).Set("currentListName", "Customer All").
                                                    Add("selectEmailDialog", "1").ToString());
                                        })
                                        .Add(EmailFolderNode.NodeTypeName, (node, builder) =>
                                        {
                                            builder.SetIcon(Icon.Folder).DisableSelect();
                                        });

                                }))))).WithCancel().Element;
        }

        /// <summary>
        /// Navigates to the SelectEmail view
        /// </summary>
        /// <returns>Screen.</returns>
        public Screen SelectEmailNavigation()
        {
            var factory = new ElementBuilderFactory<EmailDialogModel>();
            return new Screen(factory)
                    .WithPanel(PanelHelper.Panel(factory)
                    .WithPanelBack(PanelHelper.PanelBack(factory)
                            .WithList(ListHelper.List(factory)
                            .WithItemGroup(ListHelper.ListItemGroup(factory)
                                .WithItem(ListHelper.ListItem(factory).SetId("MarketingEmail").SetName("Navigation")
                                        .SetTitle(Translator.Translate("Marketing > Email"))
                                        .SetLocationUrl(new UI.UrlBuilder().
                                                    Set("view", "Email").
                                                    Set("selectEmailDialog", "1").
                                                    Set("folder", "TopLevel$0").
                                                    Set("id", "root").
                                                    Set("pell", "").
                                                    Set("currentList", "Emails").Set("currentListName", "Emails").
                                                    ToString())
                        ))))).Element;
        }
        #endregion
    }
}
