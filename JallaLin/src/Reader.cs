/*
 * Wraps File calls to read all of a file's bytes and to test whether a path exists.
 */
using System.IO;

namespace JallaLin
{
	public partial class Reader
	{
		public static byte[] ReadBytes( string file )
		{
			return File.ReadAllBytes( file );
		}
		
		public static bool FileExists( string path )
		{
			return File.Exists( path );
		}
	}
}
