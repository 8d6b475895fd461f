/*
 * Contract for a view that reports download status and progress per DownloadDataForm, closes forms
 * and supplies line items.
 */
namespace QualaTra.ValmeDex
{
	public interface IDownloadView
	{
		void UpdateStatus(DownloadDataForm downloadDataForm, string status, double progress, bool isStopped);

		void CloseForm(DownloadDataForm downloadDataForm);

		System.Collections.Generic.List<LineItemDownload> GetLineItemDownloads();
	}
}
