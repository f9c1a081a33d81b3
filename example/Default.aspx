<%@ Page Language="C#" %>
<%@ Import Namespace="System.ComponentModel" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<script runat="server">
// SharePoint's part for the example: a server form that holds the web part, whose tool pane is the page URL:
// ?Property=value sets a browsable property before the part builds; ToolPaneView=2 shows its editor parts.
public class HostedPart : AECafeteriaWebpart.AECafeteria
{
    // Mono's WebPart.Direction throws NotImplementedException.
    public override ContentDirection Direction { get { return ContentDirection.NotSet; } }
}

HostedPart part = new HostedPart { ID = "Cafeteria", ListName = "Cafeteria", ShowDatePicker = true };

protected override void OnInit(EventArgs e)
{
    foreach (string key in Request.QueryString.AllKeys)
    {
        PropertyDescriptor p = key == null ? null : TypeDescriptor.GetProperties(part)[key];
        if (p != null && p.Attributes.Contains(WebBrowsableAttribute.Yes)) p.SetValue(part, p.Converter.ConvertFromInvariantString(Request.QueryString[key]));
    }
    zone.Controls.Add(part);
    base.OnInit(e);
}

string ToolPane()
{
    StringWriter pane = new StringWriter();
    if (Request.QueryString["ToolPaneView"] == "2") foreach (EditorPart ep in part.CreateEditorParts()) ep.RenderControl(new HtmlTextWriter(pane));
    return pane.ToString();
}
</script>
<html>
<head><title>Cafeteria</title><script src="/_layouts/15/sp.js"></script></head>
<body>
<form runat="server"><asp:PlaceHolder id="zone" runat="server" /></form>
<%= ToolPane() %>
</body>
</html>
