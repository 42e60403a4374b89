namespace VALRELIO.Portal.Web
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
