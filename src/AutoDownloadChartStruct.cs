/*
 * Pairs a chart ID with whether that chart has been downloaded.
 */
namespace QualaTra.ValmeDex
{
	public struct AutoDownloadChartStruct
	{
		public long chartID;

		public bool isDownloaded;
	}
}
