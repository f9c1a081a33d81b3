// Stand-in for SharePoint's server object model (Microsoft.SharePoint.dll): a plain in-memory site
// with just the members that the web part and its example call.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        public static SPContext Current { get; set; }
        public SPSite Site { get; set; }
        public SPWeb Web { get; set; }
    }

    public class SPSite
    {
        public Dictionary<string, SPWeb> Webs { get; } = new Dictionary<string, SPWeb>();

        public SPWeb OpenWeb(string strUrl)
        {
            SPWeb web;
            if (!Webs.TryGetValue(strUrl.Trim('/'), out web)) throw new FileNotFoundException("There is no Web named \"" + strUrl + "\".");
            return web;
        }
    }

    public class SPWeb
    {
        public string Url { get; set; }
        public CultureInfo Locale { get; set; }
        public SPListCollection Lists { get; } = new SPListCollection();
    }

    public class SPListCollection : List<SPList>
    {
        public SPList this[string strListName]
        {
            get { return Find(l => l.Title == strListName) ?? throw new ArgumentException("List '" + strListName + "' does not exist at this site."); }
        }
    }

    public class SPList
    {
        public SPList(string title) { Title = title; Fields.AddRange(new[] { "ID", "Title" }); }
        public Guid ID { get; } = Guid.NewGuid();
        public string Title { get; }
        public string DefaultViewUrl { get { return "/Lists/" + Title + "/AllItems.aspx"; } }
        public SPFieldCollection Fields { get; } = new SPFieldCollection();
        public SPListItemCollection Items { get; } = new SPListItemCollection();
        public SPViewCollection Views { get; } = new SPViewCollection();

        /// <summary>
        /// Unlike SharePoint, where a new item joins the list and gets its ID only on Update, this
        /// stub numbers it Items.Count + 1 and adds it at once.
        /// </summary>
        public SPListItem AddItem()
        {
            SPListItem item = new SPListItem(Fields);
            item["ID"] = Items.Count + 1;
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// SharePoint runs the view's query here; this stub keeps only the items whose one Field
        /// equals Value.
        /// </summary>
        public SPListItemCollection GetItems(SPView view)
        {
            SPListItemCollection items = new SPListItemCollection();
            items.AddRange(Items.FindAll(i => Equals(i[view.Field], view.Value)));
            return items;
        }
    }

    public class SPFieldCollection : List<string>
    {
        public bool ContainsField(string strName) { return Contains(strName); }
    }

    public class SPListItemCollection : List<SPListItem> { }

    public class SPListItem
    {
        private readonly SPFieldCollection fields;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal SPListItem(SPFieldCollection fields) { this.fields = fields; }

        public object this[string fieldName]
        {
            get { object v; values.TryGetValue(Field(fieldName), out v); return v; }
            set { values[Field(fieldName)] = value; }
        }

        private string Field(string name)
        {
            if (!fields.ContainsField(name)) throw new ArgumentException("Column '" + name + "' does not exist.");
            return name;
        }

        public int ID { get { return (int)this["ID"]; } }
        public string Title { get { return (string)this["Title"]; } }
        public SPAttachmentCollection Attachments { get; } = new SPAttachmentCollection();
    }

    public class SPAttachmentCollection : List<string>
    {
        public string UrlPrefix { get; set; }
    }

    // A view here selects the items whose Field holds Value.
    public class SPView
    {
        public SPView(string title, string field, object value) { Title = title; Field = field; Value = value; }
        public string Title { get; }
        public string Field { get; }
        public object Value { get; }
    }

    public class SPViewCollection : List<SPView>
    {
        public SPView this[string strViewName]
        {
            get { return Find(v => v.Title == strViewName) ?? throw new ArgumentException("View '" + strViewName + "' does not exist."); }
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        public static SPFarm Local { get; } = new SPFarm();
        /// <summary>
        /// A fixed build number here, where SharePoint reports the build installed on the farm.
        /// </summary>
        public Version BuildVersion { get; } = new Version(16, 0, 4351, 1000);
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        public static string ConcatUrls(string firstPart, string secondPart)
        {
            return firstPart.TrimEnd('/') + "/" + secondPart.TrimStart('/');
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    // A date text box that posts back; DateChanged fires when the posted date differs from the one it rendered.
    public class DateTimeControl : WebControl, IPostBackDataHandler
    {
        private string text = "", rendered = "";
        public bool DateOnly { get; set; }
        public int LocaleId { get; set; }
        public bool AutoPostBack { get; set; }
        public string CssClassTextBox { get; set; }
        public event EventHandler DateChanged;

        public bool IsDateEmpty { get { return text == ""; } }
        public DateTime SelectedDate { get { return DateTime.Parse(text, new CultureInfo(LocaleId)); } }
        public void ClearSelection() { text = ""; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState() { return text; }
        protected override void LoadControlState(object savedState) { rendered = text = (string)savedState; }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            text = (postCollection[postDataKey] ?? "").Trim();
            return text != rendered;
        }

        public void RaisePostDataChangedEvent()
        {
            if (DateChanged != null) DateChanged(this, EventArgs.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClassTextBox);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, text == "" ? "" : SelectedDate.ToString("d", new CultureInfo(LocaleId)));
            if (AutoPostBack) writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, ""));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
