// Stand-in for Google GData's CellFeed: the cell entries a query returned.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class CellFeed : AtomFeed
    {
    }
}
