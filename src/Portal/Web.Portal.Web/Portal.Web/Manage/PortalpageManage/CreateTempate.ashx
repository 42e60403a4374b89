<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.Manage.PortalpageManage.CreateTempate" %>
