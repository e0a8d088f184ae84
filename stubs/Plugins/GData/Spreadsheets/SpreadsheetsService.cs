// Stand-in for Google GData's SpreadsheetsService: the spreadsheet service can't be reached here, so every query fails as offline.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class SpreadsheetsService
    {
        public SpreadsheetsService(string applicationName)
        {
        }

        public GOAuth2RequestFactory RequestFactory { get; set; }

        public SpreadsheetFeed Query(SpreadsheetQuery query)
        {
            throw OAuthUtil.Offline();
        }

        public WorksheetFeed Query(WorksheetQuery query)
        {
            throw OAuthUtil.Offline();
        }

        public CellFeed Query(CellQuery query)
        {
            throw OAuthUtil.Offline();
        }
    }
}
