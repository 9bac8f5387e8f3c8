/*
 * xUnit tests that share one running Site through IClassFixture. They check the page as a browser
 * sees it: the order of the markup, the 30-day and 500-record limits, paging, sorting, the
 * page-size actions with their cookie, and refreshing. Each test rewrites the auditing file
 * through Open, so records from an earlier test don't carry over. xUnit runs one class's tests one
 * at a time, so the shared file is never rewritten by two tests at once.
 */
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class ViewPasswordsPageTests(Site site) : IClassFixture<Site>
{
    private Visitor Open(params string[] audits)
    {
        site.WriteRecords(audits);
        var visitor = new Visitor(site.Url);
        visitor.Open();
        return visitor;
    }

    /// <summary>
    /// Record i is i hours old and named with three digits. For example, Records(3) gives Row001 at
    /// 1 hour, Row002 at 2 hours and Row003 at 3 hours, so newest first is ascending by name.
    /// </summary>
    private static string[] Records(int count) => Enumerable.Range(1, count).Select(i => Site.Audit(i, $"Row{i:000}")).ToArray();

    /// <summary>
    /// The range is inclusive: Rows(11, 20) gives Row011 to Row020.
    /// </summary>
    private static string[] Rows(int first, int last) => Enumerable.Range(first, last - first + 1).Select(i => $"Row{i:000}").ToArray();

    [Fact]
    public void ShowsToolbarTitleGridAndGridToolbarInOrder()
    {
        // The 40-day-old record falls outside the window. The Description holds encoded markup,
        // and the View record carries the IDs checked at the end.
        Visitor visitor = Open(
            Site.Audit(40 * 24, "Old"),
            Site.Audit(48, "Edit", "<Description>&lt;b&gt;bold</Description>"),
            Site.Audit(3, "View", "<PasswordID>42</PasswordID><PasswordListID>7</PasswordListID>"));
        string page = visitor.Page;
        string[] inOrder =
        {
            "<span id=\"ActionsToolbarPanel\"", "id=\"ModifyActions\"", ">Documents</a>", ">Permalink</a>", "id=\"GridActions\"",
            "id=\"ListAdminActions\"", "List Admin Actions...", "</span>",
            "id=\"RecentyActivityImage\"", "Recent Activity", "id=\"ImageButton1\"", "display: none;\">Clear Filter</a>",
            "id=\"RadGrid2\"", ">Date<", ">Activity<", ">UserID<", ">First Name<", ">Surname<", ">IP Address<", ">Description<",
            "<td>View</td>", ">View Password</a>", "&nbsp;|&nbsp;", ">View History</a>", "<td>Edit</td>", "&lt;b&gt;bold",
            ">Refresh Grid</a>&nbsp;|&nbsp;", "id=\"GridActionsComboBox3\"", "Grid Layout Actions...",
        };
        int at = 0;
        foreach (string part in inOrder)
            Assert.True((at = page.IndexOf(part, at, StringComparison.Ordinal)) >= 0, part);
        Assert.Equal(new[] { "View", "Edit" }, visitor.Rows);
        // The Description must stay encoded on the page rather than become a tag.
        Assert.DoesNotContain("<b>", page);
        Assert.Single(Regex.Matches(page, ">View Password<"));
        Assert.Single(Regex.Matches(page, ">View History<"));
        // This counts the option tags from the layout combo box to the end of the page.
        Assert.Equal(8, Regex.Matches(page[page.IndexOf("id=\"GridActionsComboBox3\"")..], "<option").Count);
        string viewState = Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        // The View record's PasswordID and PasswordListID values are looked for in the decoded
        // view state.
        Assert.Contains("42¿7", Encoding.UTF8.GetString(Convert.FromBase64String(viewState)));
    }

    [Fact]
    public void KeepsThePast30DaysNewestFirstAndAtMost500()
    {
        // The file is written oldest first, so the order shown comes from sorting. Choosing "0"
        // turns paging off. Of Row001 to Row501 plus the 31-day-old record, only Row001 to Row500
        // remain.
        Visitor visitor = Open(Records(501).Append(Site.Audit(31 * 24, "Old")).Reverse().ToArray());
        visitor.Choose("GridActionsComboBox3", "0");
        Assert.Equal(Rows(1, 500), visitor.Rows);
        Assert.DoesNotContain("Page$", visitor.Page);
    }

    [Fact]
    public void PagesTenRowsAtATime()
    {
        Visitor visitor = Open(Records(25));
        Assert.Equal(Rows(1, 10), visitor.Rows);
        // This is the argument that the next-page link posts.
        visitor.PostBack("RadGrid2", "Page$Next");
        Assert.Equal(Rows(11, 20), visitor.Rows);
    }

    [Fact]
    public void SortsOnAHeaderClickAndReversesOnTheNext()
    {
        Visitor visitor = Open(Site.Audit(1, "B"), Site.Audit(2, "C"), Site.Audit(3, "A"));
        // The first click stores "Activity". The second matches it and stores "Activity DESC".
        visitor.PostBack("RadGrid2", "Sort$Activity");
        Assert.Equal(new[] { "A", "B", "C" }, visitor.Rows);
        visitor.PostBack("RadGrid2", "Sort$Activity");
        Assert.Equal(new[] { "C", "B", "A" }, visitor.Rows);
    }

    [Fact]
    public void PageSizeActionStartsFromTheFirstPageAndTheHeadingChangesNothing()
    {
        Visitor visitor = Open(Records(25));
        visitor.PostBack("RadGrid2", "Page$Next");
        // Starting from page 2, choosing 20 returns to the first page. The empty value of the
        // heading item then changes nothing.
        visitor.Choose("GridActionsComboBox3", "20");
        Assert.Equal(Rows(1, 20), visitor.Rows);
        visitor.Choose("GridActionsComboBox3", "");
        Assert.Equal(Rows(1, 20), visitor.Rows);
    }

    [Fact]
    public void SavedLayoutOpensANewVisitWithItsRowsAPage()
    {
        Visitor visitor = Open(Records(35));
        visitor.Choose("GridActionsComboBox3", "30");
        // Save writes the cookie. Opening again with the same client sends it back, so the first
        // request shows 30 of the 35 rows along with a next-page link.
        visitor.Choose("GridActionsComboBox3", "Save");
        visitor.Open();
        Assert.Equal(Rows(1, 30), visitor.Rows);
        Assert.Contains("Page$Next", visitor.Page);
    }

    [Fact]
    public void RefreshShowsRecordsAddedSinceThePageOpened()
    {
        Visitor visitor = Open(Site.Audit(2, "Before"));
        // The file is rewritten after the page has opened, and only the refresh rereads it.
        site.WriteRecords(Site.Audit(2, "Before"), Site.Audit(1, "After"));
        visitor.PostBack("RefreshAuditingButton");
        Assert.Equal(new[] { "After", "Before" }, visitor.Rows);
    }
}
