// Stand-in for Google GData's CellQuery: asks a worksheet's cell feed for its cells.
namespace Google.GData.Spreadsheets
{
    public class CellQuery
    {
        public CellQuery(string feedUri)
        {
        }
    }
}
