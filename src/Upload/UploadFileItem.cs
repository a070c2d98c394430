/*
 * Plain data holder for one upload entry; it has properties only, with no validation or behavior.
 */
namespace ZenleVio.Upload
{
	public class UploadFileItem
	{
		public string project_id { get; set; }

		public string[] process_nos { get; set; }

		public string filePath { get; set; }

		public long fileLen { get; set; }

		public string catalogNo { get; set; }

		public double duration { get; set; }
	}
}
