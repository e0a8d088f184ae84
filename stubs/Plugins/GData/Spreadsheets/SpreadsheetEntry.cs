// Stand-in for Google GData's SpreadsheetEntry: a spreadsheet found by a query; its links lead to its worksheets.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class SpreadsheetEntry : AtomEntry
    {
    }
}
