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
				string[] ss = translationTable.Split( new char[] { '\n' } );
				foreach( string s in ss )
				{
					string[] sssss = s.ToLowerInvariant().Split( new char[] { ',' } );
					if( sssss.Length == 2 )
					{
						this.sources.Add( sssss[ 0 ].Trim() );
						this.destinations.Add( sssss[ 1 ].Trim() );
					}
				}
			}
		}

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
