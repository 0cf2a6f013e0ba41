/*
 * Wraps an Intel HEX file as a programmable image. The constructor checks that the path exists and
 * parses the file through IntelHex. Every count, page and page checksum is then read from that
 * parsed object. GetPaddedPage builds on GetPage, so callers get 256 entries per page.
 */
using System;

namespace JallaLin
{
    public class AvrImage : IAvrImage
	{
		protected string hexPath;

		protected IntelHex iHex;

		public AvrImage( string hexPath )
		{
			if( !Reader.FileExists( hexPath ) )
                throw new Exception( "cannot open: " + hexPath );

			this.hexPath = hexPath;

			iHex = new IntelHex( this.hexPath );
		}
		
		public override string ToString()
		{
			return hexPath + ":\n " + iHex.PageCount + " pages\n " + iHex.RecordCount + " records\n " + iHex.ByteCount + " bytes";
		}

		public int PageCount
		{
			get { return iHex.PageCount; }
		}

		public int RecordCount
		{
			get { return iHex.RecordCount; }
		}
		
		public Hex[] GetPage( int index )
		{
			return iHex.GetPage( index );
		}
		
		/// <summary>
		/// A short last page is copied and filled with zero bytes up to 256 entries; a full page is
		/// returned as is.
		/// </summary>
		public Hex[] GetPaddedPage( int index )
		{
			Hex[] page = GetPage( index );
			
			if( page.Length == 256 )
				return page;
				
			Hex[] padded = new Hex[ 256 ];
			
			int i = 0;
			
			for( ; i < page.Length; i++ )
				padded[ i ] = page[ i ];
				
			for( ; i < padded.Length; i++ )
				padded[ i ] = new Hex( (byte)0 );
				
			return padded;
		}

		public byte GetPageCksum( int index )
		{
			return iHex.GetPageCksum( index );
		}

	}
}
