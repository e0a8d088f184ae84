// Stand-in for Google GData's WorksheetEntry: a worksheet, with its row count and the address of its cells.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class WorksheetEntry : AtomEntry
    {
        public uint Rows { get; set; }
        public string CellFeedLink { get; set; }
    }
}
