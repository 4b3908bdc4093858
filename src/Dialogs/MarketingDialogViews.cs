/*
 * Builds the element tree for the node-picker dialog that MarketingDialogController renders. A
 * tree view loads nodes from the Marketing navigator URL, starting at the model's NavigatorRoot
 * and sending the model's Parameters along. Activating a node copies its {title} and {id} into two
 * hidden fields and a read-only textbox. The ids of those fields are what the controller reads
 * back on post. Selected binds to the model, and SelectedNameForDisplay is where the
 * required-field error appears.
 */
namespace Norrovia.Management.Marketing.Dialogs
{
    using Actions;
    using AspNet.Views;
    using Norrovia.Management.Marketing.Dialogs.Models;
    using Norrovia.SystemTools;
    using Norrovia.UI.Elements;
    using Norrovia.UI.Elements.Displays;
    using Norrovia.UI.Elements.Inputs;
    using Norrovia.UI.Elements.Layouts;
    using Norrovia.UI.Elements.Screens;

    public class MarketingDialogViews : ElementViews
    {
        public Dialog Select()
        {
            return SelectPicker(this);
        }

        /// <summary>
        /// Static, so the same dialog definition can be built from another ElementViews as well as
        /// from Select().
        /// </summary>
        public static Dialog SelectPicker(ElementViews elementView)
        {
            var factory = new ElementBuilderFactory<SelectDialogModel>();

            // Menus and adornments are turned off, so the tree serves only for picking and offers
            // no node actions.
            var tree = TreeViewHelper.TreeView(factory)
            .SetId("tree1")
            .SetRootNode(model => model.NavigatorRoot)
            .SetDataSource(NavigatorController.NavigateUrl("Marketing"))
            .SetDataSourceParameters(model => model.Parameters)
            .SetEnableMenus(false)
            .SetEnableAdornments(false)
            .SetMultiselect(model => model.IsMultiSelect)
                .OnDefaultTrigger(new CompositeAction(new SetValueAction("SelectedName", "{title}"), new SetValueAction("Selected", "{id}"), new SetValueAction("SelectedNameForDisplay", "{title}")));

            ElementBuilder<Dialog> dialog = DialogHelper.Dialog(factory)
                .SetTitle(model => model.Title)
                .SetSize(DialogSize.Medium)
                .SetHidePadding(true)
                .WithSection(SectionHelper.Section(factory)
                    .WithWrap(WrapHelper.ScrollableTreeWrapper(factory)
                        .WithTreeView(tree)
                        .WithTextBox(TextBoxHelper.TextBox(factory)
                            .SetDisabled(true)
                            .SetLabel(Translator.Translate("Selected"))
                            .SetValidationMessage("")
                            .SetId("SelectedNameForDisplay")
                        )
                    )
                    .WithHidden(HiddenHelper.Hidden(factory)
                        .SetId("SelectedName")
                    )
                    .WithHidden(HiddenHelper.Hidden(factory)
                        .SetId("Selected")
                    )
                )
                .WithSubmitCancel(Translator.Translate("Select"), Translator.Translate("Cancel"));
            return dialog.Element;
        }
    }
}
