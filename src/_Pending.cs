// Skeletons: each is replaced by its real class.
namespace QualaTra.ValmeDex
{
    public class DownloadItemsManager : System.Windows.Forms.Form
    {
        public void SwitchView(QualaTra.Structs.ListItemsItem item) { }
        public void ViewDownload(QualaTra.Structs.ListItemsItem item, bool start) { }
        public void ViewDownload(QualaTra.Structs.ListItemsItem item, bool start, out bool isRunning) { isRunning = false; }
    }

    public class DownloadDataForm : System.Windows.Forms.Form { }

    public class CSV_Settings : System.Windows.Forms.Form
    {
        public CSV_Settings(DownloadItem item, UrlStep urlStepToLook) { }
    }

    public class DetectPostFields : System.Windows.Forms.Form
    {
        public DetectPostFields(System.Collections.Generic.Dictionary<string, string> fields, string url, IDetectFieldInterface parent) { }
        public string Headers { get; set; }
    }
}
