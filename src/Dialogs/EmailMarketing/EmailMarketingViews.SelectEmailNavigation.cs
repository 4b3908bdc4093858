/*
 * Builds the navigation screen for the select-email dialog. The screen is a single panel whose
 * list holds one item titled "Marketing > Email". The item's location URL opens the Email view
 * with a set of query parameters for the dialog, including the starting folder, node id and
 * current list. Each builder is created from one factory typed to EmailDialogModel, so any
 * bindings refer to the same model the controller's SelectEmail actions use. The nested With calls
 * build the element tree from the outside in, and Element takes the finished Screen from the
 * builder.
 */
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
using DialogHelper = Norrovia.UI.Elements.Screens.DialogHelper;
using HiddenHelper = Norrovia.UI.Elements.Inputs.HiddenHelper;
using ListHelper = Norrovia.UI.Elements.Displays.ListHelper;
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
    public partial class EmailMarketingViews : ElementViews
    {
        #region Select email dialog
        /// <summary>
        /// Navigates to the SelectEmail view
        /// </summary>
        /// <returns>Screen.</returns>
        public Screen SelectEmailNavigation()
        {
            // One factory is shared by every builder below, so the panel, list, group and item all
            // work with the same model type.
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
