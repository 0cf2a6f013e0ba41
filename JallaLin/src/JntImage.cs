/*
 * Extends the AVR image with application metadata: app id, board id, packed version, flags and
 * boot address. One constructor takes these directly; the other reads them from a parameter file
 * through Config, where app, pcb and ver are required and flg and addr are optional. Both reject
 * an image above 467 pages once the base class has parsed the hex.
 */
using System;

namespace JallaLin
{
    public class JntImage : AvrImage, IJntImage
	{
		private ushort app_id;
	
		private int boot_addr = 0;
		
		private ushort pcb_id;
		
		private ushort vernum;
		
		private ushort flags = 0;

		public ushort AppID
		{
			get { return app_id; }
		}
		
		public ushort PcbID
		{
			get { return pcb_id; }
		}
		
		public ushort Version
		{
			get { return vernum; }
		}
		
		public ushort Flags
		{
			get { return flags; }
		}
		
		public int BootAddr
		{
			get { return boot_addr; }
		}



		public JntImage( string hexPath , ushort app_id , ushort pcb_id , ushort vernum , ushort flgs , int addr ) : base( hexPath )
		{
			CheckImage();
			
			this.app_id = app_id;
			this.pcb_id = pcb_id;
			this.vernum = vernum;
			flags = flgs;
			boot_addr = addr;
			
			if( PageCount > 468 )
				throw new Exception( "JntImage exceeds 120,000 bytes" );
		}

		public JntImage( string hexPath , string paramPath ) : base( hexPath )
		{
			CheckImage();
			
			if( !Reader.FileExists( paramPath ) )
                throw new Exception( "cannot open: " + paramPath );

			Config config = new Config( paramPath );
			
			// Config lowercases file keys, so these lookups match any case in the file; a missing
			// required key throws from GetStr.
			app_id = (ushort)Int32.Parse( config.GetStr( "app" ) );
			pcb_id = (ushort)Int32.Parse( config.GetStr( "pcb" ) );
			vernum = VersionNum( config.GetStr( "ver" ) );
			
			if( config.Has( "flg" ) )
				flags = FlagsNum( config.GetStr( "flg" ) );

			if( config.Has( "addr" ) )
				boot_addr = config.GetInt( "addr" );
		}
		
		public override string ToString()
		{
			return "app:" +
				"\n  id:  " + app_id + 
				"\n  pcb: " + pcb_id + 
				"\n  ver: " + VersionStr( vernum ) + " [" + vernum + "]" +
				"\n" +
				System.IO.Path.GetFileName( hexPath ) + ":" + 
				"\n  pages: " + iHex.PageCount +
				"\n  lines: " + iHex.RecordCount +  
				"\n  bytes: " + iHex.ByteCount +
				"\n  boot:  " + BootAddr;
		}
		
		private void CheckImage()
		{
			if( PageCount > 467 ) // 467 * 256 = 119,552
				throw new Exception( "image exceeds 119808 bytes!" );
		}
		
		/// <summary>
		/// Packs the major number into the high byte and the minor and revision into one nibble
		/// each: "1.2.3" gives 0x0123, which is 291. Fewer than three parts throws.
		/// </summary>
		private ushort VersionNum( string ver )
		{
			string[] num = ver.Split( '.' );
		
			int maj = Int32.Parse( num[0] );
			int min = Int32.Parse( num[1] );
			int rev = Int32.Parse( num[2] );
			
			if( maj > 0xFF || min > 9 || rev > 9 )
				throw new Exception( "incorrect version: " + ver );
				
			return (ushort)( (maj << 8) | (min << 4) | (rev) );
		}

		/// <summary>
		/// Reverses VersionNum and rejects nibbles above 9: 0x0123 gives "1.2.3".
		/// </summary>
		private string VersionStr( ushort ver )
		{
		    int maj = (ver >> 8) & 0xFF;
		    
		    int min = (ver >> 4) & 0x0F;
		    
		    int rev = ver & 0x0F;
		    
		    if( min > 9 || rev > 9 )
		    	throw new Exception( "incorrect version: " + maj + "." + min + "." + rev );
		    
			return maj + "." + min + "." + rev;
		}
		
		/// <summary>
		/// Reads the flags as a 16-bit hex word, with or without "0x"; "0x0003" gives 3.
		/// </summary>
		private ushort FlagsNum( string flg )
		{
			return (ushort)Binary.HexToInt( flg );
		}
		
	}
}
