/*
 * Bundles downloaded content with its URL file name and a progress message. All three are set by
 * the constructor and can be reassigned freely through properties that do no checks.
 */
namespace QualaTra.ValmeDex
{
  public class GetContentContainer
  {
    private string m_content;
    private string m_urlFileName;
    private string m_progressMessage;

    public GetContentContainer(string content, string urlFileName, string progressMessage)
    {
      this.Content = content;
      this.URLFileName = urlFileName;
      this.ProgressMessage = progressMessage;
    }
    public string Content
    {
      get { return m_content; }
      set { m_content = value; }
    }
    public string URLFileName
    {
      get { return m_urlFileName; }
      set { m_urlFileName = value; }
    }
    public string ProgressMessage
    {
      get { return m_progressMessage; }
      set { m_progressMessage = value; }
    }
  }
}
