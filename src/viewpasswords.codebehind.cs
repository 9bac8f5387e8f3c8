/*
 * Shows the Recent Activity grid, filled from App_Data/Auditing.xml. OnInit wires up the grid's
 * data request, the layout combo box and the refresh button. Each data request reads the XML
 * afresh and keeps only the recent rows. The layout combo either sets the number of rows per page
 * and rebinds, or, on "Save", stores the current size in a cookie. OnLoad reads that cookie back
 * on the first request only. ASP.NET runs the page's load before its child controls' load, so the
 * size is in place before a grid that binds during its own load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

// Code-behind of passwords/Shared/viewpasswords.aspx: the controls that the page builds and the
// records of its Recent Activity grid.
public partial class passwords_Shared_viewpasswords : Page
{
    // Keeps the grid's saved rows a page for this browser; 0 stands for all records.
    private const string PageSizeCookie = "AuditingGridPageSize";

    protected RadAjaxPanel ActionsToolbarPanel;
    protected HtmlGenericControl ActionsToolbar;
    protected HtmlGenericControl ModifyActions;
    protected LinkButton DocumentsButton;
    protected LinkButton PermalinkButton;
    protected HtmlGenericControl GridActions;
    protected HtmlGenericControl ListAdminActions;
    protected RadComboBox ListAdminActionsComboBox;
    protected System.Web.UI.WebControls.Image RecentyActivityImage;
    protected ImageButton ImageButton1;
    protected LinkButton ClearFilterButton;
    protected RadGrid RadGrid2;
    protected LinkButton RefreshAuditingButton;
    protected RadComboBox GridActionsComboBox3;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        RadGrid2.NeedDataSource += RadGrid2_NeedDataSource;
        GridActionsComboBox3.SelectedIndexChanged += GridActionsComboBox3_SelectedIndexChanged;
        // Rebind raises NeedDataSource again, so the file is reread and records written since the
        // page opened appear.
        RefreshAuditingButton.Click += (sender, args) => RadGrid2.Rebind();
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        HttpCookie saved = Request.Cookies[PageSizeCookie];
        int pageSize;
        // A cookie value that is not a number is ignored, and the grid keeps its markup defaults.
        if (!IsPostBack && saved != null && int.TryParse(saved.Value, out pageSize))
            SetPageSize(pageSize);
    }

    private void RadGrid2_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        DataSet auditing = new DataSet();
        auditing.ReadXml(Server.MapPath("~/App_Data/Auditing.xml"));
        RadGrid2.DataSource = RecentAuditRecords(auditing.Tables[0], DateTime.Now);
    }

    // As the info button's tooltip says: the past 30 days, newest first, at most 500 records.
    private static DataTable RecentAuditRecords(DataTable records, DateTime now)
    {
        // Clone copies the columns without any rows, so ImportRow keeps the same schema.
        DataTable recent = records.Clone();
        foreach (DataRow row in records.Select("", "AuditDate DESC"))
        {
            // The cutoff is inclusive. For example, with 501 records from the past day plus one
            // that is 31 days old, sorted newest first, the first 500 are kept and the rest are
            // skipped without leaving the loop.
            if (recent.Rows.Count < 500 && (DateTime)row["AuditDate"] >= now.AddDays(-30))
                recent.ImportRow(row);
        }
        return recent;
    }

    private void GridActionsComboBox3_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
    {
        int pageSize;
        if (e.Value == "Save")
        {
            // When paging is off, 0 is stored, so a later visit shows all records again.
            string saved = (RadGrid2.AllowPaging ? RadGrid2.PageSize : 0).ToString();
            Response.Cookies.Add(new HttpCookie(PageSizeCookie, saved) { Expires = DateTime.Now.AddYears(1) });
        }
        else if (int.TryParse(e.Value, out pageSize))
        {
            SetPageSize(pageSize);
            // The grid binds by itself only on the first request and on paging or sorting, so a
            // size change needs an explicit rebind.
            RadGrid2.Rebind();
        }
    }

    private void SetPageSize(int pageSize)
    {
        // A size of zero or less turns paging off and leaves the old PageSize in place. Resetting
        // to page 0 means that on page 2 of 25 rows, choosing 20 shows rows 1 to 20.
        RadGrid2.AllowPaging = pageSize > 0;
        if (pageSize > 0)
            RadGrid2.PageSize = pageSize;
        RadGrid2.CurrentPageIndex = 0;
    }
}
