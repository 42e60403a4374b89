<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.Widgets.CurrentUserWidget.UserInfoWidget" %>
