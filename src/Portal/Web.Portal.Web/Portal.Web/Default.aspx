<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="VALRELIO.Portal.Web.Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>VALRELIO Portal</title>
</head>
<body>
    <h1>VALRELIO Portal</h1>
</body>
</html>
