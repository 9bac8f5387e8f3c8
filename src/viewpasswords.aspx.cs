/*
 * Builds, in code, the full control tree of a page that lists password records and a
 * recent-activity audit grid. FrameworkInitialize calls BuildControlTree, which wraps the form in
 * static HTML; the form's builder then adds an AJAX panel holding an action toolbar, the audit
 * title row, RadGrid2 and a row of controls after it. Builders for named controls store the new
 * control in the page member of the same name before configuring it, then return it so the caller
 * can append it. Children are appended in call order, and that is the order they render in.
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
        /// <summary>
        /// Creates the list-admin dropdown. Picking an item runs the client function named in
        /// OnClientSelectedIndexChanging first, then posts back because AutoPostBack is on.
        /// </summary>
        private RadComboBox BuildListAdminActionsComboBox()
        {
            RadComboBox comboBox = new RadComboBox();
            // Assigning the member first means the page's field and the control in the tree are
            // one instance, so later code can reach the rendered control through it.
            ListAdminActionsComboBox = comboBox;
            // The page's stylesheet theme skin is applied before any explicit setting, so the
            // values set below override whatever the skin supplies.
            comboBox.ApplyStyleSheetSkin(this);
            comboBox.ID = "ListAdminActionsComboBox";
            comboBox.Skin = "Metro";
            comboBox.Width = Unit.Pixel(290);
            comboBox.AutoPostBack = true;
            comboBox.EnableScreenBoundaryDetection = true;
            comboBox.OnClientSelectedIndexChanging = "ListAdminActionsComboBoxIndexChanging";
            // Items are added last; BuildListAdminActionItems supplies the italic heading entry.
            BuildListAdminActionItems(comboBox.Items);
            return comboBox;
        }

        /// <summary>
        /// Wraps the dropdown in an inline div so it stays on the same line as the other toolbar
        /// entries; the trailing literal only carries whitespace.
        /// </summary>
        private HtmlGenericControl BuildListAdminActions()
        {
            HtmlGenericControl container = new HtmlGenericControl("div");
            ListAdminActions = container;
            container.ID = "ListAdminActions";
            container.Attributes["style"] = "display: inline;";
            IParserAccessor parser = container;
            parser.AddParsedSubObject(BuildListAdminActionsOpeningLiteral());
            parser.AddParsedSubObject(BuildListAdminActionsComboBox());
            parser.AddParsedSubObject(new LiteralControl("                                \r\n                            "));
            return container;
        }

        /// <summary>
        /// Toolbar order is modify actions, Documents, Permalink, grid actions, then list-admin
        /// actions, with a separator literal between each pair. Reordering these calls reorders the
        /// rendered toolbar. min-width keeps the row at least 780px wide.
        /// </summary>
        private HtmlGenericControl BuildActionsToolbar()
        {
            HtmlGenericControl toolbar = new HtmlGenericControl("div");
            ActionsToolbar = toolbar;
            toolbar.ID = "ActionsToolbar";
            toolbar.Attributes["style"] = "margin-top: 8px; min-width: 780px;";
            IParserAccessor parser = toolbar;
            parser.AddParsedSubObject(BuildActionsToolbarOpeningLiteral());
            parser.AddParsedSubObject(BuildModifyActions());
            parser.AddParsedSubObject(BuildToolbarSeparatorLiteral());
            parser.AddParsedSubObject(BuildDocumentsButton());
            parser.AddParsedSubObject(BuildToolbarSeparatorLiteral());
            parser.AddParsedSubObject(BuildPermalinkButton());
            parser.AddParsedSubObject(BuildToolbarSeparatorLiteral());
            parser.AddParsedSubObject(BuildGridActions());
            parser.AddParsedSubObject(BuildToolbarSeparatorLiteral());
            parser.AddParsedSubObject(BuildListAdminActions());
            parser.AddParsedSubObject(new LiteralControl("\r\n                        "));
            return toolbar;
        }

        /// <summary>
        /// Postbacks from controls inside this RadAjaxPanel, such as the dropdown's AutoPostBack,
        /// refresh the panel by AJAX rather than reloading the page; Inline render mode emits a
        /// span instead of a div.
        /// </summary>
        private RadAjaxPanel BuildActionsToolbarPanel()
        {
            RadAjaxPanel panel = new RadAjaxPanel();
            ActionsToolbarPanel = panel;
            panel.ApplyStyleSheetSkin(this);
            panel.ID = "ActionsToolbarPanel";
            panel.RenderMode = UpdatePanelRenderMode.Inline;
            IParserAccessor parser = panel;
            parser.AddParsedSubObject(BuildActionsToolbarPanelOpeningLiteral());
            parser.AddParsedSubObject(BuildActionsToolbar());
            parser.AddParsedSubObject(new LiteralControl("\r\n                       "));
            return panel;
        }

        private LiteralControl BuildRecentActivityOpeningLiteral()
        {
            return new LiteralControl("\r\n                        <!-- End of Passwords Grid -->\r\n\r\n                        <!-- Beginning of Recent Activity Grid -->\r\n                        ");
        }

        private LiteralControl BuildRecentActivityTitleOpeningLiteral()
        {
            return new LiteralControl("\r\n                        <div class=\"title\" style=\"padding-top: 25px;\">");
        }

        private System.Web.UI.WebControls.Image BuildRecentyActivityImage()
        {
            System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
            RecentyActivityImage = image;
            image.ApplyStyleSheetSkin(this);
            image.ID = "RecentyActivityImage";
            // The leading ~ resolves against the application root, so the icon path holds wherever
            // the page sits.
            image.ImageUrl = "~/images/black-auditing-16.png";
            image.ImageAlign = ImageAlign.Baseline;
            return image;
        }

        private LiteralControl BuildRecentActivityTitleTextLiteral()
        {
            return new LiteralControl("&nbsp;&nbsp;Recent Activity&nbsp;");
        }

        private ImageButton BuildImageButton1()
        {
            // Information icon beside the title; its tooltip states how much audit data is shown.
            ImageButton button = new ImageButton();
            ImageButton1 = button;
            button.ApplyStyleSheetSkin(this);
            button.ID = "ImageButton1";
            button.Attributes["src"] = "/images/black-information-16.png";
            button.ToolTip = "Show the past 30 days worth of Auditing data, and a maximum of 500 records.";
            button.Attributes["style"] = "width: 16px; height: 16px; border-style: none; margin-bottom: -2px;";
            return button;
        }

        private LiteralControl BuildRecentActivityTitleSpacerLiteral()
        {
            return new LiteralControl("&nbsp;");
        }

        /// <summary>
        /// Starts hidden through display:none. A click first runs HideClearFilterButton() on the
        /// client, then posts back without running validators because CausesValidation is false.
        /// </summary>
        private LinkButton BuildClearFilterButton()
        {
            LinkButton button = new LinkButton();
            ClearFilterButton = button;
            button.ApplyStyleSheetSkin(this);
            button.ID = "ClearFilterButton";
            button.CssClass = "stLink";
            button.CausesValidation = false;
            button.OnClientClick = "HideClearFilterButton();";
            button.Attributes["style"] = "font-size: 14px; display: none;";
            ((IParserAccessor)button).AddParsedSubObject(new LiteralControl("Clear Filter"));
            return button;
        }

        private LiteralControl BuildRecentActivityTitleClosingLiteral()
        {
            return new LiteralControl("</div>\r\n                            ");
        }

        /// <summary>
        /// Typing the column as DateTime makes sorting and filtering compare dates rather than
        /// text; equal item and header widths keep the 150px column aligned.
        /// </summary>
        private GridDateTimeColumn BuildAuditDateColumn()
        {
            GridDateTimeColumn column = new GridDateTimeColumn();
            column.DataField = "AuditDate";
            column.HeaderText = "Date";
            column.SortExpression = "AuditDate";
            column.UniqueName = "AuditDate";
            column.DataType = typeof(DateTime);
            column.ItemStyle.Width = Unit.Pixel(150);
            column.HeaderStyle.Width = Unit.Pixel(150);
            return column;
        }

        /// <summary>
        /// These text columns all go through CreateEncodedTextColumn, so each value is HTML-encoded
        /// and filtered by substring.
        /// </summary>
        private GridTemplateColumn BuildActivityColumn()
        {
            return CreateEncodedTextColumn("Activity", "Activity");
        }

        private GridTemplateColumn BuildUserIdColumn()
        {
            return CreateEncodedTextColumn("UserID", "UserID");
        }

        private GridTemplateColumn BuildFirstNameColumn()
        {
            return CreateEncodedTextColumn("FirstName", "First Name");
        }

        private GridTemplateColumn BuildSurnameColumn()
        {
            return CreateEncodedTextColumn("Surname", "Surname");
        }

        private GridTemplateColumn BuildIPAddressColumn()
        {
            return CreateEncodedTextColumn("IPAddress", "IP Address");
        }

        /// <summary>
        /// One string serves as DataField, UniqueName and SortExpression, tying binding, lookup and
        /// sorting to the same data field. The template is instantiated once per row; the lambda
        /// captures fieldName, and the null extractor makes the column display-only.
        /// </summary>
        private GridTemplateColumn CreateEncodedTextColumn(string fieldName, string headerText)
        {
            GridTemplateColumn column = new GridTemplateColumn();
            column.ItemTemplate = new CompiledBindableTemplateBuilder(
                container => ((IParserAccessor)container).AddParsedSubObject(CreateEncodedFieldLiteral(fieldName)),
                null);
            column.DataField = fieldName;
            column.UniqueName = fieldName;
            column.SortExpression = fieldName;
            column.HeaderText = headerText;
            column.DataType = typeof(string);
            column.AutoPostBackOnFilter = true;
            column.CurrentFilterFunction = GridKnownFunction.Contains;
            return column;
        }

        /// <summary>
        /// One static slot and one data-bound slot; only slot 0 is filled, during DataBinding, with
        /// the current row's value.
        /// </summary>
        private DataBoundLiteralControl CreateEncodedFieldLiteral(string fieldName)
        {
            DataBoundLiteralControl literal = new DataBoundLiteralControl(1, 1);
            literal.TemplateControl = this;
            // Eval resolves fieldName against the row currently being bound, so this handler
            // yields a value only while the grid binds its rows. HtmlEncode turns markup into
            // visible text, e.g. "<b>" is sent as "&lt;b&gt;".
            literal.DataBinding += (sender, e) =>
            {
                literal.SetDataBoundString(0, HttpUtility.HtmlEncode(Eval(fieldName).ToString()));
            };
            return literal;
        }

        /// <summary>
        /// Records the page's application-relative location, which ASP.NET uses as the base when
        /// resolving relative URLs for the page and its controls.
        /// </summary>
        public passwords_shared_viewpasswords_aspx()
        {
            AppRelativeVirtualPath = "~/passwords/Shared/viewpasswords.aspx";
        }

        /// <summary>
        /// The base call runs first, then the whole tree is built, so every control exists before
        /// Init events fire and before view state is loaded into it.
        /// </summary>
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            BuildControlTree(this);
        }

        /// <summary>
        /// Wraps the form in static HTML whose head loads /scripts/viewpasswords.js; apart from
        /// literals, the form is the only top-level control.
        /// </summary>
        private void BuildControlTree(passwords_shared_viewpasswords_aspx page)
        {
            IParserAccessor parser = page;
            parser.AddParsedSubObject(new LiteralControl("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>View Passwords</title>\r\n    <script src=\"/scripts/viewpasswords.js\"></script>\r\n</head>\r\n<body>\r\n    "));
            parser.AddParsedSubObject(BuildForm1());
            parser.AddParsedSubObject(new LiteralControl("\r\n</body>\r\n</html>\r\n"));
        }

        private HtmlForm BuildForm1()
        {
            HtmlForm form = new HtmlForm();
            form.ID = "form1";
            // Array order is render order: toolbar panel, recent-activity title row, RadGrid2,
            // then the controls after it, closed by a </div> literal.
            Control[] controls =
            {
                BuildActionsToolbarPanel(),
                BuildRecentActivityOpeningLiteral(), BuildRecentActivityTitleOpeningLiteral(), BuildRecentyActivityImage(),
                BuildRecentActivityTitleTextLiteral(), BuildImageButton1(), BuildRecentActivityTitleSpacerLiteral(),
                BuildClearFilterButton(), BuildRecentActivityTitleClosingLiteral(),
                BuildRadGrid2(),
                BuildGridToolbarOpeningLiteral(), BuildGridToolbarIndentLiteral(), BuildRefreshAuditingButton(),
                BuildToolbarSeparatorLiteral(), BuildGridActionsComboBox3(), BuildGridToolbarTrailingLiteral(),
                new LiteralControl("</div>\r\n    "),
            };
            foreach (Control control in controls)
                ((IParserAccessor)form).AddParsedSubObject(control);
            return form;
        }

        /// <summary>
        /// These literals hold only line breaks and indentation that lay out the rendered HTML;
        /// they carry no content.
        /// </summary>
        private LiteralControl BuildActionsToolbarPanelOpeningLiteral()
        {
            return new LiteralControl("\r\n                        ");
        }

        private LiteralControl BuildActionsToolbarOpeningLiteral()
        {
            return new LiteralControl("\r\n                            ");
        }

        private LiteralControl BuildListAdminActionsOpeningLiteral()
        {
            return new LiteralControl("\r\n                                ");
        }

        private HtmlGenericControl BuildModifyActions()
        {
            ModifyActions = CreateInlineActions("ModifyActions");
            return ModifyActions;
        }

        private HtmlGenericControl BuildGridActions()
        {
            GridActions = CreateInlineActions("GridActions");
            return GridActions;
        }

        /// <summary>
        /// Creates an empty inline div; ModifyActions and GridActions have no children when the
        /// tree is built.
        /// </summary>
        private HtmlGenericControl CreateInlineActions(string id)
        {
            HtmlGenericControl container = new HtmlGenericControl("div");
            container.ID = id;
            container.Attributes["style"] = "display: inline;";
            return container;
        }

        private LinkButton BuildDocumentsButton()
        {
            DocumentsButton = CreateToolbarLink("DocumentsButton", "Documents");
            return DocumentsButton;
        }

        private LinkButton BuildPermalinkButton()
        {
            PermalinkButton = CreateToolbarLink("PermalinkButton", "Permalink");
            return PermalinkButton;
        }

        /// <summary>
        /// Shared by the Documents and Permalink links: the skin is applied first, then the stLink
        /// class, the given ID and the link text.
        /// </summary>
        private LinkButton CreateToolbarLink(string id, string text)
        {
            LinkButton button = new LinkButton();
            button.ApplyStyleSheetSkin(this);
            button.ID = id;
            button.CssClass = "stLink";
            button.Text = text;
            return button;
        }

        private void BuildListAdminActionItems(RadComboBoxItemCollection items)
        {
            // Like the grid actions' heading: no Value, shown in italic.
            RadComboBoxItem heading = new RadComboBoxItem();
            heading.ApplyStyleSheetSkin(this);
            heading.Text = "List Admin Actions...";
            heading.Font.Italic = true;
            // It is the only item this method adds, so the dropdown begins with just the heading
            // at index 0.
            items.Add(heading);
        }
    }
}
