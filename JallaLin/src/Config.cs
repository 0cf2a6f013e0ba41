/*
 * Loads a file of "key | value" lines into a dictionary, with a parallel key list that fixes the
 * order used by ToString and SaveAs. Lines go through Helper.FilterComments first, and a value of
 * "?" is asked for on the console while loading. The typed getters all go through GetStr. The
 * Ensure methods reprompt until the stored value is valid, then write it back with Set.
 */
using System;
using System.Collections.Generic;

namespace JallaLin
{
	public class Config
	{
		private string path;

		/// <summary>
		/// keys lists only the keys that had a value, in insertion order; bare keys live in map
		/// alone.
		/// </summary>
		Dictionary<string,string> map = new Dictionary<string, string>(); 
        
        ArrayList<string> keys = new ArrayList<string>();
    
		
		public Config() 
		{ 
		
		}
		
        
        public Config( string path ) 
        {
     		this.path = path;
          	   	 
     		string[] lines = Reader.ReadLines( path );
     		
     		lines = Helper.FilterComments( lines );
     		
     		for( int i = 0 ; i < lines.Length ; i++ )
     		{
     			string str = lines[ i ];
     			
     			String key, val;
     			
     			// A line without '|' becomes a key with a null value, so Has is true for it, but
     			// ToString and SaveAs skip it.
     			if( str.IndexOf( '|' ) == -1 )
     			{
     				key = str.ToLower().Trim();
     				map.Add( key , null );
     			}
     			else
     			{
     				// Keys read from the file are lowercased and trimmed. Only the text between
     				// the first and second '|' becomes the value. A repeated key makes
     				// Dictionary.Add throw.
     				key = str.Split( '|' )[0].ToLower().Trim();
     				val = str.Split( '|' )[1].Trim();
     				
     				if( val.Equals( "?" ) )
                    {
                        Console.Write( key + ": " );
                        val = ConsoleIn.GetStringInput();
                    }

     				map.Add( key , val );
                    keys.Add( key );
     			}
     		}
                 
        }
        
		public override string ToString()
		{
			string config_str = "loaded " + path + "\n\n";
			
			for( int i = 0 ; i < keys.Size() ; i++ )
			{
				string key = keys.ToArray()[ i ];
				string val = map[ key ];
				
				if( val == null )
				{
					val = "[none]";
				}
				
				if( i != 0 )
				{
					config_str += "\n";
				}
				
				config_str += "  " + key + "\t= " + val;
			}
			
			return config_str;
		}
    
    	/// <summary>
    	/// Writes "key | value" lines in key-list order, so bare keys from the loaded file are not
    	/// saved.
    	/// </summary>
    	public void SaveAs( string path )
    	{
    		string[] lines = new string[ keys.Size() ];
    		for( int i = 0 ; i < lines.Length ; i++ )
    		{
    			string key = keys.Get( i );
    			string val = map[ key ];
    			
    			lines[ i ] = key + " | " + val;
    		}
    	
    		Writer.WriteLines( lines , path );
    	}
    	
    	
	
		/// <summary>
		/// Removing before adding moves an existing key to the end of the order; keys set here are
		/// not lowercased.
		/// </summary>
		public void Set( string key , string val )
		{
			if( Has( key ) )
			{
				map.Remove( key );
				keys.Remove( key );
			}
			
			map.Add( key , val );
			keys.Add( key );
		}
		
		public bool Has( string key )
		{
			return map.ContainsKey( key );
		}
		
        public string GetStr( string key ) 
        { 
        	if( !Has( key ) )
        		throw new Exception( "no config for: " + key );
        
        	return map[ key ]; 
        }
        
    	public int GetInt( string key )
    	{
    		return Int32.Parse( GetStr( key ) );
    	}
        
        public string[] GetStrArray( string key , char separator )
        {
        	string val = GetStr( key );
        	
        	string[] toks = val.Split( separator );
        	
        	for( int i = 0 ; i < toks.Length ; i++ )
        		toks[ i ] = toks[ i ].Trim();
        		
        	return toks;
        }
        
        public int[] GetIntArray( string key , char separator )
        {
        	string val = GetStr( key );
        	
        	string[] toks = val.Split( separator );
        	
        	int[] ints = new int[ toks.Length ];
        	
        	for( int i = 0 ; i < toks.Length ; i++ )
        	{
        		toks[ i ] = toks[ i ].Trim();
        		ints[ i ] = Int32.Parse( toks[ i ] );
        	}
        	
        	return ints;
        }
        
        
        /// <summary>
        /// Compares against set case-sensitively and reprompts until a member is entered, then
        /// stores it.
        /// </summary>
        public string EnsureStr( string key , string[] set )
        {
        	string prompt = GetStr( key );
        	
        	while( true )
        	{
        		foreach( string check in set )
        		{
        			if( check.Equals( prompt ) )
        			{
        				Set( key , prompt );
        				return prompt;
        			}
        		}
        
        		
                Console.Write( key + ": " );
                prompt = ConsoleIn.GetStringInput();
        	}
        }
        
        /// <summary>
        /// Int32.Parse accepts surrounding spaces and a sign, so " 007" is stored back as "7".
        /// </summary>
        public int EnsureInt( string key )
        {
        	string prompt = GetStr( key );

        	while( true )
        	{
        		int check;
        		
        		try
        		{
        			check = Int32.Parse( prompt );
        			Set( key , "" + check );
        			return check;
        		}
        		catch { }
        		
        		
                Console.Write( key + ": " );
                prompt = ConsoleIn.GetStringInput();
        	}
        	
        }
        
        
	}
}
