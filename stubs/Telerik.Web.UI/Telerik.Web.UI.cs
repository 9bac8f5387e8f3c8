// Stand-in for Telerik.Web.UI, which no package registry serves. It is not the library: it holds
// only the members that this site's page calls, built on System.Web's own controls. Settings that
// only the library's browser script would act on are kept as plain properties and do nothing.
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadComboBoxItem : WebControl
    {
        public string Text { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// This stub never renders ImageUrl, unlike Telerik's RadComboBox, which shows the image
        /// beside the item's text.
        /// </summary>
        public string ImageUrl { get; set; }
    }

    public class RadComboBoxItemCollection : Collection<RadComboBoxItem>
    {
    }

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string value)
        {
            Value = value;
        }

        /// <summary>
        /// In this stub the arguments carry only the new Value; Telerik's also give Text, OldText
        /// and OldValue.
        /// </summary>
        public string Value { get; private set; }
    }

    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    /// <summary>
    /// A select element. A change first calls the client function named by
    /// OnClientSelectedIndexChanging with (sender, args); a cancelled choice goes back to the
    /// selected item, otherwise AutoPostBack posts the choice back.
    /// </summary>
    public class RadComboBox : WebControl, IPostBackDataHandler
    {
        private const string ClientScript =
            "function RadComboBoxChanging(combo, handler, postBack) {\n" +
            "  var option = combo.options[combo.selectedIndex], cancel = false;\n" +
            "  var item = { get_value: function () { return option.value; }, get_text: function () { return option.text; } };\n" +
            "  if (handler) handler(combo, { get_item: function () { return item; }, set_cancel: function (value) { cancel = value; } });\n" +
            "  if (!cancel) { postBack(); return; }\n" +
            "  for (var i = 0; i < combo.options.length; i++) if (combo.options[i].defaultSelected) combo.selectedIndex = i;\n" +
            "}\n";

        private readonly RadComboBoxItemCollection items = new RadComboBoxItemCollection();

        /// <summary>
        /// This stub renders a plain select element, whereas Telerik's RadComboBox renders its own
        /// input and drop-down markup.
        /// </summary>
        public RadComboBox() : base(HtmlTextWriterTag.Select)
        {
        }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        public RadComboBoxItemCollection Items { get { return items; } }
        public string Skin { get; set; }
        public bool AutoPostBack { get; set; }
        public bool EnableScreenBoundaryDetection { get; set; }
        public string OnClientSelectedIndexChanging { get; set; }

        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? 0; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(RadComboBox), "RadComboBox", ClientScript, true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            string postBack = AutoPostBack ? Page.ClientScript.GetPostBackEventReference(this, "") : "";
            writer.AddAttribute("onchange", "RadComboBoxChanging(this, " + (OnClientSelectedIndexChanging ?? "null") + ", function () { " + postBack + " });");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].ControlStyle.AddAttributesToRender(writer);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, items[i].Value ?? "");
                if (i == SelectedIndex)
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(items[i].Text);
                writer.RenderEndTag();
            }
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i].Value ?? "") == value)
                {
                    bool changed = i != SelectedIndex;
                    SelectedIndex = i;
                    return changed;
                }
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new RadComboBoxSelectedIndexChangedEventArgs(items[SelectedIndex].Value));
        }
    }

    /// <summary>A plain container: Inline renders a span, Block a div. Postbacks are full.</summary>
    public class RadAjaxPanel : WebControl
    {
        public UpdatePanelRenderMode RenderMode { get; set; }

        protected override HtmlTextWriterTag TagKey
        {
            get { return RenderMode == UpdatePanelRenderMode.Inline ? HtmlTextWriterTag.Span : HtmlTextWriterTag.Div; }
        }
    }

    public enum GridPagerMode
    {
        NumericPages,
        NextPrev
    }

    /// <summary>
    /// Only two of Telerik's many filter functions exist here, and this stub filters nothing.
    /// </summary>
    public enum GridKnownFunction
    {
        NoFilter,
        Contains
    }

    public class GridDateTimeColumn : BoundField
    {
        public string UniqueName { get; set; }
        public Type DataType { get; set; }
    }

    public class GridTemplateColumn : TemplateField
    {
        public string DataField { get; set; }
        public string UniqueName { get; set; }
        public Type DataType { get; set; }
        public bool AutoPostBackOnFilter { get; set; }
        public GridKnownFunction CurrentFilterFunction { get; set; }
    }

    public class GridColumnCollection
    {
        private readonly DataControlFieldCollection fields;

        internal GridColumnCollection(DataControlFieldCollection fields)
        {
            this.fields = fields;
        }

        public void Add(DataControlField column)
        {
            fields.Add(column);
        }
    }

    public class GridPagerStyle
    {
        private readonly PagerSettings settings;

        internal GridPagerStyle(PagerSettings settings)
        {
            this.settings = settings;
        }

        public GridPagerMode Mode
        {
            set { settings.Mode = value == GridPagerMode.NextPrev ? PagerButtons.NextPrevious : PagerButtons.Numeric; }
        }
    }

    public class GridTableView
    {
        private readonly RadGrid owner;

        internal GridTableView(RadGrid owner)
        {
            this.owner = owner;
            Columns = new GridColumnCollection(owner.Columns);
            PagerStyle = new GridPagerStyle(owner.PagerSettings);
        }

        public string[] DataKeyNames
        {
            get { return owner.DataKeyNames; }
            set { owner.DataKeyNames = value; }
        }

        public string[] ClientDataKeyNames { get; set; }
        public bool AllowFilteringByColumn { get; set; }
        public GridPagerStyle PagerStyle { get; private set; }
        public GridColumnCollection Columns { get; private set; }
    }

    /// <summary>A grid row; a template cell's BindingContainer.</summary>
    public class GridItem : GridViewRow
    {
        public GridItem(int rowIndex, int dataItemIndex, DataControlRowType rowType, DataControlRowState rowState)
            : base(rowIndex, dataItemIndex, rowType, rowState)
        {
        }
    }

    public class GridGroupingSettings
    {
        public bool CaseSensitive { get; set; }
    }

    public class GridClientSettings
    {
        public enum GridColumnsReorderMethod
        {
            Swap,
            Reorder
        }

        public bool AllowColumnsReorder { get; set; }
        public bool ReorderColumnsOnClient { get; set; }
        public GridColumnsReorderMethod ColumnsReorderMethod { get; set; }
        public bool EnableRowHoverStyle { get; set; }
        public GridSelecting Selecting { get; } = new GridSelecting();
        public GridResizing Resizing { get; } = new GridResizing();
    }

    public class GridSelecting
    {
        public bool AllowRowSelect { get; set; }
    }

    public class GridResizing
    {
        public bool AllowResizeToFit { get; set; }
        public bool AllowColumnResize { get; set; }
        public bool AllowRowResize { get; set; }
        public bool ResizeGridOnColumnResize { get; set; }
        public bool ClipCellContentOnResize { get; set; }
        public bool EnableRealTimeResize { get; set; }
    }

    public class GridNeedDataSourceEventArgs : EventArgs
    {
    }

    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);

    /// <summary>
    /// A GridView that asks for its data through NeedDataSource by itself: on the first request,
    /// and again for each page or sort that a postback asks for, or on Rebind.
    /// </summary>
    public class RadGrid : GridView
    {
        public RadGrid()
        {
            MasterTableView = new GridTableView(this);
            EmptyDataText = "No records to display.";
            ShowHeaderWhenEmpty = true;
        }

        public event GridNeedDataSourceEventHandler NeedDataSource;

        public GridTableView MasterTableView { get; private set; }
        public string Skin { get; set; }
        public bool EnableLinqExpressions { get; set; }
        public bool ShowStatusBar { get; set; }
        public GridGroupingSettings GroupingSettings { get; } = new GridGroupingSettings();
        public GridClientSettings ClientSettings { get; } = new GridClientSettings();

        public int CurrentPageIndex
        {
            get { return PageIndex; }
            set { PageIndex = value; }
        }

        public void Rebind()
        {
            if (NeedDataSource != null)
                NeedDataSource(this, new GridNeedDataSourceEventArgs());
            DataTable table = DataSource as DataTable;
            if (table != null)
            {
                // The sort is kept as a DataView sort string, such as "Activity DESC".
                table.DefaultView.Sort = (string)ViewState["Sort"] ?? "";
                DataSource = table.DefaultView;
            }
            DataBind();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack)
                Rebind();
        }

        protected override void OnPageIndexChanging(GridViewPageEventArgs e)
        {
            PageIndex = e.NewPageIndex;
            Rebind();
        }

        protected override void OnSorting(GridViewSortEventArgs e)
        {
            // A second click on the same header reverses the order.
            ViewState["Sort"] = (string)ViewState["Sort"] == e.SortExpression ? e.SortExpression + " DESC" : e.SortExpression;
            Rebind();
        }

        protected override GridViewRow CreateRow(int rowIndex, int dataSourceIndex, DataControlRowType rowType, DataControlRowState rowState)
        {
            return new GridItem(rowIndex, dataSourceIndex, rowType, rowState);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // In this stub the status bar is a fixed "Ready" text; Telerik's status bar changes
            // while a request is loading.
            if (ShowStatusBar)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_StatusBar");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.Write("Ready");
                writer.RenderEndTag();
            }
        }
    }
}
