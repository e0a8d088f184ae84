/*
 * Reads Google spreadsheet cells through the GData spreadsheets API with OAuth 2.0.
 * GDocAccessGrant is a one-off console step that yields a refresh token; GDocHelper then exchanges
 * that token, kept with the client settings in GoogleParams, for an authorized service, finds a
 * spreadsheet by title and wraps it in MTSpreadsheet. MTSpreadsheet fetches and caches worksheets
 * by name, and each MTWorksheet loads all its cells once when built and answers lookups and typed
 * reads from memory, logging and returning a default when a cell or value is missing.
 */
using System;
using System.Collections.Generic;
using Google.GData.Client;
using Google.GData.Spreadsheets;

using UnityEngine;

namespace QuabeRex.GoogleAPI
{
	/// <summary>
	/// Interactive flow: prints the consent URL, waits for the code typed on standard input,
	/// exchanges it and prints the refresh token to store in GoogleParams.refreshToken.
	/// </summary>
	internal class GDocAccessGrant
	{
		// NOTE:  Only if Google revokes.
		// You need only run this function to obtain your refresh token which lasts long-term.
		// Refer to: http://code.google.com/apis/accounts/docs/OAuth2.html
		public static void GetRefreshToken(GoogleParams p) {
			OAuth2Parameters parameters = new OAuth2Parameters();
			parameters.ClientId = p.clientId;
			parameters.ClientSecret = p.clientSecret;
			parameters.RedirectUri = p.redirectUri;
			parameters.Scope = p.scope;

			string authorizationUrl = OAuthUtil.CreateOAuth2AuthorizationUrl(parameters);
			Console.WriteLine(authorizationUrl);
			Console.WriteLine("Please visit the URL above to authorize your OAuth " +
				"request token.  Once that is complete, type in your access code to " +
				"continue...");
			parameters.AccessCode = Console.ReadLine();

			OAuthUtil.GetAccessToken(parameters);

		    Console.WriteLine("OAuth Refresh Token: \n" + parameters.RefreshToken);
		}
	}


	// http://stackoverflow.com/questions/11934257/getting-error-while-using-with-google-spreadsheet-service-in-c-sharp
	public class GoogleParams
	{
		/// <summary>
		/// refreshToken comes from GDocAccessGrant.GetRefreshToken; the other fields must match the
		/// client settings used there.
		/// </summary>
		public string clientId;
		public string clientSecret;
		public string refreshToken;
		public string scope; 
		public string redirectUri;
	}

	public class GDocHelper
	{
		/// <summary>
		/// Builds a new service on every call, first trading the refresh token for a fresh access
		/// token, so each GetSpreadsheet makes a token request before any data request.
		/// </summary>
		private static SpreadsheetsService GetService(GoogleParams p)
		{
		    OAuth2Parameters parameters = new OAuth2Parameters();
		    parameters.ClientId = p.clientId;
		    parameters.ClientSecret = p.clientSecret;
		    parameters.RedirectUri = p.redirectUri;
		    parameters.Scope = p.scope;
		    parameters.RefreshToken = p.refreshToken;
		    OAuthUtil.RefreshAccessToken(parameters);
			
			GOAuth2RequestFactory requestFactory = new GOAuth2RequestFactory(null, "DocReader", parameters);
			SpreadsheetsService service = new SpreadsheetsService("DocReader");
			service.RequestFactory = requestFactory;
			
			return service;
		}
		
		public static MTSpreadsheet GetSpreadsheet(string title, GoogleParams p)
		{
			SpreadsheetsService service = GetService(p);
			
			SpreadsheetQuery query = new SpreadsheetQuery();
			query.Title = title;
			SpreadsheetFeed feed = service.Query(query);
			// Expects at least one spreadsheet with this title; when several match, the first feed
			// entry is used.
			SpreadsheetEntry sheetEntry = (SpreadsheetEntry)feed.Entries[0];
			
			return new MTSpreadsheet(sheetEntry, service);
		}
	}

	public class MTSpreadsheet
	{
		public SpreadsheetEntry sheet = null;
		
		/// <summary>
		/// Cache keyed by worksheet title that also stores null for titles not found, so each name
		/// is queried at most once per MTSpreadsheet.
		/// </summary>
		private Dictionary <string, MTWorksheet> _worksheets = null;
		private SpreadsheetsService _service = null;
		
		public MTSpreadsheet (SpreadsheetEntry sheet, SpreadsheetsService service)
		{
			this.sheet = sheet;
			_service = service;
			_worksheets = new Dictionary<string,MTWorksheet>();
		}
		
		public MTWorksheet GetWorksheet (string name)
		{
			if (!_worksheets.ContainsKey(name)) {
				AtomLink link = sheet.Links.FindService ("http://schemas.google.com/spreadsheets/2006#worksheetsfeed", null);
				WorksheetQuery query = new WorksheetQuery (link.HRef.ToString());
				query.Title = name;
				WorksheetFeed feed = _service.Query (query);
				if (feed.Entries.Count > 0) {
					// Building MTWorksheet downloads its whole cell feed right away.
					_worksheets[name] = new MTWorksheet(feed.Entries[0] as WorksheetEntry, _service);
				} else {
					_worksheets[name] = null;
				}
			}
			
			return _worksheets[name];
		}
	}

