// Stand-in for Google GData's WorksheetQuery: asks a spreadsheet's worksheet feed for the worksheets with a title.
namespace Google.GData.Spreadsheets
{
    public class WorksheetQuery
    {
        public WorksheetQuery(string feedUri)
        {
            Uri = feedUri;
        }

        public string Uri { get; set; }
        public string Title { get; set; }
    }
}
