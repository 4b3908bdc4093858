// Stand-in for the Norrovia platform, which is not to be had: the UI element builders, which record what
// is set, and the views that build them in code, found by a view engine and rendered as indented text
// with the model's values and the ModelState errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using Newtonsoft.Json;
using Norrovia.SystemTools;
using Norrovia.UI.Elements;
using Norrovia.UI.Elements.Displays;
using Norrovia.UI.Elements.Screens;
using Action = Norrovia.Core.UI.Actions.Action;

namespace Norrovia.UI
{
    public class UrlBuilder
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public UrlBuilder Set(string name, string value)
        {
            parameters[name] = value;
            return this;
        }

        public override string ToString()
        {
            return "?" + string.Join("&", parameters.Select(item => Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value)));
        }
    }
}

namespace Norrovia.UI.Elements
{
    public enum DialogSize
    {
        Small,
        Normal,
        Medium
    }

    public enum GridViewNavigationType
    {
        Pagination
    }

    public class Element
    {
        private readonly List<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>();
        private readonly List<Element> children = new List<Element>();

        public Element(string kind)
        {
            Kind = kind;
        }

        public string Kind { get; }

        internal string Field { get; set; }

        internal void Set(string name, object value)
        {
            properties.Add(new KeyValuePair<string, object>(name, value));
        }

        internal void Add(Element child)
        {
            children.Add(child);
        }

