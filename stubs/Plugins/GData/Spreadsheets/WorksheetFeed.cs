// Stand-in for Google GData's WorksheetFeed: the worksheet entries a query returned.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class WorksheetFeed : AtomFeed
    {
    }
}
