<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.RequestModules" %>
