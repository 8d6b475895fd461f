// Skeletons: each is replaced by its real class.
namespace QualaTra.ValmeDex
{
    public class CSV_Settings : System.Windows.Forms.Form
    {
        public CSV_Settings(DownloadItem item, UrlStep urlStepToLook) { }
    }
}
