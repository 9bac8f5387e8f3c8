/*
 * Builds in code the auditing RadGrid of the password view page and the toolbar controls that sit
 * beside it. In the grid's description column, each templated control hooks DataBinding and reads
 * the current row. The literal writes the HTML-encoded description. The two link buttons and their
 * spacer get a "PasswordID¿PasswordListID" command argument and hide themselves when the row has
 * no PasswordID. The refresh link, which runs a client script, and the combo box of layout
 * actions, which posts back, are returned for the caller to place, and several builders also store
 * their control in a page field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace ASP
{
    public partial class passwords_shared_viewpasswords_aspx : global::passwords_Shared_viewpasswords
    {
        // Description cell of the auditing grid: the encoded description text inside a wrapping div
        private DataBoundLiteralControl BuildDescriptionLiteral()
        {
            // The arguments give two static strings and one bound slot, so the output is static 0,
            // then bound 0, then static 1, which puts the description inside the div.
            DataBoundLiteralControl literal = new DataBoundLiteralControl(2, 1);
            literal.TemplateControl = this;
            literal.SetStaticString(0, "\r\n                                                <div style=\"word-break:break-all;\">\r\n                                                ");
            literal.SetStaticString(1, "\r\n                                                </div>\r\n                                                ");
            // The bound text is filled in each time a row's template binds, not when the control
            // is built.
            literal.DataBinding += BindDescriptionLiteral;
            return literal;
        }

        public void BindDescriptionLiteral(object sender, EventArgs e)
        {
            DataBoundLiteralControl literal = (DataBoundLiteralControl)sender;
            // Eval reads Description from the row being bound; encoding makes any markup in it
            // show as text, and the div's break-all lets long unbroken values wrap.
            literal.SetDataBoundString(0, HttpUtility.HtmlEncode(Eval("Description")));
        }

        // The row links are only shown when the audit entry refers to a password
        private static bool HasPasswordId(Control control)
        {
            // For a control inside the column template, BindingContainer is the grid item, and
            // DataItem is only set while that item is binding, so this helper belongs in
            // DataBinding handlers.
            GridItem item = (GridItem)control.BindingContainer;
            // A DBNull value also turns into an empty string, so rows with a database null hide
            // the links as well.
            return DataBinder.Eval(item.DataItem, "PasswordID").ToString() != "";
        }

        private string GetPasswordCommandArgument()
        {
            // PasswordID 12 and PasswordListID 3 give "12¿3"; whatever reads CommandArgument has
            // to split on the same ¿ character.
            return string.Format("{0}¿{1}", Eval("PasswordID"), Eval("PasswordListID"));
        }

        private LinkButton BuildViewPasswordButton()
        {
            LinkButton button = new LinkButton();
            button.TemplateControl = this;
            button.ApplyStyleSheetSkin(this);
            // Every row gets this same ID; each row's template container keeps the rendered IDs
            // apart.
            button.ID = "ViewPasswordButtonFromAuditing";
            button.CssClass = "GridHyperlink";
            // A grid command handler uses CommandName to tell this link from View History, which
            // carries the same argument.
            button.CommandName = "ViewPasswordFromAuditing";
            button.Text = "View Password";
            button.DataBinding += BindViewPasswordButton;
            return button;
        }

        public void BindViewPasswordButton(object sender, EventArgs e)
        {
            LinkButton button = (LinkButton)sender;
            button.CommandArgument = GetPasswordCommandArgument();
            // The argument is still set on hidden buttons; only visibility depends on the
            // PasswordID test.
            button.Visible = HasPasswordId(button);
        }

        private HtmlGenericControl BuildLinkSpacer()
        {
            HtmlGenericControl spacer = new HtmlGenericControl("span");
            spacer.TemplateControl = this;
            spacer.ID = "LinkSpacer";
            // Renders as a non-breaking space, a bar and another non-breaking space between the
            // two links.
            spacer.Controls.Add(new LiteralControl("&nbsp;|&nbsp;"));
            spacer.DataBinding += BindLinkSpacer;
            return spacer;
        }

        public void BindLinkSpacer(object sender, EventArgs e)
        {
            HtmlGenericControl spacer = (HtmlGenericControl)sender;
            // Uses the same test as both links, so no stray separator is left when they are
            // hidden.
            spacer.Visible = HasPasswordId(spacer);
        }

        private LinkButton BuildViewHistoryButton()
        {
            LinkButton button = new LinkButton();
            button.TemplateControl = this;
            button.ApplyStyleSheetSkin(this);
            button.ID = "ViewHistoryButtonFromAuditing";
            button.CssClass = "GridHyperlink";
            button.CommandName = "ViewHistoryFromAuditing";
            button.Text = "View History";
            button.DataBinding += BindViewHistoryButton;
            return button;
        }

        public void BindViewHistoryButton(object sender, EventArgs e)
        {
            LinkButton button = (LinkButton)sender;
            button.CommandArgument = GetPasswordCommandArgument();
            button.Visible = HasPasswordId(button);
        }

        /// <summary>
        /// The order controls are added in is the render order: description div, View Password,
        /// spacer, View History, with whitespace literals in between.
        /// </summary>
        private void BuildDescriptionItemTemplate(Control container)
        {
            container.Controls.Add(BuildDescriptionLiteral());
            container.Controls.Add(BuildViewPasswordButton());
            container.Controls.Add(new LiteralControl("\r\n                                                "));
            container.Controls.Add(BuildLinkSpacer());
            container.Controls.Add(new LiteralControl("\r\n                                                "));
            container.Controls.Add(BuildViewHistoryButton());
            container.Controls.Add(new LiteralControl("\r\n                                            "));
        }

        private GridTemplateColumn BuildDescriptionColumn()
        {
            GridTemplateColumn column = new GridTemplateColumn();
            // The builder calls BuildDescriptionItemTemplate for each row's container; passing
            // null means no values are pulled back out of the template.
            column.ItemTemplate = new CompiledBindableTemplateBuilder(BuildDescriptionItemTemplate, null);
            // DataField and SortExpression let the column sort by Description even though its
            // cells are templated.
            column.DataField = "Description";
            column.UniqueName = "Description";
            column.SortExpression = "Description";
            column.HeaderText = "Description";
            column.DataType = typeof(string);
            return column;
        }

        private void BuildAuditingColumns(GridColumnCollection columns)
        {
            columns.Add(BuildAuditDateColumn());
            columns.Add(BuildActivityColumn());
            columns.Add(BuildUserIdColumn());
            columns.Add(BuildFirstNameColumn());
            columns.Add(BuildSurnameColumn());
            columns.Add(BuildIPAddressColumn());
            // Description is added last, so it is the rightmost column unless users reorder.
            columns.Add(BuildDescriptionColumn());
        }

        private void BuildAuditingTableView(GridTableView tableView)
        {
            // AuditDate is the row key on the server, and the same key is sent to client-side
            // script.
            tableView.DataKeyNames = new string[] { "AuditDate" };
            tableView.ClientDataKeyNames = new string[] { "AuditDate" };
            tableView.AllowFilteringByColumn = false;
            // The pager shows only next and previous buttons, not page numbers.
            tableView.PagerStyle.Mode = GridPagerMode.NextPrev;
            BuildAuditingColumns(tableView.Columns);
        }

        private RadGrid BuildRadGrid2()
        {
            RadGrid grid = new RadGrid();
            // The page field is set before configuration, so page code that uses RadGrid2 sees
            // this same instance.
            RadGrid2 = grid;
            grid.ApplyStyleSheetSkin(this);
            grid.ID = "RadGrid2";
            grid.AllowPaging = true;
            grid.AllowSorting = true;
            grid.Skin = "Metro";
            grid.AutoGenerateColumns = false;
            // A starting page size of 10 matches the smallest reset option in the layout combo
            // box.
            grid.PageSize = 10;
            grid.EnableLinqExpressions = false;
            grid.ShowStatusBar = true;
            BuildAuditingTableView(grid.MasterTableView);

            grid.GroupingSettings.CaseSensitive = false;

            grid.ClientSettings.AllowColumnsReorder = true;
            // With reordering on but not done on the client, dragging a column is handled on the
            // server.
            grid.ClientSettings.ReorderColumnsOnClient = false;
            grid.ClientSettings.ColumnsReorderMethod = GridClientSettings.GridColumnsReorderMethod.Reorder;
            grid.ClientSettings.EnableRowHoverStyle = true;
            grid.ClientSettings.Selecting.AllowRowSelect = false;
            grid.ClientSettings.Resizing.AllowResizeToFit = true;
            grid.ClientSettings.Resizing.AllowColumnResize = true;
            grid.ClientSettings.Resizing.AllowRowResize = false;
            grid.ClientSettings.Resizing.ResizeGridOnColumnResize = false;
            grid.ClientSettings.Resizing.ClipCellContentOnResize = false;
            grid.ClientSettings.Resizing.EnableRealTimeResize = false;
            return grid;
        }

        private LiteralControl BuildGridToolbarOpeningLiteral()
        {
            // The string holds only an opening div with an 8px top margin plus indentation.
            return new LiteralControl("\r\n                        <div style=\"margin-top: 8px;\">\r\n                           ");
        }

        private LiteralControl BuildGridToolbarIndentLiteral()
        {
            return new LiteralControl("\r\n                                ");
        }

        private LinkButton BuildRefreshAuditingButton()
        {
            LinkButton button = new LinkButton();
            RefreshAuditingButton = button;
            button.ApplyStyleSheetSkin(this);
            button.ID = "RefreshAuditingButton";
            button.CssClass = "stLink";
            // Turning off validation lets the refresh go through even when other fields on the
            // page are invalid.
            button.CausesValidation = false;
            // The script has no return in front of it, so the link still posts back after
            // RefreshGrid() runs.
            button.OnClientClick = "RefreshGrid();";
            button.Text = "Refresh Grid";
            return button;
        }

        private LiteralControl BuildToolbarSeparatorLiteral()
        {
            return new LiteralControl("&nbsp;|&nbsp;\r\n                                ");
        }

        private RadComboBoxItem CreateGridActionItem(string text, string value, string imageUrl)
        {
            RadComboBoxItem item = new RadComboBoxItem();
            item.ApplyStyleSheetSkin(this);
            item.Text = text;
            item.Value = value;
            item.ImageUrl = imageUrl;
            return item;
        }

        private void BuildGridActionItems(RadComboBoxItemCollection items)
        {
            // The heading has no Value and is shown in italics; it acts as the prompt entry at the
            // top of the list.
            RadComboBoxItem heading = new RadComboBoxItem();
            heading.ApplyStyleSheetSkin(this);
            heading.Text = "Grid Layout Actions...";
            heading.Font.Italic = true;
            items.Add(heading);

            items.Add(CreateGridActionItem("Save Grid Layout", "Save", "/images/black-save-16.png"));
            // Values are plain strings: "Save" for saving the layout, a number for a page size.
            items.Add(CreateGridActionItem("Reset to 10 Records", "10", "/images/black-bars-10-16.png"));
            items.Add(CreateGridActionItem("Reset to 20 Records", "20", "/images/black-bars-20-16.png"));
            items.Add(CreateGridActionItem("Reset to 30 Records", "30", "/images/black-bars-30-16.png"));
            items.Add(CreateGridActionItem("Reset to 40 Records", "40", "/images/black-bars-40-16.png"));
            items.Add(CreateGridActionItem("Reset to 50 Records", "50", "/images/black-bars-50-16.png"));
            // The value "0" is used for the all-records option rather than a real page size.
            items.Add(CreateGridActionItem("Reset to All Records", "0", "/images/black-bars-all-16.png"));
        }

        private RadComboBox BuildGridActionsComboBox3()
        {
            RadComboBox comboBox = new RadComboBox();
            GridActionsComboBox3 = comboBox;
            comboBox.ApplyStyleSheetSkin(this);
            comboBox.ID = "GridActionsComboBox3";
            comboBox.Skin = "Metro";
            comboBox.Width = Unit.Pixel(160);
            // The client handler runs before the selection changes; AutoPostBack then posts the
            // chosen value to the server.
            comboBox.OnClientSelectedIndexChanging = "GridActionsIndexChanging";
            comboBox.AutoPostBack = true;
            BuildGridActionItems(comboBox.Items);
            return comboBox;
        }

        private LiteralControl BuildGridToolbarTrailingLiteral()
        {
            // Only whitespace that follows the combo box in the toolbar.
            return new LiteralControl("\r\n                            ");
        }
    }
}
