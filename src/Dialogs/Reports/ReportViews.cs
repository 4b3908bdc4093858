/*
 * Defines the two small dialogs that ReportController renders for creating and renaming a report
 * folder. Both consist of one autofocused textbox bound to the model's Name, with OK and Cancel
 * buttons. The title comes from the model, so the controller decides the heading on each render.
 * The empty validation message leaves room for the errors the controller adds under Name.
 */
namespace Norrovia.Management.Marketing.Dialogs.Reports
{
    using AspNet.Views;
    using Norrovia.Management.Marketing.Dialogs.Reports.Models;
    using Norrovia.SystemTools;
    using Norrovia.UI.Elements;
    using Norrovia.UI.Elements.Inputs;
    using Norrovia.UI.Elements.Layouts;
    using Norrovia.UI.Elements.Screens;

    public class ReportViews : ElementViews
    {
        public Dialog CreateFolder()
        {
            var factory = new ElementBuilderFactory<FolderDialogModel>();
            ElementBuilder<Dialog> dialog = DialogHelper.Dialog(factory)
                .SetTitle(model => model.Title)
                .SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory)
                    .WithTextBox(TextBoxHelper.TextBox(factory)
                        .SetId("textbox1")
                        .SetLabel(Translator.Translate("Name of folder"))
                        .SetModel(model => model.Name)
                        .SetValidationMessage("")
                        .SetAutofocus(true)
                    )
                )
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel"));
            return dialog.Element;
        }

        public Dialog EditFolder()
        {
            // Same layout as CreateFolder. For rename, the controller fills Name with the old
            // name, so the textbox opens pre-filled.
            var factory = new ElementBuilderFactory<FolderDialogModel>();
            ElementBuilder<Dialog> dialog = DialogHelper.Dialog(factory)
                .SetTitle(model => model.Title)
                .SetSize(DialogSize.Small)
                .WithSection(SectionHelper.Section(factory)
                    .WithTextBox(TextBoxHelper.TextBox(factory)
                        .SetId("textbox1")
                        .SetLabel(Translator.Translate("Name of folder"))
                        .SetModel(model => model.Name)
                        .SetValidationMessage("")
                        .SetAutofocus(true)
                    )
                )
                .WithSubmitCancel(Translator.Translate("Ok"), Translator.Translate("Cancel"));
            return dialog.Element;
        }
    }
}
