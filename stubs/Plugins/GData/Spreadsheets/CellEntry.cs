// Stand-in for Google GData's CellEntry: one cell of a worksheet, with its text and numeric values.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class CellEntry : AtomEntry
    {
        public string Value { get; set; }
        public string NumericValue { get; set; }
    }
}
