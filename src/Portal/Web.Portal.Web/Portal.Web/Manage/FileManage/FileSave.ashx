<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.WebUI.Manage.FileManage.FileSave" %>
