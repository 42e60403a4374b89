<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.Widgets.HTMLWidget.HTMLWidget" %>
