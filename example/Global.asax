<%@ Application Language="C#" %>
<%@ Import Namespace="System.Globalization" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<script runat="server">
// SharePoint's part for the example: a site whose root web holds the calendar list "Cafeteria", set up once per application
// around the week that the web part opens on.
void Application_Start(object sender, EventArgs e)
{
    DateTime monday = DateTime.Today.AddDays(1 - (int)DateTime.Today.DayOfWeek);
    SPList list = new SPList("Cafeteria");
    list.Fields.AddRange(new[] { "EventDate", "Description", "Price", "Menge", "Category", "MainCourse", "Dessert" });
    SPListItem item = Add(list, "Wiener Schnitzel", monday, "with potato salad", 8.5, 20, "Meat",
        "Wiener Schnitzel|650 kcal, 32 g fat\nPotato salad [210 kcal]", "Apple strudel|320 kcal");
    item.Attachments.UrlPrefix = "/_layouts/15/images/AECafeteriaWebpart/";
    item.Attachments.Add("next.png");
    Add(list, "Goulash", monday.AddDays(2), "with dumplings", 7.9, 0, "Meat", "Goulash|540 kcal\nDumplings [180 kcal]", null);
    Add(list, "Vegetable curry", monday.AddDays(2), "with rice", 7.2, 15, "Veggie", "Vegetable curry [420 kcal]\nRice (basmati] [130 kcal]", "Fruit salad|90 kcal");
    Add(list, "Weekend brunch", monday.AddDays(5), "eggs, bread, fruit", 12, 30, "Veggie", "Weekend brunch|700 kcal", null);
    Add(list, "Lasagne", monday.AddDays(7), "with salad", 8.2, 25, "Meat", "Lasagne|610 kcal", null);
    Add(list, "Soup of the day", DateTime.Today, "tomato", 4.5, 40, "Veggie", "Tomato soup|150 kcal", null);
    list.Views.Add(new SPView("Veggie", "Category", "Veggie"));
    SPWeb web = new SPWeb { Url = "/", Locale = new CultureInfo("en-US") };
    web.Lists.Add(list);
    SPSite site = new SPSite();
    site.Webs.Add("", web);
    SPContext.Current = new SPContext { Site = site, Web = web };
}

SPListItem Add(SPList list, string title, DateTime day, string description, double price, int menge, string category, string mainCourse, string dessert)
{
    SPListItem item = list.AddItem();
    item["Title"] = title;
    item["EventDate"] = day.AddHours(12);
    item["Description"] = description;
    item["Price"] = price;
    item["Menge"] = menge;
    item["Category"] = category;
    item["MainCourse"] = mainCourse;
    item["Dessert"] = dessert;
    return item;
}
</script>