        // One line an element: its kind and what was set, model values read from the model; then the
        // ModelState errors of its field, and its children indented.
        public void Render(TextWriter writer, object model, ModelStateDictionary modelState, int depth = 0)
        {
            var indent = new string(' ', depth * 2);
            var values = properties.Select(item => item.Key + "=" + Format(item.Value is Func<object, object> read ? read(model) : item.Value));
            writer.WriteLine(indent + string.Join(" ", new[] { Kind }.Concat(values)));
            var field = Field ?? properties.Where(item => item.Key == "Id").Select(item => item.Value as string).FirstOrDefault();
            if (field != null && modelState.TryGetValue(field, out var state))
            {
                foreach (var error in state.Errors)
                {
                    writer.WriteLine(indent + "  ! " + error.ErrorMessage);
                }
            }
            foreach (var child in children)
            {
                child.Render(writer, model, modelState, depth + 1);
            }
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case Action action:
                    return action.GetType().Name;
                case string text:
                    return JsonConvert.SerializeObject(text);
                case IEnumerable items:
                    return JsonConvert.SerializeObject(items);
                default:
                    return value.ToString();
            }
        }
    }

    public class ElementBuilderFactory
    {
    }

    public class ElementBuilderFactory<TModel> : ElementBuilderFactory
    {
    }

    public class ElementBuilder<TElement> where TElement : Element
    {
        public ElementBuilder(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }

    public class ElementBuilder<TElement, TModel> : ElementBuilder<TElement> where TElement : Element
    {
        public ElementBuilder(TElement element) : base(element)
        {
        }

        private ElementBuilder<TElement, TModel> Set(string name, object value)
        {
            Element.Set(name, value);
            return this;
        }

        private ElementBuilder<TElement, TModel> Bind(string name, Expression<Func<TModel, object>> expression)
        {
            var read = expression.Compile();
            return Set(name, new Func<object, object>(model => model == null ? null : read((TModel)model)));
        }

        private ElementBuilder<TElement, TModel> With<TChild>(ElementBuilder<TChild> child) where TChild : Element
        {
            Element.Add(child.Element);
            return this;
        }

        public ElementBuilder<TElement, TModel> SetModel(Expression<Func<TModel, object>> expression)
        {
            var body = expression.Body is UnaryExpression convert ? convert.Operand : expression.Body;
            Element.Field = ((MemberExpression)body).Member.Name;
            return Bind(Element.Field, expression);
        }

        public ElementBuilder<TElement, TModel> SetTitle(string title) => Set("Title", title);
        public ElementBuilder<TElement, TModel> SetTitle(Expression<Func<TModel, object>> title) => Bind("Title", title);
        public ElementBuilder<TElement, TModel> SetSize(DialogSize size) => Set("Size", size);
        public ElementBuilder<TElement, TModel> SetHidePadding(bool hidePadding) => Set("HidePadding", hidePadding);
        public ElementBuilder<TElement, TModel> SetColumns(int columns) => Set("Columns", columns);
        public ElementBuilder<TElement, TModel> SetId(string id) => Set("Id", id);
        public ElementBuilder<TElement, TModel> SetName(string name) => Set("Name", name);
        public ElementBuilder<TElement, TModel> SetLabel(string label) => Set("Label", label);
        public ElementBuilder<TElement, TModel> SetValue(string value) => Set("Value", value);
        public ElementBuilder<TElement, TModel> SetValidationMessage(string message) => Set("ValidationMessage", message);
        public ElementBuilder<TElement, TModel> SetAutofocus(bool autofocus) => Set("Autofocus", autofocus);
        public ElementBuilder<TElement, TModel> SetDisabled(bool disabled) => Set("Disabled", disabled);
        public ElementBuilder<TElement, TModel> SetRootNode(string nodeId) => Set("RootNode", nodeId);
        public ElementBuilder<TElement, TModel> SetRootNode(Expression<Func<TModel, object>> nodeId) => Bind("RootNode", nodeId);
        public ElementBuilder<TElement, TModel> SetDataSource(string url) => Set("DataSource", url);
        public ElementBuilder<TElement, TModel> SetDataSourceParameters(Dictionary<string, object> parameters) => Set("DataSourceParameters", parameters);
        public ElementBuilder<TElement, TModel> SetDataSourceParameters(Expression<Func<TModel, object>> parameters) => Bind("DataSourceParameters", parameters);
        public ElementBuilder<TElement, TModel> SetEnableMenus(bool enable) => Set("EnableMenus", enable);
        public ElementBuilder<TElement, TModel> SetEnableAdornments(bool enable) => Set("EnableAdornments", enable);
        public ElementBuilder<TElement, TModel> SetMultiselect(Expression<Func<TModel, object>> multiselect) => Bind("Multiselect", multiselect);
        public ElementBuilder<TElement, TModel> SetExecuteDefaultTriggerForSelectedNode(bool execute) => Set("ExecuteDefaultTriggerForSelectedNode", execute);
        public ElementBuilder<TElement, TModel> SetSelectedNodePath(List<string> nodeIds) => Set("SelectedNodePath", nodeIds);
        public ElementBuilder<TElement, TModel> OnDefaultTrigger(Action action) => Set("OnDefaultTrigger", action);
        public ElementBuilder<TElement, TModel> SetRowCount(int rowCount) => Set("RowCount", rowCount);
        public ElementBuilder<TElement, TModel> SetNavigation(GridViewNavigationType navigation) => Set("Navigation", navigation);
        public ElementBuilder<TElement, TModel> SetKeepSelection(bool keepSelection) => Set("KeepSelection", keepSelection);
        public ElementBuilder<TElement, TModel> SetAutoLoad(bool autoLoad) => Set("AutoLoad", autoLoad);
        public ElementBuilder<TElement, TModel> SetSelectedItem(string item) => Set("SelectedItem", item);
        public ElementBuilder<TElement, TModel> OnSelect(Action action) => Set("OnSelect", action);
        public ElementBuilder<TElement, TModel> SetVisible(bool visible) => Set("Visible", visible);
        public ElementBuilder<TElement, TModel> SetIdentifier(bool identifier) => Set("Identifier", identifier);
        public ElementBuilder<TElement, TModel> SetTruncateText(bool truncate) => Set("TruncateText", truncate);
        public ElementBuilder<TElement, TModel> SetEnableTooltip(bool enable) => Set("EnableTooltip", enable);
        public ElementBuilder<TElement, TModel> SetLocationUrl(string url) => Set("LocationUrl", url);

        public ElementBuilder<TElement, TModel> WithSection(ElementBuilder<Element> section) => With(section);
        public ElementBuilder<TElement, TModel> WithTextBox(ElementBuilder<Element> textBox) => With(textBox);
        public ElementBuilder<TElement, TModel> WithHidden(ElementBuilder<Element> hidden) => With(hidden);
        public ElementBuilder<TElement, TModel> WithStaticNode(ElementBuilder<Element> staticNode) => With(staticNode);
        public ElementBuilder<TElement, TModel> WithWrap(ElementBuilder<Element> wrap) => With(wrap);
        public ElementBuilder<TElement, TModel> WithTreeView(ElementBuilder<Element> treeView) => With(treeView);
        public ElementBuilder<TElement, TModel> WithGridView(ElementBuilder<GridView> gridView) => With(gridView);
        public ElementBuilder<TElement, TModel> WithGridColumn(ElementBuilder<Element> column) => With(column);
        public ElementBuilder<TElement, TModel> WithPanelBack(ElementBuilder<Element> panelBack) => With(panelBack);
        public ElementBuilder<TElement, TModel> WithList(ElementBuilder<Element> list) => With(list);
        public ElementBuilder<TElement, TModel> WithItemGroup(ElementBuilder<Element> group) => With(group);
        public ElementBuilder<TElement, TModel> WithItem(ElementBuilder<Element> item) => With(item);

        public ElementBuilder<TElement, TModel> WithSubmitCancel(string submitText, string cancelText)
        {
            var buttons = new Element("SubmitCancel");
            buttons.Set("Submit", submitText);
            buttons.Set("Cancel", cancelText);
            Element.Add(buttons);
            return this;
        }

        public ElementBuilder<TElement, TModel> WithClose(string closeText)
        {
            var button = new Element("Close");
            button.Set("Text", closeText);
            Element.Add(button);
            return this;
        }
    }

    internal static class Builder
    {
        internal static ElementBuilder<Element, TModel> Create<TModel>(string kind)
        {
            return new ElementBuilder<Element, TModel>(new Element(kind));
        }
    }
}

