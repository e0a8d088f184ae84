// Stand-in for Google GData's SpreadsheetQuery: asks for the spreadsheets with a title.
namespace Google.GData.Spreadsheets
{
    public class SpreadsheetQuery
    {
        public string Title { get; set; }
    }
}
