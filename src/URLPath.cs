/*
 * Holds an ordered list of URL steps plus browser behavior settings. Scripts fill it through the
 * AddURL overloads that carry JScriptFieldDescription attributes, and an internal overload adds
 * steps with custom POST parameters. The public overloads turn a null message or referrer into an
 * empty string. They add nothing, without error, when the URL is null or only whitespace.
 */
namespace QualaTra.ValmeDex
{
	using System;
	using System.Collections.Generic;

	using QuantShare.Scripting;

	public class URLPath
	{
		private List<LineItemDownload_URLScript> paths;
		internal BrowserActions behavior = new BrowserActions();

		internal URLPath()
		{
			this.Paths = new List<LineItemDownload_URLScript>();
			this.behavior = new BrowserActions();
		}

		internal URLPath( BrowserActions behavior )
		{
			this.Paths = new List<LineItemDownload_URLScript>();
			this.behavior = behavior;
		}

		internal URLPath( string url, string progressMessage )
		{
			this.Paths = new List<LineItemDownload_URLScript>();
			this.Paths.Add( new LineItemDownload_URLScript( url, progressMessage, string.Empty, null, null ) );
			this.behavior = new BrowserActions();
		}

		internal List<LineItemDownload_URLScript> Paths { get { return paths; } set { paths = value; } }

		[JScriptFieldDescription( "Add a URL to the current Path", new string[] { "URL", "Message to display" } )]
		public void AddURL( string url, string progressMessage )
		{
			progressMessage = progressMessage ?? string.Empty;

			if( url != null && url.Trim().Length > 0 )
				this.Paths.Add( new LineItemDownload_URLScript( url, progressMessage, string.Empty, null, null ) );
		}

		[JScriptFieldDescription( "Add a URL to the current Path", new string[] { "URL", "Message to display", "Referrer URL" } )]
		public void AddURL( string url, string progressMessage, string referrerURL )
		{
			progressMessage = progressMessage ?? string.Empty;
			referrerURL = referrerURL ?? string.Empty;

			if( url != null && url.Trim().Length > 0 )
				this.Paths.Add( new LineItemDownload_URLScript( url, progressMessage, referrerURL, null, null ) );
		}

		[JScriptFieldDescription( "Add a URL to the current Path using a POST method", new string[] { "URL", "Message to display", "Referrer URL", "List of Fields", "List of Values" } )]
		public void AddURL( string url, string progressMessage, string referrerURL, string[] fields, string[] values )
		{
			progressMessage = progressMessage ?? string.Empty;
			referrerURL = referrerURL ?? string.Empty;

			// A POST step is added only when fields and values are both given and pair up one to
			// one; mismatched lengths drop the whole step.
			if( url != null && url.Trim().Length > 0 && fields != null && values != null && fields.Length == values.Length )
				this.Paths.Add( new LineItemDownload_URLScript( url, progressMessage, referrerURL, fields, values ) );
		}

		internal void AddURL( string url, string progressMessage, string referrerURL, List<UrlParamInfo> parameters )
		{
			// Unlike the public overloads, a null message or referrer is not replaced here; it
			// makes the call add nothing.
			if( url != null && progressMessage != null && referrerURL != null && url.Trim().Length > 0 )
			{
				LineItemDownload_URLScript item = new LineItemDownload_URLScript( url, progressMessage, referrerURL, null, null );
				// Parameters go on through SetCustomPostFields rather than the field and value
				// arrays, which stay null.
				item.SetCustomPostFields( parameters );
				this.Paths.Add( item );
			}
		}

		public override string ToString()
		{
			if( this.Paths.Count == 0 )
				return "No Path...";

			// Only the first step's URL appears in the text; later steps are left out.
			return this.Paths[ 0 ].URL;
		}
	}
}
