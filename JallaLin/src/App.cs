/*
 * Defines an App class holding only a static DELAY of 500.
 */
namespace JallaLin
{
	public class App
	{
		public App()
		{
		}

		static int DELAY = 500;
	}
}
