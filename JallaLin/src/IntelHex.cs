/*
 * Parses an Intel HEX file into data records and 256-byte pages. The constructor resets the shared
 * base address, parses every line into a Record and keeps only data records. It checks that those
 * records run contiguously from address 0 while summing their byte counts, then streams their
 * bytes into pages in order. The programmers read the pages and a byte-sum checksum per page.
 */
using System;

namespace JallaLin
{
    public class IntelHex : IIntelHex
	{
		#region constructor

		public IntelHex( string file )
		{
			// base_addr is static and an extended address record changes it, so it must be reset
			// before each file; otherwise a second file would start at 0x10000.
			Record.Init();
			
			string[] lines = Reader.ReadLines( file );

			for( int i = 0 ; i < lines.Length ; i++ )
			{
				Record rec = new Record( lines[ i ] );
				if( rec.IsData() ) records.Add( rec );				
			}
			
			int address = 0;
			
			for( int i = 0 ; i < records.Size() ; i++ )
			{
				Record rec = records.Get( i );
				
				// Each data record must start where the previous one ended: with 16-byte records
				// that is 0, 16, 32 and so on. Data after the extended record must therefore
				// continue exactly at 65536.
				if( rec.Addrs != address )
				{
					Console.WriteLine( rec.ToString() );
					throw new Exception( "record address incorrect" );
				}
				
				address += rec.Count;
				bytes += rec.Count;
			}
			
			
			for( int i = 0 ; i < records.Size() ; i++ )
			{
				Record rec = records.Get( i );

				foreach( Hex hex in rec.HexData() )
					FillPages( hex );
			}
		}
		
		/// <summary>
		/// Appends to the last page and opens a new one when that page holds 256 entries. The
		/// recursion goes at most one level, as the new page is empty.
		/// </summary>
		private void FillPages( Hex hex )
		{
			if( pages.Size() == 0 )
				pages.Add( new Page() );
				
			Page page = pages.Get( pages.Size() - 1 );
			
			if( !page.IsFull() )
			{
				page.AddHex( hex );
				return;
			}
			
			pages.Add( new Page() );
			
			FillPages( hex );
		}
		
		#endregion
		
		public int PageCount
		{
			get { return pages.Size(); }
		}
		
		public int RecordCount
		{
			get { return records.Size(); }
		}
		
		public int ByteCount
		{
			get { return bytes; }
		}
		
		public Hex[] GetRecord( int index )
		{
			return records.Get( index ).HexData();
		}
		
		public Hex[] GetPage( int index )
		{
			return pages.Get( index ).HexBlob();
		}

		/// <summary>
		/// Adds the bytes into a byte, so the sum wraps mod 256: 0xF0 and 0x20 give 0x10. The short
		/// last page is summed unpadded, which gives the same result as its zero-padded form.
		/// </summary>
		public byte GetPageCksum( int index )
		{
			Hex[] hexBlob = GetPage( index );
			
			byte cksum = 0x00;
			
			foreach( Hex hex in hexBlob )
				cksum += hex.GetByte();
				
			return cksum;
		}
		
		public override string ToString()
		{
			string str = "";
			
			for( int i = 0 ; i < records.Size() ; i++ )
			{
				Record rec = records.Get( i );
				
				str += rec.ToString() + "\n";
			}
			
			return str;
		}
		
	    private ArrayList<Page> pages = new ArrayList<Page>();
	    
	    class Page
	    {
	    	private int PAGE_SIZE = 256; // bytes
	    	
	    	private ArrayList<Hex> data = new ArrayList<Hex>();
	    	
	    	public Page()
	    	{
	    		
	    	}
	    	
	    	public bool IsFull()
	    	{
	    		return data.Size() >= PAGE_SIZE;
	    	}
	    	
	    	public void AddHex( Hex hex )
	    	{
	    		if( IsFull() )
	    			throw new Exception( "Page.blob is full" );
	    			
	    		data.Add( hex );
	    	}
	    	
	    	public Hex[] HexBlob()
	    	{
	    		return data.ToArray();
	    	}
	    }
	    
	    #region class Record

		/// <summary>
		/// Parses one record line and computes its absolute address from the static base.
		/// </summary>
		private class Record
		{
			public static int base_addr = 0x00;
			
			private int addr32;
			
			private string record;
			
			private byte count;
			
			private ushort addrs;
			
			private byte type;
			
			private Hex[] data;
			
			private byte checksum;
			
			public static void Init()
			{
				base_addr = 0x00;
			}		
			
			public int Count
			{
				get { return count; }
			}
			
			public int Addrs
			{
				get { return addr32; }
			}
			
			public bool IsData()
			{
				return type == 0x00;
			}
			
			public Record( string record )
			{
				if( record[0] != ':' )
					throw new Exception( "no start colon: " + record );
					
				// A record with no data needs 11 chars: the colon, count 2, address 4, type 2 and
				// checksum 2.
				if( record.Length < 11 )
					throw new Exception( "record too short: " + record );
					
				this.record = record;
					
				record = record.Substring(1);

				count = Binary.HexPairToByte( record.Substring(0,2) );
				record = record.Substring(2);
				
				ushort addrs_hi = Binary.HexPairToByte( record.Substring(0,2) );
				record = record.Substring(2);
				ushort addrs_lo = Binary.HexPairToByte( record.Substring(0,2) );
				record = record.Substring(2);
				
				addrs = (ushort)( (addrs_hi << 8) | addrs_lo );
				
				addr32 = base_addr + addrs;

				type = Binary.HexPairToByte( record.Substring(0,2) );
				record = record.Substring(2);
				
				data = new Hex[ count ];
				
				for( int i = 0 ; i < count ; i++ )
				{
					Hex hex = new Hex( record.Substring(0,2) );
					record = record.Substring(2);
					
					data[ i ] = hex;
				}
					
				checksum = Binary.HexPairToByte( record.Substring(0,2) );
				record = record.Substring(2);
				
				// Types 0x00 and 0x01 are accepted as they are. Type 0x02 is accepted only with
				// segment 0x1000, which times 16 sets the base to 0x10000. Any other type throws.
				if( type == 0x00 )
				    return;
				    
				if( type == 0x01 )
					return;
					
				if( type == 0x02 ) // extended address
				{
					if( data.Length != 2 || data[ 0 ].GetByte() != 0x10 || data[ 1 ].GetByte() != 0x00 )
						throw new Exception( "expected record 0x1000: " + this.record );
					
					base_addr = (1 << 16);
					
					return;
				}

				throw new Exception( "unsupported record type: " + this.record );
			}
			
			public Hex[] HexData()
			{
				return data;
			}
			
			private string RecData()
			{
				string str = "";

				for( int i = 0 ; i < data.Length ; i++ )
				{
					Hex hex = data[ i ];
					str += hex.ToString() + " ";
				}

				return str;
			}
			
			private string RecType()
			{
				string str = "";
				
				if( type == 0x00 ) str += "data ";
				if( type == 0x01 ) str += "end ";
					
				str += "[" + type + "]";
				
				return str;
			}

			public override string ToString()
			{
				return record + 
					"\ncount: " + count + " bytes" + 
					"\naddrs: " + addr32 + 
					"\ntype:  " + RecType() + 
					"\ndata:  " + RecData() + 
					"\ncsum:  " + checksum;
			}

		}
		
		#endregion

	    private ArrayList<Record> records = new ArrayList<Record>();

	    private int bytes = 0;
	}
}
