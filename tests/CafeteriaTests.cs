/*
 * Drives the example page through one shared ExampleHost, so every test talks to the same running
 * server and its seeded list, and asserts on fragments of the returned HTML. Tests either GET
 * Default.aspx with query parameters, or first GET a page and then post its form back so that its
 * hidden state travels with the post. Days cuts the first table into its per-day cells, and Monday
 * fixes the current week that the expected dates are built from.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The web part on the example page, used over HTTP as a browser would.
public class CafeteriaTests : IClassFixture<ExampleHost>
{
    private readonly ExampleHost host;
    /// <summary>
    /// DayOfWeek counts from Sunday as 0, so on a Wednesday (3) this adds -2, while on a Sunday it
    /// adds 1 and gives the following Monday.
    /// </summary>
    private static readonly DateTime Monday = DateTime.Today.AddDays(1 - (int)DateTime.Today.DayOfWeek);

    public CafeteriaTests(ExampleHost host) { this.host = host; }

    /// <summary>
    /// en-US short date, month/day/year without leading zeros, matching what the page prints under
    /// each day name.
    /// </summary>
    private static string Day(DateTime d) { return d.ToString("d", new CultureInfo("en-US")); }

    // The cells of the row of items, one a day.
    private static string[] Days(string page)
    {
        // Only the text before the first closing table tag is used, and the piece before the first
        // cell is dropped, so each element starts with the rest of one day cell's tag.
        return Regex.Split(page.Split("</table>")[0], "<td valign=top").Skip(1).ToArray();
    }

    [Fact]
    public void PageHoldsTheWebPart()
    {
        Assert.Contains("<div id=\"Cafeteria\" class=\"AECA\">", host.Get("Default.aspx"));
    }

    [Fact]
    public void TooltipScriptIsServed()
    {
        // Takes the first script whose src points at WebResource.axd; the attribute's ampersands
        // arrive HTML-encoded and must be decoded before the URL is requested.
        string src = Regex.Match(host.Get("Default.aspx"), "src=\"(/WebResource.axd[^\"]+)\"").Groups[1].Value;
        string script = host.Get(WebUtility.HtmlDecode(src));
        Assert.Contains("function Tip(", script);
        Assert.Contains("function UnTip(", script);
    }

    [Fact]
    public void ToolPaneShowsTheEditor()
    {
        Assert.Contains("Version 1.0.14", host.Get("Default.aspx?ToolPaneView=2"));
    }

    [Fact]
    public void WeekShowsItemsUnderTheirDay()
    {
        string[] days = Days(host.Get("Default.aspx"));
        // By default there is one cell per weekday; weekend=1 adds Saturday and Sunday, so index 5
        // is Saturday.
        Assert.Equal(5, days.Length);
        Assert.Contains("Wiener Schnitzel", days[0]);
        Assert.Contains("Goulash", days[2]);
        Assert.Contains("Vegetable curry", days[2]);
        Assert.Contains("Price: 8.5<br><img src='/_layouts/15/images/AECafeteriaWebpart/next.png'>", days[0]);
        // Lasagne belongs to the following week, as NextAndPrevMoveAWeek shows, so it must not
        // appear in this week.
        Assert.DoesNotContain("Lasagne", string.Join("", days));
        string week = host.Get("Default.aspx?weekend=1");
        Assert.Contains("Saturday<br>" + Day(Monday.AddDays(5)), week);
        Assert.Contains("Weekend brunch", Days(week)[5]);
        Assert.Equal(7, Days(week).Length);
    }

    [Fact]
    public void TodayShowsOneDay()
    {
        string page = host.Get("Default.aspx?today=1");
        // DayOfWeek.ToString gives the English day name, for example Monday, followed by the en-US
        // date.
        Assert.Contains(" colspan=3>" + DateTime.Today.DayOfWeek + "<br>" + Day(DateTime.Today), page);
        Assert.Single(Days(page));
        Assert.Contains("Soup of the day", page);
    }

    [Fact]
    public void NextAndPrevMoveAWeek()
    {
        string page = host.Get("Default.aspx?header=date");
        // An image button posts its click coordinates as name.x and name.y, which ASP.NET takes as
        // a click on that button; the names are the buttons' unique IDs under the Cafeteria
        // control.
        string next = host.Post("Default.aspx?header=date", page, "Cafeteria$AEcalnext.x", "4", "Cafeteria$AEcalnext.y", "4");
        Assert.Contains("Monday<br>" + Day(Monday.AddDays(7)), next);
        Assert.Contains(">Week of " + Monday.AddDays(7).ToString("D", new CultureInfo("en-US")) + "<", next);
        Assert.Contains("Lasagne", next);
        string prev = host.Post("Default.aspx", next, "Cafeteria$AEcalprev.x", "4", "Cafeteria$AEcalprev.y", "4");
        Assert.Contains("Monday<br>" + Day(Monday), prev);
        Assert.DoesNotContain("Lasagne", prev);
    }

    [Fact]
    public void DatePickerMovesToTheDatesWeek()
    {
        string page = host.Get("Default.aspx");
        // Setting __EVENTTARGET to the picker mimics its change postback. Monday + 9 is next
        // week's Wednesday, so the table moves to Monday + 7 while the box keeps the typed date.
        string picked = host.Post("Default.aspx", page, "__EVENTTARGET", "Cafeteria$AEcalDatePicker", "Cafeteria$AEcalDatePicker", Day(Monday.AddDays(9)));
        Assert.Contains("Monday<br>" + Day(Monday.AddDays(7)), picked);
        Assert.Contains("value=\"" + Day(Monday.AddDays(9)) + "\"", picked);
        // An empty date leaves the table on the week it already showed.
        string cleared = host.Post("Default.aspx", picked, "__EVENTTARGET", "Cafeteria$AEcalDatePicker", "Cafeteria$AEcalDatePicker", "");
        Assert.Contains("Monday<br>" + Day(Monday.AddDays(7)), cleared);
    }

    [Fact]
    public void ColumnTemplateShowsSectionsAndTips()
    {
        string page = host.Get("Default.aspx?Template=MainCourse;Dessert");
        // Template lists the sections to show, separated by semicolons; each dish in a section is
        // a list entry whose nutrition text shows in a Tip tooltip.
        Assert.Contains(">MainCourse</td></tr></table><ul style='margin-top:2px;margin-left:-20px'><li><a style='color:#606060' href='javascript:void(0);' onmouseover=\"Tip('650 kcal, 32 g fat', TITLE, 'Nutrition Facts'", page);
        Assert.Contains("Potato salad <span style='color:#f60;cursor:pointer' onmouseover=\"Tip('210 kcal'", page);
        Assert.Equal(2, Regex.Matches(page, ">Dessert</td>").Count);
        Assert.Contains("Rice (basmati] <span style='color:#f60;cursor:pointer' onmouseover=\"Tip('130 kcal'", page);
        page = host.Get("Default.aspx?Template=MainCourse&options=tiptitle=Chef's tips|sectionstyle=font-family:'Segoe UI'|trace=1");
        Assert.Contains("Tip('650 kcal, 32 g fat', TITLE, 'Chef\\u0027s tips'", page);
        Assert.Contains("style='font-family:&#39;Segoe UI&#39;'", page);
        Assert.Contains("<li>Option tiptitle=Chef&#39;s tips", page);
    }

    [Fact]
    public void SoldOutAndOrderButton()
    {
        // Setting the order option adds a button under each item that opens the list's edit form
        // (PageType=6) in a SharePoint modal dialog.
        string[] days = Days(host.Get("Default.aspx?options=order=Order now"));
        Assert.Matches("<b>Goulash</b>.*?<span class=AECafeteriaSoldout>Sold Out!</span><b>Vegetable curry</b>", days[2]);
        // The list ID is matched by pattern because the stub gives each list a new GUID on every
        // run.
        Assert.Matches("<div class=AECafeteriaOrder onclick=\"SP.UI.ModalDialog.showModalDialog\\(\\{url:'/_layouts/15/listform.aspx\\?PageType=6&amp;ListId=[-0-9a-f]+&amp;ID=1',title:'Order now',dialogReturnValueCallback:window.AECafeteriaRefreshCallback\\}\\)\">Order now</div>", days[0]);
        Assert.Single(Regex.Matches(string.Join("", days), "Sold Out!"));
    }

    [Fact]
    public void OrderOptionsChooseFieldTextAndForm()
    {
        // %26 keeps the ampersand inside the editform value rather than starting a new query
        // parameter; {ID} and {Title} are filled from each item, giving 1 and Wiener Schnitzel for
        // the first item.
        string page = host.Get("Default.aspx?options=order=Chef's order|soldout=Gone|editform=/order.aspx?item={ID}%26dish={Title}");
        Assert.Contains("<span class=AECafeteriaSoldout>Gone</span>", page);
        Assert.Contains("url:'/order.aspx?item=1&amp;dish=Wiener Schnitzel',title:'Chef\\u0027s order'", page);
        Assert.Contains(">Chef&#39;s order</div>", page);
        // Pointing the available option at Stock leaves no item marked sold out.
        Assert.DoesNotContain("AECafeteriaSoldout>", host.Get("Default.aspx?options=available=Stock"));
    }

    [Fact]
    public void AddNewAndFullMenuLinks()
    {
        string page = host.Get("Default.aspx?AddNewItem=true&FullMenu=Full menu");
        // PageType=8 is the list's new-item form, so this link opens an empty form rather than
        // editing an item.
        Assert.Matches("</table><a href='javascript:void\\(0\\);' onclick=\"SP.UI.ModalDialog.showModalDialog\\(\\{url:'/_layouts/15/listform.aspx\\?PageType=8&amp;ListId=[-0-9a-f]+',title:'Add new item'", page);
        Assert.Contains("<a href='/Lists/Cafeteria/AllItems.aspx'>Full menu</a>", page);
    }

    [Fact]
    public void ViewSelectsItems()
    {
        // OpenWeb trims the slashes from SiteName before looking the web up.
        string page = host.Get("Default.aspx?ViewName=Veggie&SiteName=/");
        Assert.Contains("Vegetable curry", page);
        Assert.DoesNotContain("Goulash", page);
    }

    [Theory]
    [InlineData("ListName=Nope", "List 'Nope' does not exist")]
    [InlineData("ViewName=Nope", "View 'Nope' does not exist")]
    [InlineData("SiteName=Nope", "There is no Web named")]
    [InlineData("Template={Nope}", "Column 'Nope' does not exist")]
    public void MissingPartsShowTheirMessage(string query, string message)
    {
        // Get throws on a failing status, so passing also shows that each error comes back in a
        // successful page, with its message in place of the table.
        string page = host.Get("Default.aspx?" + query);
        Assert.Contains(message, page);
        Assert.DoesNotContain("AECafeteriaTable", page);
    }

    [Fact]
    public void Embeddings()
    {
        // ifr asks for the iframe form: its script finds the frame by that number and reloads it
        // with the same query, and order buttons call openModal instead of the SharePoint dialog.
        string frame = host.Get("Default.aspx?ifr=7&options=order=Order&header=Chef's");
        Assert.Contains("getElementById('AEIF_7')", frame);
        Assert.Contains("location.href = '/Default.aspx?ifr=7&options=order=Order&header=Chef\\u0027s';", frame);
        Assert.Contains("onclick=\"openModal('/_layouts/15/listform.aspx?PageType=6", frame);
        Assert.Contains("Evaluation Version", host.Get("Default.aspx?wp=1"));
        Assert.Contains("#s4-ribbonrow {display:none}", host.Get("Default.aspx?IsDlg=1"));
    }

    [Fact]
    public void QueryStylesAndTextsShowAsGiven()
    {
        string page = host.Get("Default.aspx?headerstyle=background:red;font-family:'Segoe UI'&webpartstyle=font-family:'Segoe UI'&footerstyle=font-family:'Segoe UI'&header=Fish %26 Chips&footer=Fish %26 Chips");
        // The quote in each style value reaches the page as &#39;, and %26 in header and footer is
        // decoded to & and then written as &amp;.
        Assert.Equal(5, Regex.Matches(page, "style='[^']*font-family:&#39;Segoe UI&#39;").Count);
        Assert.Equal(3, Regex.Matches(page, "style='[^']*background:red").Count);
        Assert.Contains(">Fish &amp; Chips</td>", page);
        Assert.Contains(">Fish &amp; Chips</div>", page);
    }
}
