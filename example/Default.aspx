<%@ Page Language="C#" CodeFile="Default.aspx.cs" Inherits="DownloadPage" %>
<html>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="litResults" runat="server" EnableViewState="false" />
    <asp:PlaceHolder ID="phRouters" runat="server" />
  </form>
</body>
</html>
