/*
 * Programs a JntImage through SerialApi EEPROM writes on a port, after sending a wake line. Each
 * padded page goes out as four 64-byte writes, followed by the metadata words and then the page
 * checksums in 64-byte blocks. A shared write delay grows on failures and shrinks after each page.
 * Setting program to false skips the page writes, and force zeroes a second metadata area first.
 */
using System;
using System.Threading;

namespace JallaLin
{
    public class SerProg : JntProg, ISerProg
	{
		
		public bool program = true;
		public bool force = false;
		
		public bool Program( JntImage jntImg , Serial com )
		{
			
			SerialApi api = new SerialApi();
			
			com.SendString( "!wake\r\n");
			Console.WriteLine( "sent: !wake\\r\\n" );
			Thread.Sleep( 100 );

			byte[] checksums = new byte[ jntImg.PageCount ]; 
			
			int wr_sleep_ms = 250;
			
			page_count = jntImg.PageCount;
			
			for( int pageIndex = 0 ; pageIndex < jntImg.PageCount ; pageIndex++ )
			{
				curr_page = pageIndex;

				Hex[] data = jntImg.GetPaddedPage( pageIndex );

				int quadbytes = 64;
				
				for( int quad = 0 ; quad < 4 ; quad++ )
				{
					int offset = quadbytes * quad;
					
					// Page 2, quarter 3 writes at BootAddr + 512 + 192 = BootAddr + 704.
					int wr_addr = (pageIndex*256) + offset + jntImg.BootAddr;
					
					byte pg_quad_cks = 0x00;
					
					byte[] buffer = new byte[ quadbytes ];
					
					for( int quad_pgindex = 0 ; quad_pgindex < quadbytes ; quad_pgindex++ )
					{
						Hex hex = data[ offset + quad_pgindex ];
						buffer[ quad_pgindex ] = hex.GetByte();
						pg_quad_cks += hex.GetByte();
					}
					
					if( program )
					{
					// Each failure adds 10 ms to the delay for this write and later ones. Starting
					// from 250 on the first page, that allows at most 75 retries before the delay
					// reaches 1000 and the method returns false.
					while( !api.WriteEeprom( com , wr_addr , buffer , wr_sleep_ms ) )
						{
							Console.WriteLine( "RETRY|" + wr_addr );
							
							if( wr_sleep_ms >= 1000 )
							{
								return false;
							}
							else
							{
								wr_sleep_ms += 10;
								continue;
							}
						}
					}
				}
				
				// Shaving 1 ms off per programmed page lets the delay drift back down after
				// retries.
				if( program )
				  wr_sleep_ms -= 1;
				
				checksums[ pageIndex ] = jntImg.GetPageCksum( pageIndex );
			}
			
			byte[] bytes_PageCount = ToBytePair( jntImg.PageCount );
			byte[] bytes_AppID = ToBytePair( jntImg.AppID );
			byte[] bytes_Version = ToBytePair( jntImg.Version );
			byte[] bytes_PcbID = ToBytePair( jntImg.PcbID );
			byte[] bytes_Flags = ToBytePair( jntImg.Flags );
			
			byte[] null_2bytes = ToBytePair( 0 );
			
			// Metadata writes use a fixed 500 ms delay and are not retried.
			wr_sleep_ms = 500;
			
			if( force )
			{
				if( !api.WriteEeprom( com , 121000 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
						
				if( !api.WriteEeprom( com , 121002 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
						
				if( !api.WriteEeprom( com , 121004 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
	
				if( !api.WriteEeprom( com , 121006 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
						
				if( !api.WriteEeprom( com , 121008 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
						
				if( !api.WriteEeprom( com , 121010 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
						return false;
			}
			
			// The order here is page count, app id, version, board id, flags and a zero word, at
			// BootAddr + 120000 upward in steps of 2.
			if( !api.WriteEeprom( com , 120000 + jntImg.BootAddr , bytes_PageCount , wr_sleep_ms ) )
					return false;
			
			if( !api.WriteEeprom( com , 120002 + jntImg.BootAddr , bytes_AppID , wr_sleep_ms ) )
					return false;
					
			if( !api.WriteEeprom( com , 120004 + jntImg.BootAddr , bytes_Version , wr_sleep_ms ) )
					return false;
					
			if( !api.WriteEeprom( com , 120006 + jntImg.BootAddr , bytes_PcbID , wr_sleep_ms ) )
					return false;
					
			if( !api.WriteEeprom( com , 120008 + jntImg.BootAddr , bytes_Flags , wr_sleep_ms ) )
					return false;

			if( !api.WriteEeprom( com , 120010 + jntImg.BootAddr , null_2bytes , wr_sleep_ms ) )
					return false;

			int block_index = 0;
			
			// Takes up to 64 checksums at a time: 150 pages give blocks of 64, 64 and 22 at
			// 120500, 120564 and 120628 past BootAddr. An empty image writes no blocks.
			while( checksums.Length > 0 )
			{
				byte[] block = Helper.Subset( checksums , 0 , checksums.Length );
				if( checksums.Length > 64 ) { block = Helper.Subset( block , 0 , 64 ); }

				checksums = Helper.Subset( checksums , block.Length , checksums.Length );
				
				if( !api.WriteEeprom( com , 120500 + (block_index*64) + jntImg.BootAddr , block , wr_sleep_ms ) )
						return false;

				if( block.Length == 64 ) block_index++;	
				
			}
			
			return true;
		}		
	}
}
