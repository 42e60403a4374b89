<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.Widgets.UrlWidget.UrlWidget" %>