	public class MTWorksheet	
	{
		public WorksheetEntry sheet = null;
		
		private Dictionary <string, CellEntry> _cellsA1;
		/// <summary>
		/// Two indices over the same cells: _cellsA1 by each cell's title text, used by the address
		/// overloads, and _cellsRC by the text after the last '/' of the cell id, which the
		/// row/column overloads look up as "R"+row+"C"+col, e.g. row 3, col 2 gives "R3C2".
		/// </summary>
		private Dictionary <string, CellEntry> _cellsRC;
		
		public MTWorksheet (WorksheetEntry sheet, SpreadsheetsService service)
		{
			this.sheet = sheet;
			
			// All cells come from this single query; later reads never contact the service, so
			// edits made afterwards are not seen.
			CellQuery cellQuery = new CellQuery (sheet.CellFeedLink);
			CellFeed feed = service.Query (cellQuery);
			
			_cellsA1 = new Dictionary<string, CellEntry> ();
			_cellsRC = new Dictionary<string, CellEntry> ();
			
			foreach (CellEntry cell in feed.Entries) {
				_cellsA1.Add (cell.Title.Text, cell);
				_cellsRC.Add (cell.Id.Uri.Content.Substring (cell.Id.Uri.Content.LastIndexOf ("/") + 1), cell);
			}
		}
		
		public uint RowCount {
			get { return sheet.Rows; }
		}
		
		public bool HasCell (int row, int col)
		{
			string key = "R" + row + "C" + col;
			return _cellsRC.ContainsKey (key);
		}
		
		public bool HasCell (string address)
		{
			return _cellsA1.ContainsKey (address);
		}
		
		public CellEntry GetCell (int row, int col)
		{
			string key = "R" + row + "C" + col;
			if (_cellsRC.ContainsKey (key)) {
				return _cellsRC[key];
			} else {
				Debug.Log ("Cannot find cell at " + row + "," + col + " of sheet " + sheet.Title.Text + "!");
				return null;
			}
		}
		
		public CellEntry GetCell (string address)
		{
			if (_cellsA1.ContainsKey (address)) {
				return _cellsA1[address];
			} else {
				Debug.Log ("Cannot find cell at " + address + " of sheet " + sheet.Title.Text + "!");
				return null;
			}
		}
		
		public string GetStringValue (int row, int col)
		{
			CellEntry cell = GetCell (row, col);
			return cell == null ? string.Empty : cell.Value;
		}
		
		public string GetStringValue (string address)
		{
			CellEntry cell = GetCell (address);
			return cell == null ? string.Empty : cell.Value;
		}
		
		/// <summary>
		/// A missing cell gives an empty string that fails to parse, so it is logged twice, by
		/// GetCell and ParseUlong, and yields 0.
		/// </summary>
		public ulong GetULongtValue (int row, int col)
		{
			return ParseUlong (GetStringValue (row, col), row + "," + col);
		}

		public ulong GetULongtValue (string address)
		{
			return ParseUlong (GetStringValue (address), address);
		}

		public int GetIntValue (int row, int col)
		{
			return ParseInt (GetStringValue (row, col), row + "," + col);
		}
		
		public int GetIntValue (string address)
		{
			return ParseInt (GetStringValue (address), address);
		}
		
		/// <summary>
		/// Float reads use NumericValue rather than Value, and a missing cell returns 0 without a
		/// parse attempt.
		/// </summary>
		public float GetFloatValue (int row, int col)
		{
			CellEntry cell = GetCell (row, col);
			return cell == null ? 0 : ParseFloat (cell.NumericValue, row + "," + col);
		}
		
		public float GetFloatValue (string address)
		{
			CellEntry cell = GetCell (address);
			return cell == null ? 0 : ParseFloat (cell.NumericValue, address);
		}
		
		/// <summary>
		/// TryParse uses the current culture; any failure, an empty string included, logs value,
		/// address and sheet title and returns 0, so a 0 result cannot be told apart from a bad
		/// cell.
		/// </summary>
		private int ParseInt (string value, string address)
		{
			int val;
			bool ret = int.TryParse (value, out val);
			if (ret) {
				return val;
			} else {
				Debug.Log ("Cannot parse int value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}
	
		private ulong ParseUlong (string value, string address)
		{
			ulong val;
			bool ret = ulong.TryParse (value, out val);
			if (ret) {
				return val;
			} else {
				Debug.Log ("Cannot parse ulong value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}
		
		/// <summary>
		/// Parses as double, then narrows to float, so precise values are rounded.
		/// </summary>
		private float ParseFloat (string value, string address)
		{
			double val;
			bool ret = double.TryParse (value, out val);
			if (ret) {
				return (float)val;
			} else {
				Debug.Log ("Cannot parse float value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}
	}
}
