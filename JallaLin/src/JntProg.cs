/*
 * Adds two ways to write a JntImage together with a metadata block and per-page checksums: over
 * HTTP through HttpApi, and over the serial bootloader inherited from AvrProg. Both write each
 * padded page first. They then write page count, app id, board id, version, flags and a zero word
 * as big-endian pairs, followed by one checksum byte per page.
 */
using System;

namespace JallaLin
{
    public class JntProg : AvrProg, IJntProg
	{
		/// <summary>
		/// Big-endian: 0x0123 gives { 0x01, 0x23 }; bits above 16 are dropped by the byte cast.
		/// </summary>
		protected byte[] ToBytePair( int number )
		{
			byte hi = (byte)( number >> 8 );
			byte lo = (byte)( number & 0xFF );
			
			byte[] pair = new byte[ 2 ];
			
			pair[ 0 ] = hi;
			pair[ 1 ] = lo;
			
			return pair;
		} 
		
		/// <summary>
		/// Pages go to byte offsets boot_addr + page*256, the six metadata words from +120000 and
		/// the checksums from +120500. The first failed write returns false.
		/// </summary>
		public bool Program( JntImage jntImg , string ip )
		{
			int boot_addr = jntImg.BootAddr;
			
			HttpApi api = new HttpApi( ip , 1 );

			byte[] checksums = new byte[ jntImg.PageCount ]; 

			page_count = jntImg.PageCount;

			for( int pageIndex = 0 ; pageIndex < jntImg.PageCount ; pageIndex++ )
			{
				curr_page = pageIndex;

				Hex[] data = jntImg.GetPaddedPage( pageIndex );
				checksums[ pageIndex ] = jntImg.GetPageCksum( pageIndex );				
				byte[] buffer = Hex.ToByteArray( data );
				
				if( !api.WriteEeprom( (boot_addr + (pageIndex * 256)) , buffer ) )
					return false;
			}
 
 			if( !api.WriteEeprom( (boot_addr + 120000) , ToBytePair( jntImg.PageCount ) ) )
					return false; 
					
			if( !api.WriteEeprom( (boot_addr + 120002) , ToBytePair( jntImg.AppID ) ) )
					return false; 
					
			if( !api.WriteEeprom( (boot_addr + 120004) , ToBytePair( jntImg.PcbID ) ) )
					return false;
					
			if( !api.WriteEeprom( (boot_addr + 120006) , ToBytePair( jntImg.Version ) ) )
					return false;
					
			if( !api.WriteEeprom( (boot_addr + 120008) , ToBytePair( jntImg.Flags ) ) )
					return false;

			if( !api.WriteEeprom( (boot_addr + 120010) , new byte[ 2 ] ) )
					return false;

			if( !api.WriteEeprom( (boot_addr + 120500) , checksums ) )
				return false;

			return true;
		}
		
		/// <summary>
		/// Page addresses here are bootloader word addresses, as in AvrProg.Program.
		/// </summary>
		public bool Program( JntImage jntImg , Serial com , char target )
		{
			if( !SyncBootloader( com ) )
			    return false;			
				
	
			Hex[] checksums = new Hex[ jntImg.PageCount ];
			
			page_count = jntImg.PageCount;
			
			for( int i = 0 ; i < jntImg.PageCount ; i++ )
			{
				curr_page = i;

				SendAddress( com , (ushort)(i*128) );
				ProgramPage( com , target , jntImg.GetPaddedPage( i ) );
				checksums[ i ] = new Hex( jntImg.GetPageCksum( i ) );
			}

			byte[] bytes_PageCount = ToBytePair( jntImg.PageCount );
			byte[] bytes_AppID = ToBytePair( jntImg.AppID );
			byte[] bytes_Version = ToBytePair( jntImg.Version );
			byte[] bytes_PcbID = ToBytePair( jntImg.PcbID );
			byte[] bytes_Flags = ToBytePair( jntImg.Flags );
			
			// The metadata is placed by target: 60000 for 'E', else 60500. It is always sent with
			// target 'E'.
			ushort mem_addrs = (ushort)( target == 'E' ? 60000 : 60500 );

			SendAddress( com , mem_addrs );
			
			// Twelve bytes: six big-endian pairs ending in a zero word.
			ProgramPage( com , 'E' , new Hex[] { new Hex( bytes_PageCount[ 0 ] ) ,
												new Hex( bytes_PageCount[ 1 ] ) ,
												new Hex( bytes_AppID[ 0 ] ) , 
												new Hex( bytes_AppID[ 1 ] ) ,
												new Hex( bytes_PcbID[ 0 ] ) , 
												new Hex( bytes_PcbID[ 1 ] ) ,
												new Hex( bytes_Version[ 0 ] ) , 
												new Hex( bytes_Version[ 1 ] ) ,
												new Hex( bytes_Flags[ 0 ] ) , 
												new Hex( bytes_Flags[ 1 ] ) ,
												new Hex( (byte)0 ) , 
												new Hex( (byte)0 ) } );
												
			// ProgramPage refuses more than 256 bytes, so more than 256 checksums go out in two
			// writes, at mem_addrs+250 and mem_addrs+378; for 'E' that is 60250 and 60378.
			if( checksums.Length > 256 )
			{
				SendAddress( com , (ushort)(mem_addrs+390-140) );
				ProgramPage( com , 'E' , Helper.Subset( checksums , 0 , 256 ) );
				SendAddress( com , (ushort)(mem_addrs+390-12) );
				ProgramPage( com , 'E' , Helper.Subset( checksums , 256 , checksums.Length  ) );
			}
			else
			{
				SendAddress( com , (ushort)(mem_addrs+390-140) );
				ProgramPage( com , 'E' , checksums );
			}
			
			return true;
		}
	}
}
