/*
 * Parses lines of the form source,destination into two parallel lower-cased lists and maps symbols
 * through them.
 */
namespace QualaTra.ValmeDex
{
	using System;
	using System.Collections.Generic;

	public class TemporaryTranslationTable
	{
		public List<string> sources = new List<string>();
		public List<string> destinations = new List<string>();

		public TemporaryTranslationTable( string translationTable )
		{
			if( translationTable != null )
			{
				string[] lines = translationTable.Split( new char[] { '\n' } );
				foreach( string line in lines )
				{
					string[] pair = line.ToLowerInvariant().Split( new char[] { ',' } );
					if( pair.Length == 2 )
					{
						this.sources.Add( pair[ 0 ].Trim() );
						this.destinations.Add( pair[ 1 ].Trim() );
					}
				}
			}
		}

		/// <summary>
		/// Matches case-insensitively after trimming and returns the lower-cased destination, so
		/// the line "ABC, XYZ" turns " abc " into "xyz"; unmatched symbols come back unchanged.
		/// </summary>
		public string GetTranslatedSymbol( string symbol )
		{
			string s = symbol.ToLowerInvariant().Trim();
			int i = this.sources.IndexOf( s );
			if( i >= 0 )
				return this.destinations[ i ];
			return symbol;
		}
	}
}
