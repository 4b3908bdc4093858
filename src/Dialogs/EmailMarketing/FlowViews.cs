/*
 * Builds the three dialogs that FlowController requests by view name: CreateFolder, EditFolder and
 * DeleteConfirmation. All three are bound to FolderDialogModel, and the dialog title comes from
 * the model's Title, which the controller sets. The create and edit dialogs have one autofocused
 * text box bound to Name, which is posted back as the folder name. The delete dialog shows Name as
 * static text and posts NodeId back through a hidden field, so the id reaches the POST action
 * unchanged.
 */
using Norrovia.AspNet.Views;
using Norrovia.Management.Marketing.Dialogs.EmailMarketing.Models;
using Norrovia.SystemTools;
using Norrovia.UI.Elements;
using Norrovia.UI.Elements.Displays;
using Norrovia.UI.Elements.Layouts;
using Norrovia.UI.Elements.Screens;
using System.Web.Mvc;
using DialogHelper = Norrovia.UI.Elements.Screens.DialogHelper;
using HiddenHelper = Norrovia.UI.Elements.Inputs.HiddenHelper;
using StaticNodeHelper = Norrovia.UI.Elements.Displays.StaticNodeHelper;
using TextBoxHelper = Norrovia.UI.Elements.Inputs.TextBoxHelper;

namespace Norrovia.Management.Marketing.Dialogs.EmailMarketing
{
    public class FlowViews : ElementViews
    {
        #region FlowFolder
        public Dialog CreateFolder()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();

            // The text box is bound to Name, so the typed value arrives as model.Name in the POST
            // action. An empty validation message is set on the text box.
            return DialogHelper.Dialog(factory).SetTitle(model => model.Title).SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory)
                    .WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox1").SetLabel(Translator.Translate("Name of folder"))
                                .SetModel(model => model.Name)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                   ))
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }

        public Dialog EditFolder()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();

            // This builds the same form as CreateFolder. The text box starts with the current
            // name, which the controller puts in the model before rendering.
            return DialogHelper.Dialog(factory).SetTitle(model => model.Title).SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory).WithTextBox(TextBoxHelper.TextBox(factory).SetId("textbox1").SetLabel(Translator.Translate("Name of folder")).
                                                                                                         SetModel(model => model.Name)
                                .SetValidationMessage("")
                                .SetAutofocus(true)
                ))
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }

        public Dialog DeleteConfirmation()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();

            // Name holds the confirmation message here, shown as static text. The hidden NodeId
            // sends the folder or flow id back on submit, where the controller reads it.
            return DialogHelper.Dialog(factory).SetTitle(model => model.Title)
                .WithSection(SectionHelper.Section(factory)
                    .WithStaticNode(StaticNodeHelper.StaticNode(factory).SetTitle(model => model.Name))
                    .WithHidden(HiddenHelper.Hidden(factory).SetModel(model => model.NodeId))

                )
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel")).Element;
        }
        #endregion
    }
}
