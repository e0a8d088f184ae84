// Stand-in for Google GData's WorksheetQuery: asks a spreadsheet's worksheet feed for the worksheets with a title.
namespace Google.GData.Spreadsheets
{
    public class WorksheetQuery
    {
        public WorksheetQuery(string feedUri)
        {
        }

        public string Title { get; set; }
    }
}
