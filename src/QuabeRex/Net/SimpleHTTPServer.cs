/*
 * Serves files from a document root over HTTP, lists directories as HTML pages and saves files
 * uploaded to a directory. Start opens an HttpListener and posts _reqHandlerNum pending accepts;
 * each completion runs OnHttpRequest, which answers one request and then posts another accept with
 * the same state, so several requests can be in progress at once. A request path is mapped under
 * the root, checked by IsInsideDocRoot, then answered with a listing (after
 * HandleMultipartFormData saves any upload), with the file and a type from _mime, or with a 404.
 * Stop closes the listener, which ends the accept cycle.
 */
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace QuabeRex.Net
{
	public class SimpleHTTPServer
	{
		private HttpListener _httpListener = null;
		private string _docRoot;
		private int _httpPort = 8888;
		/// <summary>
		/// How many accepts Start keeps pending, that is, how many requests can be handled in
		/// parallel.
		/// </summary>
		private int _reqHandlerNum = 1;
		private Dictionary<string, string> _mime = null;
		private Dictionary<int, string> _status = null;

		public SimpleHTTPServer(string docRoot, int httpPort = 8888, int reqHandlerNum = 1)
		{ 
			// Keys are extensions with the leading dot; ".html", ".txt" and ".bin" are also read
			// directly by the handler for listings, 404s and the fallback, so they must stay
			// mapped.
			_mime = new Dictionary<string, string>() {
				{ ".html", "text/html"		}, { ".htm","text/html" },
				{ ".shtm", "text/html"		}, { ".shtml", "text/html" },
				{ ".css", "text/css"		}, { ".js", "application/x-javascript" },
				{ ".ico", "image/x-icon"	}, { ".gif", "image/gif" },
				{ ".jpg", "image/jpeg"		}, { ".jpeg", "image/jpeg" },
				{ ".png", "image/png"		}, { ".svg", "image/svg+xml"},
				{ ".txt", "text/plain"		}, { ".torrent", "application/x-bittorrent" },
				{ ".wav", "audio/x-wav"		}, { ".mp3", "audio/x-mp3" }, 
				{ ".mid", "audio/mid" 		}, { ".m3u", "audio/x-mpegurl" }, 
				{ ".ogg", "application/ogg"	}, { ".ram", "audio/x-pn-realaudio" }, 
				{ ".xml", "text/xml"		}, { ".json", "application/json" }, 
				{ ".xslt", "application/xml"},{ ".xsl", "application/xml" },
				{ ".ra", "audio/x-pn-realaudio" }, { ".doc", "application/msword" }, 
				{ ".bin", "application/octet-stream" }, { ".exe", "application/octet-stream"}, 
				{ ".apk", "application/octet-stream"}, { ".ipa", "application/octet-stream"}, 
				{ ".zip", "application/x-zip-compressed" }, { ".xls", "application/excel" }, 
				{ ".tgz", "application/x-tar-gz" }, { ".tar", "application/x-tar"}, 
				{ ".gz", "application/x-gunzip" }, { ".arj", "application/x-arj-compressed" }, 
				{ ".rar", "application/x-rar-compressed" }, { ".rtf", "application/rtf" }, 
				{ ".pdf", "application/pdf"		}, { ".swf", "application/x-shockwave-flash"}, 
				{ ".mpg", "video/mpeg"		}, { ".webm", "video/webm" }, {".mpeg", "video/mpeg"}, 
				{ ".mov", "video/quicktime"	}, { ".mp4", "video/mp4" }, { ".m4v", "video/x-m4v" }, 
				{ ".asf", "video/x-ms-asf"	}, { ".avi", "video/x-msvideo" },
				{ ".bmp", "image/bmp"		}, { ".ttf", "application/x-font-ttf" }
			};

			_status = new Dictionary<int, string>() {
				{ 200, "OK"}, { 404, "Not Found"}, { 500, "Internal Server Error"} 
			};

			_docRoot = docRoot;
			_httpPort = httpPort;
			_reqHandlerNum = reqHandlerNum;
		}

		public bool IsRunning
		{
			get { return _httpListener != null; }
		}

		public bool Start()
		{
			if (!HttpListener.IsSupported) {
				return false;
			}

			// The + wildcard matches any host name on the configured port.
			String[] prefixes = new String[] { 
				"http://+:" + _httpPort + "/"
			};

			_httpListener = new HttpListener();
			foreach (String prefix in prefixes) {
				_httpListener.Prefixes.Add(prefix);
			}
			_httpListener.Start();

			// Each pending accept carries its index as state, which OnHttpRequest passes on when
			// it re-arms, so each slot keeps itself going after each request.
			for (int i = 0; i < _reqHandlerNum; ++i) {
				_httpListener.BeginGetContext(OnHttpRequest, i);
			}

			return true;
		}

		/// <summary>
		/// Once closed, pending callbacks see the null field or a listener that is no longer
		/// listening and stop re-arming.
		/// </summary>
		public void Stop()
		{
			if(IsRunning) {
				_httpListener.Close();
				_httpListener = null;
			}
		}

		public void SetMimeType(string ext, string type)
		{
			_mime[ext] = type;
		}

		/// <summary>
		/// Copies the type currently mapped to toExt; an unknown toExt stores null, and later
		/// changes to toExt are not followed.
		/// </summary>
		public void SetMimeTypeEqualTo(string ext, string toExt)
		{
			_mime[ext] = GetMimeType(toExt);
		}

		public string GetMimeType(string ext)
		{
			string type = null;
			if (_mime.TryGetValue(ext, out type)) {
				return type;
			} else {
				return null;
			}
		}

		private void OnHttpRequest(IAsyncResult result)
		{
			// Read once into a local because Stop may null the field at any moment; null here
			// means the server stopped and this slot ends.
			HttpListener listener = _httpListener;
			if (listener == null) {
				return;
			}

			HttpListenerContext context = null;
			try {
				context = listener.EndGetContext(result);
				HttpListenerRequest request = context.Request;
				HttpListenerResponse response = context.Response;
				Stream inStream = request.InputStream;
				Stream outStream = response.OutputStream;

				// "/docs/a%20b.txt" unescapes to "/docs/a b.txt", loses its leading slash and is
				// combined with _docRoot. A rooted remainder replaces the root in Path.Combine,
				// which is why every branch below checks IsInsideDocRoot.
				string absPath =  request.Url.AbsolutePath;
				absPath = Uri.UnescapeDataString(absPath);
				absPath = Path.Combine(_docRoot, absPath.Substring(1));

				// Keeps the primary tag of the first preferred language, e.g. "en-US" becomes
				// "en"; without one it defaults to "zh", which picks the upload button text.
				string language = null;
				if (request.UserLanguages != null && request.UserLanguages.Length > 0) {
					language = request.UserLanguages [0];
				}
				if (!String.IsNullOrEmpty(language)) {
					int index = language.IndexOf ('-');
					if (index != -1) {
						language = language.Substring (0, index);
					}
				} else {
					language = "zh";
				}

				bool insideRoot = IsInsideDocRoot(absPath);
				if(insideRoot && Directory.Exists(absPath)) {
					// A multipart POST to a directory saves its files before the listing is built,
					// so the response already shows them.
					if(request.HttpMethod == "POST" && request.ContentType != null && request.ContentType.StartsWith("multipart/form-data; boundary=", StringComparison.Ordinal)) {
						string boundary = request.ContentType.Substring("multipart/form-data; boundary=".Length); 
						HandleMultipartFormData(inStream, boundary, request.ContentEncoding, absPath);
					}

					response.StatusCode = 200;
					response.ContentType = _mime[".html"];
					ListDirectory (absPath, outStream, language);
				} else if (insideRoot && File.Exists(absPath)) {
					response.StatusCode = 200;

					// Lowercased before lookup; no extension or an unknown one falls back to
					// application/octet-stream.
					string ext = Path.GetExtension(absPath);
					string mimeType = null;
					if(String.IsNullOrEmpty(ext) || !_mime.TryGetValue(ext.ToLower(), out mimeType)) {
						mimeType = _mime[".bin"];
					}

					response.ContentType = (mimeType);
					response.ContentLength64 = new FileInfo(absPath).Length;
					WriteFile (absPath, outStream);
				} else {
					int code = 404;
					string text = code + " " + _status[code];
					response.StatusCode = code;
					response.ContentType = _mime[".txt"];
					StreamWriter writer = new StreamWriter (outStream);
					writer.Write (text);
					writer.Close();
				}
			} catch (Exception) {
				if (context != null) {
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}

			// Re-arms this slot whatever happened above, unless the listener stopped; an error
			// here ends the slot silently.
			try {
				if (listener.IsListening) {
					listener.BeginGetContext(this.OnHttpRequest, result.AsyncState);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Both paths are made absolute and lose trailing separators; the path must equal the root
		/// or start with root plus a separator, so with root "/srv/www" the path "/srv/www2/x" is
		/// rejected. Empty means the current directory, and any exception counts as outside.
		/// </summary>
		private bool IsInsideDocRoot(string path)
		{
			try {
				char[] trimSeps = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
				string root = Path.GetFullPath(String.IsNullOrEmpty(_docRoot) ? "." : _docRoot).TrimEnd(trimSeps);
				string full = Path.GetFullPath(String.IsNullOrEmpty(path) ? "." : path).TrimEnd(trimSeps);
				return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Keeps the last segment, splitting on both '/' and '\' on any platform, so "C:\tmp\a.txt"
		/// gives "a.txt"; "." and ".." become empty, which makes the caller skip that part.
		/// </summary>
		private static string GetUploadFileName(string name)
		{
			int sepIdx = name.LastIndexOfAny(new char[] { '/', '\\' });
			if(sepIdx != -1) {
				name = name.Substring(sepIdx + 1);
			}
			name = Path.GetFileName(name);
			if(name == "." || name == "..") {
				return string.Empty;
			}
			return name;
		}

		/// <summary>
		/// Streams the body line by line through one 4096-byte buffer in three steps: 0 seeks a
		/// line equal to "--"+boundary, 1 reads part headers up to an empty line, and 2 copies body
		/// lines into uploadDir until a start or final boundary returns to step 1. byteIndex marks
		/// the current line's start, bufferLen the scan position, bytesRead the valid byte count.
		/// Lengths are compared in encoded bytes before any decoding.
		/// </summary>
		private void HandleMultipartFormData(Stream inStream, string boundary, Encoding encoding, string uploadDir)
		{
			string startBoundary = "--" + boundary;
			string finalBoundary = startBoundary + "--";

			int startBoundaryLength = encoding.GetBytes(startBoundary).Length;
			int finalBoundaryLength = encoding.GetBytes(finalBoundary).Length;

		 	byte[] buffer = new byte[4096];

			int bytesRead = 0;
			int byteIndex = 0;

			int step = 0;
			int tmpLen = 0;
			int bufferLen = 0;
			bool ignoreOnce = false;
			string fileName = null;

			FileStream writer = null;
			int tmpBufferIdx = 0;
			// Each read appends after the bufferLen bytes carried over, so those are added to give
			// the valid total.
			while((bytesRead = inStream.Read(buffer, bufferLen, buffer.Length - bufferLen)) > 0) {
				if(bufferLen > 0) {
					bytesRead += bufferLen;
				}
				while(bufferLen < bytesRead) {
					if(step == 0) {
						// Find the start boundary.
						while(bufferLen < bytesRead && buffer[bufferLen] != '\n') {
							++bufferLen;
						}

						// No newline before the end of data. If the buffer is full, an unfinished
						// line starting later is moved to the front; a line filling the whole
						// buffer is dropped and ignoreOnce stops its remainder being taken for a
						// whole line. Otherwise the partial line stays and the next read extends
						// it.
						if (bufferLen == bytesRead) {
							if(bytesRead == buffer.Length) {
								if(byteIndex > 0) {
									bufferLen -= byteIndex;
									Buffer.BlockCopy(buffer, byteIndex, buffer, 0, bufferLen); 
									byteIndex = 0;
								} else {
									byteIndex = bufferLen = 0;
									ignoreOnce = true;
								}
							}
							break;
						}
						
						if(!ignoreOnce) {
							int tailIndex = bufferLen - 1;
							// Length without the line end, excluding a '\r' before the '\n':
							// "--abc\r\n" with boundary abc gives 5, equal to startBoundaryLength.
							tmpLen = (tailIndex >= byteIndex && buffer[tailIndex] == '\r' ? tailIndex : bufferLen) - byteIndex;
							if(tmpLen == startBoundaryLength) {
								string line = encoding.GetString(buffer, byteIndex, tmpLen);
								if(line == startBoundary) {
									step = 1;
								}
							}
						} else {
							ignoreOnce = false;
						}

						// Proceed to next byte.
						byteIndex = bufferLen = bufferLen + 1;
						if(bufferLen >= bytesRead) {
							byteIndex = bufferLen = 0;
							break;
						}
					}

					if(step == 1) {
						// Find the attribute Content-Disposition and the filename.
						while(bufferLen < bytesRead && buffer[bufferLen] != '\n') {
							++bufferLen;
						}

						if (bufferLen == bytesRead) {
							if(bytesRead == buffer.Length) {
								if(byteIndex > 0) {
									bufferLen -= byteIndex;
									Buffer.BlockCopy(buffer, byteIndex, buffer, 0, bufferLen); 
									byteIndex = 0;
								} else {
									byteIndex = bufferLen = 0;
									ignoreOnce = true;
								}
							}
							break;
						}
						
						if(!ignoreOnce) {
							int tailIndex = bufferLen - 1;
							tmpLen = (tailIndex >= byteIndex && buffer[tailIndex] == '\r' ? tailIndex : bufferLen) - byteIndex;
							// Takes the text after the last filename=" up to the next quote,
							// unescaped and reduced by GetUploadFileName; only the first name in a
							// part is kept.
							if(tmpLen > 0) {
								if(fileName == null) {
									string line = encoding.GetString(buffer, byteIndex, tmpLen);
									int fnIdx = line.LastIndexOf("filename=\"");
									if(fnIdx != -1) {
										fnIdx += "filename=\"".Length;
										int lastIdx = line.IndexOf('"', fnIdx);
										if(lastIdx != -1) {
											fileName = line.Substring(fnIdx, lastIdx - fnIdx);
											fileName = Uri.UnescapeDataString(fileName);
											fileName = GetUploadFileName(fileName);
										}
									}
								}
							} else {
								// The empty line ends the headers: with a usable name the body
								// goes to step 2, otherwise the part is skipped by seeking the
								// next boundary in step 0.
								step = string.IsNullOrEmpty(fileName) ? 0 : 2;
							}
						} else {
							ignoreOnce = false;
						}
						
						// Proceed to next byte.
						byteIndex = bufferLen = bufferLen + 1;
						if(bufferLen >= bytesRead) {
							byteIndex = bufferLen = 0;
							break;
						}
					}

					if(step == 2) {
						if(writer == null) {
							writer = File.Open(Path.Combine(uploadDir, fileName), FileMode.Create);
						}

						// Find the end boundary.
						while(bufferLen < bytesRead && buffer[bufferLen] != '\n') {
							++bufferLen;
						}

						if (bufferLen == bytesRead) {
							if(bytesRead == buffer.Length) {
								if(byteIndex > 0) {
									bufferLen -= byteIndex;
									Buffer.BlockCopy(buffer, byteIndex, buffer, 0, bufferLen); 
									byteIndex = 0;
								} else {
									// A line filling the whole buffer is written at once, after
									// any line end held back from the previous line, whose bytes
									// are no longer in the buffer.
									if(tmpBufferIdx > 1) {
										writer.WriteByte((byte)'\r');
									}
									if(tmpBufferIdx > 0) {
										writer.WriteByte((byte)'\n');
									}
									writer.Write(buffer, 0, buffer.Length);
									byteIndex = bufferLen = tmpBufferIdx = 0;
									ignoreOnce = true;
								}
							}
							break;
						}

						int tailIndex = bufferLen - 1;
						bool needTrim = tailIndex >= byteIndex && buffer[tailIndex] == '\r';
						tmpLen = (needTrim ? tailIndex : bufferLen) - byteIndex;
						if(!ignoreOnce) {
							if(tmpLen == startBoundaryLength || tmpLen == finalBoundaryLength) {
								string line = encoding.GetString(buffer, byteIndex, tmpLen);
								if(line == startBoundary || line == finalBoundary) {
									step = 1;
								}
							}
						} else {
							ignoreOnce = false;
						}

						// Write.
						if(step != 1) {
							if(tmpBufferIdx > 0) {
								int copyLen = byteIndex - tmpBufferIdx;
								if(copyLen >= 0) {
									byteIndex -= tmpBufferIdx;
								} else {
									if(tmpBufferIdx > 1) {
										writer.WriteByte((byte)'\r');
									}
									writer.WriteByte((byte)'\n');
									tmpBufferIdx = 0;
								}
							}
							writer.Write(buffer, byteIndex, tmpLen + tmpBufferIdx);
							tmpBufferIdx = needTrim ? 2 : 1;
						} else {
							// A boundary closes the file and resets per-part state so step 1 reads
							// the next part's headers.
							writer.Close();
							writer = null;
							fileName = null;
							tmpBufferIdx = 0;
						}

						// Proceed to next byte.
						byteIndex = bufferLen = bufferLen + 1;
						if(bufferLen >= bytesRead) {
							byteIndex = bufferLen = 0;
							break;
						}
					}     
				}
			}
		}

		/// <summary>
		/// Closing outStream ends the response, so headers such as ContentLength64 must be set
		/// before this call.
		/// </summary>
		private void WriteFile(string file, Stream outStream)
		{
			FileStream fs = File.OpenRead(file);
			byte[] buffer = new byte[4096];
			int bytesRead = 0;
			while((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0) {
				outStream.Write(buffer, 0, bytesRead);
			}
			fs.Close();
			outStream.Close();
		}

		/// <summary>
		/// Expects dir to begin with the text of _docRoot. With _docRoot "/srv" and dir "/srv/a/b",
		/// the heading links "/a/" and "/a/b/", and the final relDir becomes the upload form's
		/// action, so posts come back to this directory.
		/// </summary>
		private void ListDirectory(string dir, Stream outStream, string userLang) {
			char[] seps = new char[] {'/', '\\'};
			StringBuilder sbBody = new StringBuilder();
			sbBody.Append( "<!DOCTYPE html>\n" );
			sbBody.Append( "<html lang=\"zh\">\n" );
			sbBody.Append( "<head>\n" );
			sbBody.Append( "<meta charset=\"utf-8\" />\n" );
			sbBody.Append( "<title>SimpleHTTPServer</title>\n" );
			sbBody.Append( "<style>\n" );
			sbBody.Append( "body { font-family: 'Courier New', Courier, monospace; }\n" );
			sbBody.Append( "h2 { font-size: 20px; }\n" );
			sbBody.Append( "li { font-size: 16px; }\n" );
			sbBody.Append( "li span { position: absolute; right: 10px; }\n" );
			sbBody.Append( "</style>\n" );
			sbBody.Append( "</head>\n" );
			sbBody.Append( "<body>\n" );

			sbBody.Append( "<h2>" );
			sbBody.Append( "<a href=\"/\">[HOME]/</a>");
			string relDir = dir.Substring(_docRoot.Length);
			string[] dirs = relDir.Split(seps);
			relDir = "/";
			for(int i = 0; i < dirs.Length; ++i) {
				if(dirs[i].Length == 0) continue;
				relDir += dirs[i]+ "/";
				sbBody.Append( "<a href=\"" );
				sbBody.Append( relDir );
				sbBody.Append( "\">" );
				sbBody.Append( dirs[i] );
				sbBody.Append( "/</a>");
			}
			sbBody.Append( "</h2>\n" );

			sbBody.Append( "<br />\n" );
			sbBody.Append( "<form id=\"upload-form\" action=\"" );
			sbBody.Append( relDir );
			sbBody.Append( "\" method=\"post\" enctype=\"multipart/form-data\" >\n" );
			sbBody.Append( "<input type=\"file\" id=\"file\" name=\"file\" />\n");
			sbBody.Append( "<input type=\"submit\" value=\"" );
			sbBody.Append( userLang == "zh" ? "上传" : "Upload" );
			sbBody.Append( "\" />\n" );
			sbBody.Append( "</form>\n" );

			sbBody.Append( "<hr />\n" );

			sbBody.Append( "<ul>\n") ;
			string[] dirs1 = Directory.GetDirectories(dir);
			Array.Sort(dirs1);
			for (int i = 0; i < dirs1.Length; ++i)
			{
				// Uses the last path segment; when the path ends in a separator, the one before
				// it, so "x/y/" gives "y".
				int lastSepIdx = dirs1[i].LastIndexOfAny(seps) + 1;
				string dirName = null;
				if (lastSepIdx != dirs1[i].Length)
				{
					dirName = dirs1[i].Substring(lastSepIdx);
				}
				else
				{
					lastSepIdx = dirs1[i].LastIndexOfAny(seps, dirs1[i].Length - 2) + 1;
					dirName = dirs1[i].Substring(lastSepIdx, dirs1[i].Length - 1 - lastSepIdx);
				}
				// Files continue the count after the directories (dirs1.Length + i), so the
				// stripes run unbroken across both lists.
				if (i % 2 == 0)
				{
					sbBody.Append("<li style=\"background: #eeeeee;\">");
				}
				else
				{
					sbBody.Append("<li>");
				}
				sbBody.Append("<a href=\"");
				sbBody.Append(SecurityElement.Escape(dirName));
				sbBody.Append("/\">");
				sbBody.Append(SecurityElement.Escape(dirName));
				sbBody.Append("/</a>");
				sbBody.Append("<span>");
				sbBody.Append(Directory.GetLastWriteTime(dirs1[i]).ToString("yyyy-MM-dd HH:mm:ss"));
				sbBody.Append("</span>");
				sbBody.Append("</li>\n");
			}

			string[] files = Directory.GetFiles(dir);
			Array.Sort(files);
			for(int i = 0; i < files.Length; ++i) {
				FileInfo fi = new FileInfo(files[i]);
				if ((dirs1.Length + i) % 2 == 0) {
					sbBody.Append("<li style=\"background: #eeeeee;\">");
				} else {
					sbBody.Append("<li>");
				}
				sbBody.Append( "<a href=\"" );
				sbBody.Append( SecurityElement.Escape(fi.Name) );
				sbBody.Append( "\">" );
				sbBody.Append( SecurityElement.Escape(fi.Name) );
				sbBody.Append( "</a>" );
				sbBody.Append( "<span>" );
				sbBody.Append(GetBytesReadable (fi.Length)); // File Size
				sbBody.Append( " &nbsp;&nbsp; " );
				sbBody.Append( fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") ); // Modified Time
				sbBody.Append( "</span>" );
				sbBody.Append( "</li>\n" );
			}
			sbBody.Append( "</ul>\n" );

			sbBody.Append( "</body>\n" );
			sbBody.Append( "</html>\n" );

			StreamWriter writer = new StreamWriter (outStream);
			writer.Write (sbBody.ToString());
			writer.Close();
		}


		/// <summary>
		/// Picks the largest unit the absolute size reaches, shifts ten bits less than that unit,
		/// then divides by 1024 for up to three decimals: 3,145,728 is MB, shifted to 3072, giving
		/// "3 MB"; 1536 gives "1.5 KB"; under 1024 the raw count is printed.
		/// </summary>
		private string GetBytesReadable(long i) {
			// Get absolute value
			long absolute_i = (i < 0 ? -i : i);
			// Determine the suffix and readable value
			string suffix;
			double readable;
			if (absolute_i >= 0x1000000000000000) {
				suffix = "EB";
				readable = (i >> 50); 
				}
			else if (absolute_i >= 0x4000000000000) {
				suffix = "PB";
				readable = (i >> 40); 
				}
			else if (absolute_i >= 0x10000000000) {
				suffix = "TB";
				readable = (i >> 30);
				}
			else if (absolute_i >= 0x40000000) {
				suffix = "GB";
				readable = (i >> 20);
				} 
			else if (absolute_i >= 0x100000) {
				suffix = "MB";
				readable = (i >> 10);
				}
			else if (absolute_i >= 0x400) {
				suffix = "KB";
				readable = i;
				}
			else {
				return i + "&nbsp;"+ " B";
			}
			readable = (readable / 1024);
			return readable.ToString ("0.### ") + suffix;
		}
	}
}
