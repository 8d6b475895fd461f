// Skeletons: each is replaced by its real class.
namespace QualaTra.ValmeDex
{
    public class DetectPostFields : System.Windows.Forms.Form
    {
        public DetectPostFields(System.Collections.Generic.Dictionary<string, string> fields, string url, IDetectFieldInterface parent) { }
        public string Headers { get; set; }
    }
}
