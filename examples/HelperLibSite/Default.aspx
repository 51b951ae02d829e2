<%@ Page Language="C#" Inherits="HelperLibSite.DefaultPage" %>
<%@ Register Assembly="HelperLib" Namespace="HelperLib.WebControls" TagPrefix="hl" %>
<!DOCTYPE html>
<html>
<head>
    <title>HelperLib example</title>
    <%= HelperLib.Web.WebResources.GetResource("~/site.css") %>
</head>
<body>
    <form id="form1" runat="server">
        <hl:ActionMessage ID="msg" runat="server" FadeOut="4000" />
        <p>Name <asp:TextBox ID="txtName" runat="server" /></p>
        <p>Age <asp:TextBox ID="txtAge" runat="server" /></p>
        <p>Email <asp:TextBox ID="txtEmail" runat="server" /></p>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="Save" />
        <hl:IconButton ID="btnRefresh" runat="server" Text="Refresh" />
    </form>
</body>
</html>
