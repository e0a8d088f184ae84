// Stand-in for Google GData's SpreadsheetFeed: the spreadsheet entries a query returned.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class SpreadsheetFeed : AtomFeed
    {
    }
}