namespace Norrovia.UI.Elements.Actions
{
    public class SubmitAction : Action
    {
    }
}

namespace Norrovia.UI.Elements.Screens
{
    public class Dialog : Element
    {
        public Dialog() : base("Dialog")
        {
        }
    }

    public class Screen : Element
    {
        public Screen(ElementBuilderFactory factory) : base("Screen")
        {
        }

        public ElementBuilder<Screen> WithPanel(ElementBuilder<Element> panel)
        {
            Add(panel.Element);
            return new ElementBuilder<Screen>(this);
        }
    }

    public static class DialogHelper
    {
        public static ElementBuilder<Dialog, TModel> Dialog<TModel>(this ElementBuilderFactory<TModel> factory) => new ElementBuilder<Dialog, TModel>(new Dialog());
    }
}

namespace Norrovia.UI.Elements.Inputs
{
    public static class TextBoxHelper
    {
        public static ElementBuilder<Element, TModel> TextBox<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("TextBox");
    }

    public static class HiddenHelper
    {
        public static ElementBuilder<Element, TModel> Hidden<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("Hidden");
    }
}

namespace Norrovia.UI.Elements.Layouts
{
    public static class SectionHelper
    {
        public static ElementBuilder<Element, TModel> Section<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("Section");
    }

    public static class WrapHelper
    {
        public static ElementBuilder<Element, TModel> ScrollableTreeWrapper<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("ScrollableTreeWrapper");
    }

    public static class PanelHelper
    {
        public static ElementBuilder<Element, TModel> Panel<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("Panel");
        public static ElementBuilder<Element, TModel> PanelBack<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("PanelBack");
    }
}

namespace Norrovia.UI.Elements.Displays
{
    public class GridView : Element
    {
        public GridView() : base("GridView")
        {
        }

        public static string GetContainerId(string gridId)
        {
            return gridId + "Container";
        }
    }

    public static class GridViewHelper
    {
        public static ElementBuilder<GridView, TModel> GridView<TModel>(this ElementBuilderFactory<TModel> factory) => new ElementBuilder<GridView, TModel>(new GridView());
        public static ElementBuilder<Element, TModel> GridColumn<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("GridColumn");
    }

    public static class TreeViewHelper
    {
        public static ElementBuilder<Element, TModel> TreeView<TModel>(this ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("TreeView");
    }

    public static class StaticNodeHelper
    {
        public static ElementBuilder<Element, TModel> StaticNode<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("StaticNode");
    }

    public static class ListHelper
    {
        public static ElementBuilder<Element, TModel> List<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("List");
        public static ElementBuilder<Element, TModel> ListItemGroup<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("ListItemGroup");
        public static ElementBuilder<Element, TModel> ListItem<TModel>(ElementBuilderFactory<TModel> factory) => Builder.Create<TModel>("ListItem");
    }
}

namespace Norrovia.AspNet.Views
{
    public abstract class ElementViews
    {
        public ViewContext Context { get; set; }

        protected string Translate(string text)
        {
            return Translator.Translate(text);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ElementViewsAttribute : Attribute
    {
        public ElementViewsAttribute(string path)
        {
        }
    }

    // Finds <Name>Views for <Name>Controller and the method named like the view.
    public class ElementViewEngine : IViewEngine
    {
        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            var controllerType = controllerContext.Controller.GetType();
            var viewsName = controllerType.FullName.Substring(0, controllerType.FullName.Length - "Controller".Length) + "Views";
            var method = controllerType.Assembly.GetType(viewsName)?.GetMethod(viewName, Type.EmptyTypes);
            return method == null
                ? new ViewEngineResult(new[] { viewsName + "." + viewName })
                : new ViewEngineResult(new ElementView(method), this);
        }

        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            return FindView(controllerContext, partialViewName, null, useCache);
        }

        public void ReleaseView(ControllerContext controllerContext, IView view)
        {
        }

        private class ElementView : IView
        {
            private readonly MethodInfo method;

            public ElementView(MethodInfo method)
            {
                this.method = method;
            }

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                var views = (ElementViews)Activator.CreateInstance(method.DeclaringType);
                views.Context = viewContext;
                var element = (Element)method.Invoke(views, null);
                element.Render(writer, viewContext.ViewData.Model, viewContext.ViewData.ModelState);
            }
        }
    }
}
