namespace VALRELIO.Portal.Web.Help
{
    public partial class Help
    {
        protected global::VALRELIO.Runtime.WebControls.ResourceManager ResourceManager1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl sText;

        protected global::System.Web.UI.WebControls.Label lblShowUL;
    }
}
