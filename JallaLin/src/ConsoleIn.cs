/*
 * Provides cross-thread progress bar updates and a blocking line reader for console prompts. When
 * called off the UI thread, the progress bar helpers call themselves back through Control.Invoke,
 * so the Value or Maximum assignment runs on the bar's own thread.
 */
using System;
using System.Windows.Forms;

namespace JallaLin
{
	public partial class ConsoleIn
	{

	    public delegate void UpdateProgressBarDelegate(
	        System.Windows.Forms.ProgressBar pbar, int value);
	
	    public static void UpdateProgressBar(
	        System.Windows.Forms.ProgressBar pbar, int value)
	    {
	        if (pbar.InvokeRequired)
	        {
	            pbar.Invoke(new UpdateProgressBarDelegate(
	                UpdateProgressBar), new object[] { pbar, value });
	        }
	        else
	        {
	            pbar.Value = value;
	        }
	    }


	    public delegate void SetMaximumDelegate(
	        System.Windows.Forms.ProgressBar pbar, int value);
	
	    public static void SetMaximumValue(
	        System.Windows.Forms.ProgressBar pbar, int value)
	    {
	        if (pbar.InvokeRequired)
	        {
	            pbar.Invoke(new SetMaximumDelegate(
	                SetMaximumValue), new object[] { pbar, value });
	        }
	        else
	        {
	            pbar.Maximum = value;
	        }
	    }


		/// <summary>
		/// Skips empty lines and returns null only when input ends.
		/// </summary>
		public static string GetStringInput()
		{
        	string input = null;

       	 	while( ( input = Console.ReadLine() ) != null )
            {
                if( input.Length > 0 )
                {
                    break;
                }
            }
          
            return input; 
		}            
    }
}
