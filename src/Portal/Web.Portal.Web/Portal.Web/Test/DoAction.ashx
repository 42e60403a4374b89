<%@ WebHandler Language="C#" Class="VALRELIO.Portal.Web.Test.DoAction" %>
