/*
 * Renders a SharePoint web part showing a cafeteria menu as a calendar: a header row with
 * previous/next image buttons and an optional date picker, then one column per day listing the
 * items of a SharePoint list whose EventDate falls on that day. CreateChildControls reads the
 * options, restores the first shown day from view state or today, and builds the control skeleton
 * with an empty calendarBox. On postback, the button and picker handlers move curDate and save it
 * to view state. OnPreRender then reads the list and builds the table body into the shared lit
 * string. RenderContents puts lit into calendarBox, or writes it alone on error, and then appends
 * dialog scripts, styles and trace output.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Globalization;

[assembly: WebResource("AECafeteriaWebpart.wz_tooltip.js", "text/javascript")]

namespace AECafeteriaWebpart
{
    /// <summary>
    /// Web part whose request state lives in private fields that are filled in CreateChildControls,
    /// changed by postback handlers, consumed in OnPreRender and RenderContents.
    /// </summary>
    public class AECafeteria : WebPart
    {
        //WebPart definitions 
        #region AECafeteria Framework
        //variables

        protected string _SiteName = "";
        protected string _ListName = "";
        protected string _ViewName = "";
        /// <summary>
        /// Placeholders in braces are replaced by field values via FillTemplate; a template without
        /// any "{" is instead read as semicolon-separated field names, which switches on
        /// multipleFields.
        /// </summary>
        protected string _Template = "<b>{Title}</b><br>{Description}<br>Price: {Price}<br>{Attachments}<br>";
        protected string _Header = "";
        protected string _Footer = "";
        protected bool _HideWeekend = true;
        /// <summary>
        /// When not empty, this text becomes a link to the list's default view, placed after the
        /// table.
        /// </summary>
        protected string _FullMenu = "";
        public enum DisplayTypes { Week, Today }
        protected DisplayTypes _DisplayType;
        protected bool _ShowDatePicker, _AddNewItem;
        protected string _TableStyle = "";
        protected string _HeaderStyle = "font-size:16px;background-color:black;color:white;height:32px";
        protected string _WeekdayStyle = "padding:8px;font-size:10pt;background-color:#0b9;color:white; border-right:1px solid white;text-align:center;font-weight:normal";
        protected string _Options = "";
        protected string _LicenseKey = "";
        protected DateTime _InstallDate;
        /// <summary>
        /// Tested in RenderContents: while it is 0 on a tile page, a boxed notice is written below
        /// the calendar.
        /// </summary>
        private int Licensed = 0;
        public static string licenseInfo = "";
        private string lic = "";
        /// <summary>
        /// HTML accumulated by OnPreRender, FillEntry and RenderContents; on any exception in
        /// OnPreRender it is replaced by the exception message alone.
        /// </summary>
        private string lit = "";
        /// <summary>
        /// Trace text; some entries are appended regardless of the trace option, but it is written
        /// out only when trace is on.
        /// </summary>
        private string dmp = "";
        private bool trace = false;
        /// <summary>
        /// Number of day columns: 7 by default, 5 when weekends are hidden, 1 in today mode.
        /// </summary>
        private int daysPerWeek = 7;
        private string cssStyle = "";
        private string editFormTemplate = "";
        private string layoutPath = "/_layouts/";
        private string sectionStyle = "background:#ccc;padding:4px 4px 4px 17px; text-align:left; font-weight:bold";
        private string menuStyle = "margin-top:2px;margin-left:-20px";
        private string orderButton = "";
        private string tipTitle = "Nutrition Facts";
        private string tipColor = "#000000";
        private string tipBgColor = "#F3F0E7";
        /// <summary>
        /// Numeric list field that marks availability; an item whose value is 0 or less shows the
        /// soldOut text instead of the order button.
        /// </summary>
        private string availableField = "Menge";
        private string soldOut = "Sold Out!";
        /// <summary>
        /// First day shown; in week mode it is always moved to the Monday of its week.
        /// </summary>
        private DateTime curDate;
        private LiteralControl calendarBox, headerBox;
        /// <summary>
        /// Header text produced for the "date" header, kept so OnPreRender can find and replace it
        /// once curDate may have changed.
        /// </summary>
        private string weekOf = "";
        private DateTime date1, date2;
        /// <summary>
        /// Set only after OnPreRender finishes without an exception; RenderContents picks its
        /// rendering path from it.
        /// </summary>
        private bool noErrors = false;
        private DateTimeControl dtc;
        /// <summary>
        /// Major build version of the local farm; above 14 the layouts path and image paths switch
        /// to the /_layouts/15/ folder.
        /// </summary>
        private int SPVersion = 0;
        private bool multipleFields = false;
        private bool justToday = false;
        /// <summary>
        /// True when the request carries a "wp" query parameter.
        /// </summary>
        private bool isTile = false;
        /// <summary>
        /// True when the "ifr" query parameter is set; the part then runs inside a parent iframe
        /// and opens dialogs through the openModal script written in RenderContents.
        /// </summary>
        private bool isSPFx = false;

        [WebDescription("Enter the name of the site")]
        [Personalizable(), WebBrowsable(true), WebDisplayName("Site Name")]
        public string SiteName
        {
            get { return _SiteName; }
            set { _SiteName = value; }
        }

        [WebDescription("Enter the name of the Sharepoint calendar"), Personalizable(), WebBrowsable(true), WebDisplayName("Calendar Name")]
        public string ListName
        {
            get { return _ListName; }
            set { _ListName = value; }
        }

        [WebDescription("Enter the name of the List View (optional)"), Personalizable(), WebBrowsable(true), WebDisplayName("View Name")]
        public string ViewName
        {
            get { return _ViewName; }
            set { _ViewName = value; }
        }

        [WebDescription("Enter the List columns (separated by semicolons) to be displayed"), Personalizable(), WebBrowsable(true), WebDisplayName("Field Template")]
        public string Template
        {
            get { return _Template; }
            set { _Template = value; }
        }

        [Personalizable(), WebBrowsable(true), WebDisplayName("Header Text"), WebDescription("Enter the optional Header text")]
        public string Header
        {
            get { return _Header; }
            set { _Header = value; }
        }

        [Personalizable(), WebBrowsable(true), WebDisplayName("Footer Info"), WebDescription("Enter the optional Footer text")]
        public string Footer
        {
            get { return _Footer; }
            set { _Footer = value; }
        }

        [WebDescription("select either 'week' to show a full week or 'today' to display today's menu"), Personalizable(), WebBrowsable(true), WebDisplayName("Display Type")]
        public DisplayTypes DisplayType
        {
            // Today mode is also forced by the query parameter today=1, regardless of this
            // setting.
            get { return _DisplayType; }
            set { _DisplayType = value; }
        }

        [WebDescription("display or hide the weekends in the calendar"), Personalizable(), WebBrowsable(true), WebDisplayName("Hide Weekends")]
        public bool HideWeekend
        {
            // Ignored when the query string has weekend=1, which shows all seven days.
            get { return _HideWeekend; }
            set { _HideWeekend = value; }
        }

        [WebDescription("display or hide the date picker to select a specific date"), Personalizable(), WebBrowsable(true), WebDisplayName("Show Date Picker")]
        public bool ShowDatePicker
        {
            get { return _ShowDatePicker; }
            set { _ShowDatePicker = value; }
        }

        [WebDescription("display or hide the 'Add new item' link"), Personalizable(), WebBrowsable(true), WebDisplayName("Show 'Add New Item' Button")]
        public bool AddNewItem
        {
            get { return _AddNewItem; }
            set { _AddNewItem = value; }
        }

        [WebDescription("display or hide the 'Show Full Menu' link"), Personalizable(), WebBrowsable(true), WebDisplayName("Show Full Menu Link")]
        public string FullMenu
        {
            get { return _FullMenu; }
            set { _FullMenu = value; }
        }
        //CSS container styling
        [WebDescription("enter the CSS style for the web part container"), Personalizable(), WebBrowsable(true), WebDisplayName("Web Part CSS Style")]
        public string TableStyle
        {
            get { return _TableStyle; }
            set { _TableStyle = value; }
        }

        [WebDescription("enter the CSS style for the top header section"), Personalizable(), WebBrowsable(true), WebDisplayName("Header CSS Style")]
        public string HeaderStyle
        {
            get { return _HeaderStyle; }
            set { _HeaderStyle = value; }
        }

        [WebDescription("enter the CSS style for the Weekdays section"), Personalizable(), WebBrowsable(true), WebDisplayName("Weekday CSS Style")]
        public string WeekdayStyle
        {
            get { return _WeekdayStyle; }
            set { _WeekdayStyle = value; }
        }

        //OPTIONS
        [WebDescription("Enter additional web part options as needed"), Personalizable(), WebBrowsable(true), WebDisplayName("Options")]
        public string Options
        {
            // Pipe-separated name=value pairs parsed in CreateChildControls, for example
            // "order=Order|trace=1"; a non-empty "options" query parameter replaces the whole
            // value.
            get { return _Options; }
            set { _Options = value; }
        }

        [WebDescription("Enter your Product License Key"), Personalizable(), WebBrowsable(true), WebDisplayName("License Key")]
        public string LicenseKey
        {
            get { return _LicenseKey; }
            set { _LicenseKey = value; }
        }

        [Personalizable(), WebBrowsable(false), WebDisplayName("Install Date")]
        public DateTime InstallDate
        {
            get { return _InstallDate; }
            set { _InstallDate = value; }
        }

        //WebPart editor
        public override EditorPartCollection CreateEditorParts()
        {
            // Returns a single MyEditor whose ID is derived from this part's ID, so each instance
            // on a page gets a distinct editor ID.
            System.Collections.ArrayList editorArray = new System.Collections.ArrayList();
            MyEditor s = new MyEditor();
            s.ID = this.ID + "_editorPart";
            editorArray.Add(s);
            return new EditorPartCollection(editorArray);
        }

        //AECafeteria methods
        private void prevButton_Click(object sender, ImageClickEventArgs e)
        {
            // Moves back one day in today mode and one week otherwise. The date is saved to view
            // state so the next request's CreateChildControls restores it, and OnPreRender of this
            // request already sees the new value.
            if (justToday) curDate = curDate.AddDays(-1);
            else curDate = curDate.AddDays(-7);
            dmp += "<br>prevButton=" + curDate;
            // Stored and later parsed as a short date string in the current culture, so the round
            // trip relies on the culture staying the same between requests.
            this.ViewState["curDate"] = curDate.ToShortDateString();
            // dtc exists only when the picker is enabled, hence the guard before clearing its
            // selection.
            if (_ShowDatePicker) dtc.ClearSelection();
        }

        private void nextButton_Click(object sender, ImageClickEventArgs e)
        {
            // Mirror of prevButton_Click: one day or seven days forward.
            if (justToday) curDate = curDate.AddDays(1);
            else curDate = curDate.AddDays(7);
            dmp += "<br>nextButton=" + curDate;
            this.ViewState["curDate"] = curDate.ToShortDateString();
            if (_ShowDatePicker) dtc.ClearSelection();
        }

        void dtc_DateChanged(object sender, EventArgs e)
        {
            // An emptied picker leaves curDate unchanged.
            if (!dtc.IsDateEmpty) {  
                curDate = dtc.SelectedDate;
                // DayOfWeek counts Sunday as 0, so 1 minus it snaps to Monday: for a Wednesday (3)
                // this adds -2, giving the Monday before; for a Sunday (0) it adds 1, giving the
                // following Monday.
                if (!justToday) curDate = curDate.AddDays(1 - (int)curDate.DayOfWeek);
                this.ViewState["curDate"] = curDate.ToShortDateString();
                dmp += dtc.SelectedDate.ToShortDateString();
            }
        }

        //Render WebPart DIALOG and image buttons
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            string wpCssClass = "";
            string o = _Options;
            if (!string.IsNullOrEmpty(Page.Request.QueryString["options"])) o = Page.Request.QueryString["options"];
            // For example "tipcolor=#fff;#000|trace=1" yields two entries, which are handled
            // independently.
            string[] oLines = o.Split('|');
            foreach (string ol in oLines)
            {
                string optName = ol; string optValue = "";
                // Only an "=" after the first character splits the entry; otherwise the whole
                // entry is the name and the value stays empty. Names are matched
                // case-insensitively, and unknown names are ignored except for the trace line.
                int x = optName.IndexOf("=");
                if (x > 0)
                {
                    optValue = optName.Substring(x + 1);
                    optName = optName.Substring(0, x);
                }
                switch (optName.ToLower())
                {
                    //Options
                    case "editform":
                        editFormTemplate = optValue;
                        break;
                    case "sectionstyle": sectionStyle = optValue; break;
                    case "menustyle": menuStyle = optValue; break;
                    case "wpclass": wpCssClass = optValue; break;
                    case "order": orderButton = optValue; break;
                    case "tiptitle": tipTitle = optValue; break;
                    case "tipcolor":
                        // A value of "background;font", for example "#F3F0E7;#000000", sets both
                        // tooltip colours; without a ';' only the background changes.
                        tipBgColor = optValue;
                        x = tipBgColor.IndexOf(';');
                        if (x > 0)
                        {
                            tipColor = tipBgColor.Substring(x + 1);
                            tipBgColor = tipBgColor.Substring(0, x);
                        }
                        break;
                    case "available": availableField = optValue; break;
                    case "soldout": soldOut = optValue; break;
                    case "css": cssStyle = optValue; break;
                    // Only the exact value "1" turns tracing on.
                    case "trace": trace = optValue == "1"; break;
                }
                dmp += "<li>Option " + HttpUtility.HtmlEncode(optName + "=" + optValue);
            }
            //check If the script is called vom Sharepoint Tiles...
            isTile = HttpContext.Current.Request.QueryString["wp"] != null;
            isSPFx = !string.IsNullOrEmpty(Page.Request.QueryString["ifr"]);
            SPVersion = SPFarm.Local.BuildVersion.Major;
            if (trace) dmp += "<br>SP Version=" + SPVersion;
            // Used by the new-item and edit form URLs built in OnPreRender.
            if (SPVersion > 14) layoutPath = "/_layouts/15/";

            int LCID = System.Globalization.CultureInfo.CurrentUICulture.LCID;
            if (trace) dmp += "<li>Current Locale=" + LCID + "|" + System.Globalization.CultureInfo.CurrentUICulture.Name;

            //Cafeteria Content Properties-------------------------
            if (!string.IsNullOrEmpty(wpCssClass)) this.CssClass = wpCssClass;
    	    else this.CssClass = "AECA";
            
	        // Today mode comes either from the DisplayType property or from today=1 in the query
	        // string.
	        justToday = _DisplayType == DisplayTypes.Today || HttpContext.Current.Request.QueryString["today"] == "1";
	        // On the first request there is no saved date, so the part starts from today (snapped
	        // to Monday in week mode); otherwise it uses the date a handler saved earlier.
	        if (this.ViewState["curDate"] == null)
	        {
	                curDate = System.DateTime.Today;
	                if (!justToday) curDate = curDate.AddDays(1 - (int)curDate.DayOfWeek);
            }
	        else {
	                curDate = System.DateTime.Parse(this.ViewState["curDate"].ToString());
	                if (trace) dmp += "<br>fetched Date from viewstate:" + curDate;
	        }

            //Create child controls---------------------
            Page.ClientScript.RegisterClientScriptResource(typeof(AECafeteria), "AECafeteriaWebpart.wz_tooltip.js");
            int tableWidth = 100;
            // With weekends hidden, five columns starting on Monday give Monday to Friday.
            if (_HideWeekend && !(HttpContext.Current.Request.QueryString["weekend"] == "1")) daysPerWeek = 5;
            if (justToday)
            {
                daysPerWeek = 1;
                tableWidth = 99;
            }
            string tableStyle = _TableStyle;
            // Query-string styles are attribute-encoded before going into the style attribute; the
            // property value is used as is.
            if (HttpContext.Current.Request.QueryString["webpartstyle"] != null) tableStyle = HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.QueryString["webpartstyle"]);

            // Opens the outer table; the closing "</tr></table>" is appended to lit in
            // OnPreRender.
            Controls.Add(new LiteralControl("<table class=AECafeteriaTable width=" + tableWidth + "% border=0 cellspacing=0 cellpadding=0 style='margin-bottom:3px;" + tableStyle + "'>"));
            string headerStyle = _HeaderStyle;
            if (HttpContext.Current.Request.QueryString["headerstyle"] != null) headerStyle = HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.QueryString["headerstyle"]);

            // First header cell, which holds the previous button and, if enabled, the date picker.
            this.Controls.Add(new LiteralControl("<tr style='height:42px'><td style='" + headerStyle + "'>"));

            string prev = ""; string next = "";
            if (SPVersion >= 15)
            {
                prev = "/_layouts/15/images/AECafeteriaWebpart/prev.png";
                next = "/_layouts/15/images/AECafeteriaWebpart/next.png";
            }
            else
            {
                prev = "/_layouts/images/AECafeteriaWebpart/prev.png";
                next = "/_layouts/images/AECafeteriaWebpart/next.png";
            }

            ImageButton prevButton = new ImageButton();
            prevButton.ID = "AEcalprev";
            prevButton.ToolTip = "previous..";
            prevButton.Style.Add("float", "left"); prevButton.Style.Add("margin-left", "10px");
            prevButton.ImageUrl = prev;
            prevButton.Click += new ImageClickEventHandler(this.prevButton_Click);
            this.Controls.Add(prevButton);

            if (_ShowDatePicker)
            {
                dtc = new DateTimeControl();
                // AutoPostBack makes each date choice post back and raise DateChanged; the
                // picker's locale follows the current web's locale.
                dtc.ID = "AEcalDatePicker"; dtc.DateOnly = true; dtc.LocaleId = SPContext.Current.Web.Locale.LCID; dtc.EnableViewState = false;
                dtc.AutoPostBack = true; dtc.DateChanged += new EventHandler(this.dtc_DateChanged);
                dtc.CssClassTextBox = "AEdatepicker";
                this.Controls.Add(dtc);
            }

            // The header row has three cells, so the middle one spans the rest: with 5 days that
            // is 1 + 3 + 1 = 5 columns. In today mode it spans 1, and the single day cell uses
            // colspan=3 to match.
            int headerColspan = daysPerWeek - 2;
            if (justToday) headerColspan = 1;

	        string header = _Header;
	        // The header from the query string is HTML-encoded; the header from the property is
	        // written as is.
	        if (HttpContext.Current.Request.QueryString["header"] != null) header = HttpUtility.HtmlEncode(HttpContext.Current.Request.QueryString["header"]);
	        // The special value "date" becomes "Week of" plus the long date of curDate, remembered
	        // in weekOf for the rewrite in OnPreRender.
	        if (!string.IsNullOrEmpty(header) && header == "date") header = weekOf = "Week of " + string.Format("{0:D}", curDate);

	        // headerBox is kept so OnPreRender can update the week text after a postback handler
	        // has moved curDate.
	        Controls.Add(headerBox = new LiteralControl("</td><td class=AECafeteriaHeader style='" + headerStyle + ";text-align:center' colspan=" + headerColspan + ">" + header + "</td><td style='padding-right:10px;text-align:right;" + headerStyle + "'>"));
            ImageButton nextButton = new ImageButton();
            nextButton.ID = "AEcalnext"; nextButton.ToolTip = "next..";
            nextButton.ImageUrl = next;
            nextButton.Click += new ImageClickEventHandler(this.nextButton_Click);
            this.Controls.Add(nextButton);
            this.Controls.Add(new LiteralControl("</td></tr>"));

            // Empty placeholder between the header row and the footer; RenderContents fills it
            // with lit.
            calendarBox = new LiteralControl();
            this.Controls.Add(calendarBox);
            string footer = _Footer;
            if (HttpContext.Current.Request.QueryString["footer"] != null) footer = HttpUtility.HtmlEncode(HttpContext.Current.Request.QueryString["footer"]);
            string footerStyle = "width:100%;text-align:center;padding:8px;" + HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.QueryString["footerstyle"]);
            this.Controls.Add(new LiteralControl("<div style='" + footerStyle + "' class=AECafeteriaFooter>" + footer + "</div>"));
}

        /// <summary>
        /// Appends one entry's HTML to lit. In multipleFields mode, tit becomes a section header
        /// and each line becomes a list item; otherwise tit is not used and lines are appended
        /// directly.
        /// </summary>
        private void FillEntry(string tit, string tex)
        {
            if (trace) dmp += "<li>..filling";
	        if (multipleFields)
	        {
		        lit = lit + "<table width='100%'><tr><td align=center class='AECafeteriaSectionheader' style='" + HttpUtility.HtmlAttributeEncode(sectionStyle) + "' width='100%'>" + tit + "</td></tr></table>";
            lit = lit + "<ul style='" + HttpUtility.HtmlAttributeEncode(menuStyle) + "'>";
	        }
	        // Each line break becomes the '¦' separator, so the text is split into one display
	        // line per line.
	        tex = tex.Replace(System.Environment.NewLine, "¦");
	        string[] lines = tex.Split('¦');
	        for (int j = 0; j < lines.Length; j++) {
                if (!String.IsNullOrEmpty(lines[j]))
                {
                    string tipText = "";
                    // A line such as "Soup|Calories 120" shows "Soup" as a link with "Calories
                    // 120" as its tooltip; a '|' at position 0 is not treated as a separator.
                    int x = lines[j].IndexOf("|");
                    if (x > 0)
                    {
                        tipText = lines[j].Substring(x + 1);
                        lines[j] = lines[j].Remove(x);
                        string mcolor = "#606060";
                        // The link colour is taken from a ";color:" entry in menuStyle, for
                        // example "margin:0;color:#333;x" gives "#333". A color set at the very
                        // start of menuStyle, without a preceding ';', is not found.
                        if (menuStyle.Contains(";color:"))
                        {
                            x = menuStyle.IndexOf(";color:");
                            mcolor = menuStyle.Substring(x + 7);
                            x = mcolor.IndexOf(";");
                            if (x > 0) mcolor = mcolor.Remove(x);
                        }
                        lines[j] = "<a style='color:" + HttpUtility.HtmlAttributeEncode(mcolor) + "' href='javascript:void(0);' onmouseover=\"Tip('" + JsString(tipText) + "', TITLE, '" + JsString(tipTitle) + "', BGCOLOR, '" + JsString(tipBgColor) + "', FONTCOLOR, '" + JsString(tipColor) + "', FONTSIZE, '8pt', FONTFACE, 'verdana', BORDERCOLOR, '#C8BA92')\" onmouseout='UnTip()'>" + lines[j] + "</a>";
                    }
                    else
                    {
                        // Each bracketed part such as "Pasta [contains gluten]" becomes an info
                        // icon carrying that text as a tooltip. A '[' at position 0 is not
                        // handled.
                        x = lines[j].IndexOf("[");
                        int i = 0;
                        // The cap of 15 passes also ends the loop when a '[' has no closing ']',
                        // because then the same '[' is found again on every pass.
                        while (x > 0 && i < 15)
                        {
                            i++;
                            int y = lines[j].IndexOf("]", x);
                            if (y > 0)
                            {
                                tipText = lines[j].Substring(x + 1, y - x - 1);
                                // Replace swaps every identical bracketed segment in the line at
                                // once.
                                lines[j] = lines[j].Replace("[" + tipText + "]", "<span style='color:#f60;cursor:pointer' onmouseover=\"Tip('" + JsString(tipText) + "', TITLE, '" + JsString(tipTitle) + "', BGCOLOR, '" + JsString(tipBgColor) + "', FONTCOLOR, '" + JsString(tipColor) + "', FONTSIZE, '8pt', FONTFACE, 'verdana', BORDERCOLOR, '#C8BA92')\" onmouseout='UnTip()'>&#9432;</span>");
                            }
                            x = lines[j].IndexOf("[");
                        }
                    }
                    if (multipleFields) lit += "<li>";
                    lit += lines[j];
                    if (multipleFields) lit += "</li>";
                }
		    }
	        if (multipleFields) lit += "</ul>";
        }

        //Read the calendar list and fill the table
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            //the week may have moved since the header was built
            if (weekOf != "") headerBox.Text = headerBox.Text.Replace(">" + weekOf + "<", ">Week of " + string.Format("{0:D}", curDate) + "<");
            try
            {
                // Days shown run from date1 inclusive up to date2 exclusive.
                date1 = curDate;
                date2 = date1.AddDays(daysPerWeek);
                SPWeb web = SPContext.Current.Web;
                if (!string.IsNullOrEmpty(_SiteName)) web = SPContext.Current.Site.OpenWeb(_SiteName);
                // The list is looked up by title in the configured site, or in the current web
                // when no site name is set.
                SPList list = web.Lists[_ListName];
                SPListItemCollection items = list.Items;
                if (!string.IsNullOrEmpty(_ViewName)) items = list.GetItems(list.Views[_ViewName]);
                // Recomputed here because FillEntry reads this flag.
                multipleFields = !_Template.Contains("{");
                bool available = list.Fields.ContainsField(availableField);
                string colspan = justToday ? " colspan=3" : "";
                lit += "<tr>";
                // Weekday name and short date use the current culture's formats.
                for (DateTime d = date1; d < date2; d = d.AddDays(1)) lit += "<td style='" + _WeekdayStyle + "'" + colspan + ">" + string.Format("{0:dddd}<br>{0:d}", d) + "</td>";
                lit += "</tr><tr>";
                for (DateTime d = date1; d < date2; d = d.AddDays(1))
                {
                    // Integer division gives the column width: 5 days give 20%, 7 days give 14%.
                    lit += "<td valign=top style='padding:4px' width=" + 100 / daysPerWeek + "%" + colspan + ">";
                    // Every item is scanned once per shown day and kept only when the date part of
                    // its EventDate equals that day.
                    foreach (SPListItem item in items)
                    {
                        // A missing or non-date EventDate throws here, and the catch below
                        // replaces the whole output with the error message.
                        if (((DateTime)item["EventDate"]).Date != d) continue;
                        if (multipleFields)
                        {
                            // Each field named in the template that has a non-empty value gets its
                            // own section, titled with the field name.
                            foreach (string f in _Template.Split(';'))
                            {
                                string val = Convert.ToString(item[f.Trim()]);
                                if (!string.IsNullOrEmpty(val)) FillEntry(f.Trim(), val);
                            }
                        }
                        else FillEntry(item.Title, FillTemplate(_Template, item));
                        // Sold-out takes precedence over the order button; without the
                        // availability field in the list, only the order button option decides.
                        if (available && item[availableField] != null && Convert.ToDouble(item[availableField]) <= 0) lit += "<span class=AECafeteriaSoldout>" + HttpUtility.HtmlEncode(soldOut) + "</span>";
                        else if (!string.IsNullOrEmpty(orderButton))
                        {
                            // PageType=6 opens the list item's edit form. An editform option
                            // replaces this URL with its own template, filled from the item's
                            // fields.
                            string url = SPUtility.ConcatUrls(web.Url, layoutPath + "listform.aspx?PageType=6&ListId=" + list.ID + "&ID=" + item.ID);
                            if (!string.IsNullOrEmpty(editFormTemplate)) url = FillTemplate(editFormTemplate, item);
                            lit += "<div class=AECafeteriaOrder onclick=\"" + OpenDialog(url, orderButton) + "\">" + HttpUtility.HtmlEncode(orderButton) + "</div>";
                        }
                    }
                    lit += "</td>";
                }
                lit += "</tr></table>";
                // PageType=8 opens the new item form of the list.
                if (_AddNewItem) lit += "<a href='javascript:void(0);' onclick=\"" + OpenDialog(SPUtility.ConcatUrls(web.Url, layoutPath + "listform.aspx?PageType=8&ListId=" + list.ID), "Add new item") + "\">Add new item</a> ";
                if (!string.IsNullOrEmpty(_FullMenu)) lit += "<a href='" + list.DefaultViewUrl + "'>" + _FullMenu + "</a>";
                // The catch below handles any failure in this block, such as a missing list, view
                // or field.
                noErrors = true;
            }
            catch (Exception ex)
            {
                lit = ex.Message;
            }
        }

        private string FillTemplate(string tem, SPListItem item)
        {
            // Replaces each {name} that contains no braces with the item's field value. For
            // example "{Title} - {Price}" becomes "Soup - 3.50". {Attachments} becomes one img tag
            // per attachment.
            return System.Text.RegularExpressions.Regex.Replace(tem, "{([^{}]+)}", m =>
            {
                if (m.Groups[1].Value != "Attachments") return Convert.ToString(item[m.Groups[1].Value]);
                string img = "";
                foreach (string a in item.Attachments) img += "<img src='" + item.Attachments.UrlPrefix + a + "'>";
                return img;
            });
        }

        private string OpenDialog(string url, string title)
        {
            // Returns JavaScript for an onclick attribute. In iframe mode it calls the openModal
            // function written by RenderContents; otherwise it calls the SharePoint dialog with
            // the refresh callback defined there.
            if (isSPFx) return "openModal('" + JsString(url) + "','" + JsString(title) + "')";
            return "SP.UI.ModalDialog.showModalDialog({url:'" + JsString(url) + "',title:'" + JsString(title) + "',dialogReturnValueCallback:window.AECafeteriaRefreshCallback})";
        }

        //a value as the text of a JavaScript string inside an HTML attribute
        private static string JsString(string s)
        {
            // JavaScript escaping runs first and attribute encoding second, because the browser
            // decodes the attribute before the script text is parsed.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(s));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The refresh callback is added to lit, so it reaches the page inside calendarBox, or
            // in the raw error output.
            if (SPVersion >= 14 && !string.IsNullOrEmpty(orderButton))
            {
                lit += "<script type=\"text/javascript\">\n";
                lit += "function AECafeteriaRefreshCallback(dialogResult, returnValue) {\n";
                if (trace) lit += "  console.log('retval=' + returnValue);\n";
                // Refreshes the page only when the dialog returns a value other than null or '0'.
                lit += "  if (returnValue != null && returnValue != '0') SP.UI.ModalDialog.RefreshPage(dialogResult);\n";
                lit += "};\n";
                lit += "</script>\n";
	        }
            if (noErrors)
            {
    		    // The body is placed into the skeleton before the children render; on the error
    		    // path only lit is written, without the header or buttons.
    		    calendarBox.Text = lit;
                this.EnsureChildControls();
                this.RenderChildren(writer);
            }
        	else writer.Write(lit + "<br>");
            if (SPVersion >= 15)
            {
                writer.Write("<script type=\"text/javascript\">\n");
                // Loads the SharePoint dialog script on demand, so the dialog calls built in
                // OnPreRender can run.
                writer.Write("SP.SOD.executeFunc('sp.ui.dialog.js', 'SP.UI.ModalDialog.showModalDialog', null);\n");
                writer.Write("</script>\n");
            }

            if (isSPFx)
            {
                string ifr = HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.QueryString["ifr"]);
                string calJS = "<script type=\"text/javascript\">\n";
                // The parent iframe with ID "AEIF_" plus the ifr value is resized to the part's
                // content height once the page loads.
                calJS += "window.onload=function() {window.parent.document.getElementById('AEIF_" + ifr + "').height=document.getElementById('" + this.ClientID + "').scrollHeight};\n";
                calJS += "function AECFRefreshCallbackModal(dialogResult, returnValue) {\n";
                // After the dialog closes, reloads the current path and query, which keeps the
                // iframe parameters.
                calJS += "  location.href = '" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.Url.PathAndQuery) + "';\n";
                calJS += "};\n";
                calJS += "function openModal(url,tit) {\n";
                // The iframe is enlarged first, so a dialog opened inside it has room.
                calJS += "  window.parent.document.getElementById('AEIF_" + ifr + "').height=750;\n";
                calJS += "  var options = SP.UI.$create_DialogOptions();\n";
                calJS += "  options.title = tit;\n";
                calJS += "  options.url = url;\n";
                calJS += "  options.dialogReturnValueCallback = AECFRefreshCallbackModal;\n";
                calJS += "  SP.UI.ModalDialog.showModalDialog(options);\n";
                calJS += "};\n";
                calJS += "</script>\n";
                writer.Write(calJS);
            }

            if (!isTile && lic != "") writer.Write("<br>" + lic);
            if (isTile && Licensed == 0)
            {
                writer.Write("<div style='clear:both;font-size:12px;line-height:17px;box-sizing:border-box;width:100%;margin-top:6px;background:#eee;padding:8px'>");
                if (lic != "") writer.Write(lic + "<br>");
                writer.Write("<a href='http://www.vendor.example/apps/page.asp?Q=5739' target=_blank><font color=#c00>Evaluation Version</font></a><br>&copy; 2024 <a href='http://www.vendor.example' target=_blank>NORTHWIND SOLUTIONS AG</a></div>");
            }
            // In dialog mode the ribbon row is hidden and the table gets a minimum width.
            if (this.Page.Request.QueryString["IsDlg"] == "1") cssStyle = "#s4-ribbonrow {display:none} .AECafeteriaTable {min-width:730px} " + cssStyle;
            // The built-in rules come first, so rules from the css option come later and override
            // them by cascade order.
            cssStyle = ".AECafeteriaFooter {background:#eee} .AECafeteriaOrder {float:right;cursor:pointer;color:#444;padding:3px 8px 3px 10px;text-align:right;font-size:12px;border:1px solid silver} .AECafeteriaOrder:hover {background:#ddd} .AEdatepicker {margin-top:-6px;padding:0 !important;width:80px;font-size:13px} .AECafeteriaSoldout {color:red} .AEbullets {padding-left:20px;margin-top:5px;margin-bottom:0} " + cssStyle;
            // "<" is replaced by the CSS escape "\3c " so option text cannot end the style
            // element.
            if (!string.IsNullOrEmpty(cssStyle)) writer.Write("<style>" + cssStyle.Replace("<", "\\3c ") + "</style>");
            if (trace) writer.Write("<ul style='font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em'>" + dmp + "</ul>");
        }

        #endregion
    }

    /// <summary>
    /// Editor part shown in the tool pane; it writes a fixed information block plus the shared
    /// static licenseInfo text.
    /// </summary>
    public class MyEditor : EditorPart
    {
        //Web Part editor

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("AE Cafeteria Web Part<br/>&copy; 2024 <a href='http://www.vendor.example/sharepoint' title='Northwind Solutions Sharepoint Homepage'>NORTHWIND SOLUTIONS AG</a>");
            writer.Write("<br><span style='color:gray'>Version 1.0.14</span>&nbsp;");
            writer.Write("<a href='http://www.vendor.example/apps/page.asp?Q=5915' target=_blank>(Details..)</a>");
            // licenseInfo is static, so its value is shared by all web part instances in the
            // application domain.
            if (AECafeteria.licenseInfo != "") writer.Write("<br/>&nbsp;<font color=green>" + AECafeteria.licenseInfo + "</font>");
        }


        /// <summary>
        /// The editor has no inputs, so there is nothing to load from the web part.
        /// </summary>
        public override void SyncChanges()
        {

        }

        public override bool ApplyChanges()
        {
            // Reports success without copying any values back to the web part.
            return true;
        }
    }
}
