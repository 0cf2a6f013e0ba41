/*
 * Drives a serial bootloader with byte-level commands. SyncBootloader handshakes first; then, for
 * each page, SendAddress sets a word address and ProgramPage sends the 256-byte frame. Each
 * command waits for a 0x14 reply and then a 0x10 reply. When a reply fails, it flushes the port
 * and resends, up to a fixed number of tries. curr_page and page_count record progress for the
 * Program methods here and in subclasses.
 */
using System;
using System.Threading;

namespace JallaLin
{
    public class AvrProg
	{
		
		/// <summary>
		/// Syncs once, then sends each page at word address i*128, since 128 words are 256 bytes.
		/// Stops with false at the first address or page the device refuses. The checksums
		/// collected here are not sent.
		/// </summary>
		public bool Program( AvrImage avrImg , Serial com , char target )
		{
			if( !SyncBootloader( com ) )
			    return false;
			
			Hex[] checksums = new Hex[ avrImg.PageCount ];
			
			page_count = avrImg.PageCount;
			
			for( int i = 0 ; i < avrImg.PageCount ; i++ )
			{
				curr_page = i;

				if( !SendAddress( com , (ushort)(i*128) ) )
				    return false;
				if( !ProgramPage( com , target , avrImg.GetPaddedPage( i ) ) )
				    return false;
				checksums[ i ] = new Hex( avrImg.GetPageCksum( i ) );
			}
			
			return true;
		}

		/// <summary>
		/// Blocks on one keypress, which is not echoed, so the user can time the device reset
		/// before syncing.
		/// </summary>
		public void PrepResetButton()
		{
			Console.WriteLine();
			Console.WriteLine( "hold reset, hit enter, release reset" );
			
			Console.ReadKey(true);
		}
		
		protected int SYNC_TRIES = 10;
		
		/// <summary>
		/// Each try sends 0x75 0x20, sleeps 500 ms, then checks five replies in order. Any
		/// exception from those checks counts as a failed try, after which the port is flushed.
		/// After SYNC_TRIES (10) failures it returns false.
		/// </summary>
		protected bool SyncBootloader( Serial com )
		{
			for( int i = 0 ; i < SYNC_TRIES ; i++ )
			{
				Console.WriteLine( "sent: 0x75 0x20" );
				
				com.SendByte( (byte)'u' );
				com.SendByte( (byte)' ' );
				
				Thread.Sleep( 500 );
				
				try
				{
					com.ExpectResponse( new Hex( "0x14" ) );
					
					com.ExpectResponse( new Hex( "0x1E" ) );
					com.ExpectResponse( new Hex( "0x97" ) );
					com.ExpectResponse( new Hex[] { new Hex( "0x03" ) , new Hex( "0x05" ) } );
					
					com.ExpectResponse( new Hex( "0x10" ) );
					
					Console.WriteLine( "connection synced" );
					Console.WriteLine();
					
					return true;
				}
				catch { }

				com.Flush();
			}
			
			Console.WriteLine( "cannot sync device" );
			
			return false;
		}
		
		protected int PROG_TRIES = 5;
		
		/// <summary>
		/// Sends 0x55, then the address low byte before the high byte, then 0x20. Address 384
		/// (0x0180) goes out as 0x55 0x80 0x01 0x20. Returns false after PROG_TRIES (5) failed
		/// replies.
		/// </summary>
		protected bool SendAddress( Serial com , ushort addrs )
		{
			Hex addr_hi = new Hex( (byte)(addrs >> 8) );
			Hex addr_lo = new Hex( (byte)(addrs & 0xFF) );
			
			for( int i = 0 ; i < PROG_TRIES ; i++ )
			{
				Console.WriteLine( "sent: " + new Hex( (byte)0x55 ) + " " + addr_lo + " " + addr_hi + " " + new Hex( "0x20" ) );
				
				com.SendByte( 0x55 );
				com.SendByte( addr_lo.GetByte() );
				com.SendByte( addr_hi.GetByte() );
				com.SendByte( 0x20 );
				
				try
				{
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x14" ) );
					
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x10" ) );
			
					return true;
				}
				catch { }

				com.Flush();
			}
			
			return false;
		}
		
		/// <summary>
		/// Frames the page as 0x64, the length high byte then low byte, the target char as a byte,
		/// the data and 0x20; a 256-byte page gives length bytes 0x01 0x00. Longer data is refused
		/// before anything is sent. Each retry resends the whole frame, while the header is logged
		/// once.
		/// </summary>
		protected bool ProgramPage( Serial com , char target , Hex[] data )
		{
			if( data.Length > 256 )
			    return false;
			    
			byte hi_bc = (byte)(data.Length >> 8);
			byte lo_bc = (byte)(data.Length & 0xFF);
			
			Console.WriteLine( "sent: " );
			
			Console.Write( new Hex( (byte)0x64 ).ToString() + " " );
			Console.Write( new Hex( hi_bc ).ToString() + " " );
			Console.Write( new Hex( lo_bc ).ToString() + " " );
			Console.Write( new Hex( target ).ToString() + " " );
			Console.WriteLine();
			
			for( int i = 0 ; i < PROG_TRIES ; i++ )
			{
				com.SendByte( 0x64 );
				com.SendByte( hi_bc );
				com.SendByte( lo_bc );
				com.SendByte( (byte)target );
				
				foreach( Hex hex in data )
				{
					Console.Write( hex.ToString() + " " );
					com.SendByte( hex.GetByte() );
				}
					
				com.SendByte( 0x20 );

				Console.WriteLine();
				
				try
				{					
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x14" ) );
					
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x10" ) );
					
					return true;
				}
				catch { }

				com.Flush();
			}

			return false;			
		}

		/// <summary>
		/// Asks the target for length bytes. After the 0x14 reply it reads them one at a time, and
		/// it returns null once PROG_TRIES attempts have failed.
		/// </summary>
		protected Hex[] DownloadPage( Serial com , char target , ushort length )
		{
			Hex hi_bc = new Hex( (byte)(length >> 8) );
			Hex lo_bc = new Hex( (byte)(length & 0xFF) );
			
			for( int i = 0 ; i < PROG_TRIES ; i++ )
			{
				Console.WriteLine( "sent: " + new Hex( "0x74" ) + " " + hi_bc + " " + lo_bc + " " + new Hex( "0x20" ) );
				
				com.SendByte( 0x74 );
				com.SendByte( hi_bc.GetByte() );
				com.SendByte( lo_bc.GetByte() );
				com.SendByte( (byte)target );
				com.SendByte( 0x20 );
				
				try
				{
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x14" ) );
				
				}
				catch { com.Flush(); continue; }
				
				
				ArrayList<Hex> toks = new ArrayList<Hex>();
				
				Console.WriteLine( "recv: " );
				
				// Counts down a copy of the length, so a retry after a failed trailing 0x10 reads
				// the whole page again.
				for( int left = length ; left > 0 ; left-- )
				{
					com.WaitForResponse(); 
					Hex r_hex = com.NextHex();
					toks.Add( r_hex );
					
					Console.Write( r_hex.ToString() + " " );
				}

				Console.WriteLine();
				
				try
				{
					com.WaitForResponse();
					com.ExpectResponse( new Hex( "0x10" ) );
							
					return toks.ToArray();
				}
				catch { com.Flush(); }
			}
			
			return null;
		}
		
		/// <summary>
		/// Page index and page total, updated per page by the Program methods of this class and its
		/// subclasses.
		/// </summary>
		protected int curr_page = 0x00;

		protected int page_count = 0x00;

	}
}
