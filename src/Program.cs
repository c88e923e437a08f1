using System;
using System.Threading;
using System.Windows.Forms;

namespace LiquidNotify
{
	/// <summary>
	/// Starts Liquid Notify; only one instance runs at a time.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			bool createdNew;
			// Owned by this thread until Form1.SaveSettings releases and closes it on exit
			Mutex mutex = new Mutex(true, "LiquidNotify", out createdNew);
			if (!createdNew)
			{
				// Another instance is running
				mutex.Close();
				return;
			}

			Form1.lnMutex = mutex;
			Application.Run(new Form1());
		}
	}
}
