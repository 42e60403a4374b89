<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Help.aspx.cs" Inherits="VALRELIO.Portal.Web.Help.Help" %>
<%@ Register Assembly="Platform.Stubs" Namespace="VALRELIO.Runtime.WebControls" TagPrefix="gt" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>帮助中心</title>
    <script type="text/javascript">
        function ToggleList() {
            var list = document.getElementById('sys_list');
            list.style.display = list.style.display == 'none' ? '' : 'none';
        }
        function ReturnURL(code, name, li) {
            document.getElementById('sText').innerHTML = name;
            document.getElementById('helpFrame').src = '../../Help/' + code + '/index.htm';
            var items = li.parentNode.getElementsByTagName('li');
            for (var i = 0; i < items.length; i++) {
                items[i].className = '';
                items[i].getElementsByTagName('span')[0].innerHTML = '';
            }
            li.className = 'on';
            li.getElementsByTagName('span')[0].innerHTML = '√';
            ToggleList();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <gt:ResourceManager ID="ResourceManager1" runat="server" />
        <div onclick="ToggleList()"><span id="sText" runat="server"></span> ▼</div>
        <asp:Label ID="lblShowUL" runat="server" />
        <iframe id="helpFrame" src="<%= strCode %>" style="width:100%;height:600px;border:0"></iframe>
    </form>
</body>
</html>
