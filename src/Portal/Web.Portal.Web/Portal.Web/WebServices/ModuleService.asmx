<%@ WebService Language="C#" Class="VALRELIO.Portal.Web.WebServices.ModuleService" %>
