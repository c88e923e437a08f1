/*
 * Test support: Ui points the user data folder at a fresh temporary directory and resets Form1's
 * static lists and settings. It also reaches private members by reflection and drives the modal
 * settings dialog from a timer. Feed is a small HTTP server on loopback that each test installs as
 * the default web proxy, so the form's downloads reach it whatever URL they ask for. A test builds
 * XML with CalendarXml and FeedEvent, hands it to a Feed, and reads back the If-None-Match values
 * the Feed recorded. Tests run one at a time because they share these statics and the proxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LiquidNotify;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Reaches Form1 as the program joins it: its private handlers and controls by reflection.
static class Ui
{
	/// <summary>
	/// Covers static as well as instance members, so Call can reach Program.Main and Form1's
	/// private handlers alike.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	// Nothing listens there, so a download fails at once
	public static readonly IWebProxy ClosedProxy = new WebProxy("http://127.0.0.1:9");

	/// <summary>
	/// A static constructor runs before any Ui member is first used, so the variables are set
	/// before DataFile or NewForm read the data path.
	/// </summary>
	static Ui()
	{
		// A temporary data folder, never the user's; feeds only through a loopback proxy
		string home = Path.Combine(Path.GetTempPath(), "liquidnotify-tests-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("HOME", home);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
		// Until a Feed replaces it, every request made through the default proxy fails.
		WebRequest.DefaultWebProxy = ClosedProxy;
	}

	public static string DataFile(string name)
	{
		return Application.UserAppDataPath + "\\" + name;
	}

	// Starts as with no caches and default settings
	public static Form1 NewForm()
	{
		// File.Delete does not treat a missing file as an error, so the first test also starts
		// clean.
		foreach (string name in new[] { "events.dat", "settings.dat", "calendar.xml" })
			File.Delete(DataFile(name));
		// Form1 keeps these statics across instances, so they are reset before the constructor
		// reads them.
		Form1.LiquidEvents = new ArrayList();
		Form1.AutoNotifyStrings = new ArrayList();
		Form1.LiquidSettings = new LiquidSettingsClass();
		Form1.lnMutex = null;
		return new Form1();
	}

	public static LiquidEvent Event(int id, DateTime date, string name = "Event", string description = "", string shortTitle = "Short", string type = "Show")
	{
		// The date text given to the constructor is overwritten by Date, so only the date argument
		// counts.
		LiquidEvent e = new LiquidEvent(name, "2000-1-1 9:00:00", description, shortTitle, type, id.ToString());
		e.Date = date;
		return e;
	}

	public static object Call(object target, string method, params object[] args)
	{
		Type type = target as Type ?? target.GetType();
		try
		{
			// A Type as target means a static method, invoked with a null instance; a name that
			// matches no method makes GetMethod return null and the call fail with
			// NullReferenceException.
			return type.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
		}
		catch (TargetInvocationException e)
		{
			// Rethrowing the inner exception lets Assert.Throws see the handler's own exception
			// type instead of TargetInvocationException.
			throw e.InnerException;
		}
	}

	public static T Get<T>(object target, string field)
	{
		// GetField looks only at the object's own runtime type, which is where Form1's control
		// fields are declared.
		return (T)target.GetType().GetField(field, Any).GetValue(target);
	}

	// Shows the events of a day, as choosing it on the calendar does
	public static void ChooseDay(Form1 form, DateTime day)
	{
		// SetDate raises the calendar's change event, so the form's handler runs at once on this
		// thread.
		Get<MonthCalendar>(form, "monthCalendar").SetDate(day.Date);
	}

	public static bool PumpUntil(Func<bool> done, int seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		// DoEvents lets timers and worker completion callbacks run on this thread; done is checked
		// once more after the deadline, so a condition met during the last sleep still counts.
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return done();
	}

	// Opens the settings dialog from Form1's button, lets edit change it, then closes it
	public static void WithSettings(Form1 form, Action<frmSettings> edit)
	{
		// A Windows Forms timer ticks on the message loop that ShowDialog keeps pumping, so it can
		// reach the dialog while btnSettings_Click is still blocked; it is stopped before edit so
		// edit runs only once.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
		timer.Tick += delegate
		{
			frmSettings dialog = Application.OpenForms.OfType<frmSettings>().FirstOrDefault(f => f.Visible);
			if (dialog != null)
			{
				timer.Stop();
				edit(dialog);
			}
		};
		timer.Start();
		// Returns only after the dialog has closed.
		Call(form, "btnSettings_Click", form, EventArgs.Empty);
		timer.Dispose();
	}

	public static string CalendarXml(params string[] events)
	{
		// Event fragments are joined as they are, with no escaping.
		return "<?xml version=\"1.0\"?><calendar>" + string.Concat(events) + "</calendar>";
	}

	// One event in its own month and day; the feed's times are UTC+9
	public static string FeedEvent(int id, DateTime utc, string title, string shortTitle, string type = "Show", string description = "")
	{
		// With the +9 shift, 20:00 UTC becomes 05:00 of the next day, so the day, month and even
		// year attributes can differ from the UTC date.
		DateTime t = utc.AddHours(9);
		return string.Format("<month num=\"{0}\" year=\"{1}\"><day num=\"{2}\"><event hour=\"{3}\" minute=\"{4}\">"
			+ "<type>{5}</type><title>{6}</title><short-title>{7}</short-title><description>{8}</description><event-id>{9}</event-id>"
			+ "</event></day></month>", t.Month, t.Year, t.Day, t.Hour, t.Minute, type, title, shortTitle, description, id);
	}
}

// The calendar feed on 127.0.0.1, reached as the proxy: answers 304 when If-None-Match is its ETag
sealed class Feed : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port, read back below from LocalEndpoint.
	/// </summary>
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	public readonly string Body;
	/// <summary>
	/// A quoted GUID, new for each Feed, so a tag stored from an earlier feed never matches.
	/// </summary>
	public readonly string ETag = "\"" + Guid.NewGuid() + "\"";
	public readonly List<string> IfNoneMatch = new List<string>();

	public Feed(string body)
	{
		Body = body;
		listener.Start();
		// Every request made through the default proxy now arrives here; the request line is not
		// read, so every request gets the same body.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		// A background thread, so a blocked accept does not keep the test process alive.
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			// Dispose stops the listener, which ends the blocking accept with a SocketException
			// and ends this loop.
			try { client = listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			using (client)
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream);
				string line, tag = null;
				// Reads header lines up to the blank line that ends them, or to the end of the
				// stream.
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					if (line.StartsWith("If-None-Match:", StringComparison.OrdinalIgnoreCase))
						tag = line.Substring(14).Trim();
				// Locked because the test thread reads this list while this thread adds to it; a
				// request without the header records null.
				lock (IfNoneMatch)
					IfNoneMatch.Add(tag);
				// A matching tag gets 304 with an empty body and Content-Length 0.
				byte[] body = tag == ETag ? new byte[0] : Encoding.UTF8.GetBytes(Body);
				string head = (tag == ETag ? "HTTP/1.1 304 Not Modified" : "HTTP/1.1 200 OK") + "\r\nETag: " + ETag
					+ "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] h = Encoding.ASCII.GetBytes(head);
				stream.Write(h, 0, h.Length);
				stream.Write(body, 0, body.Length);
			}
		}
	}

	public void Dispose()
	{
		// Stopping the listener ends Serve, and the closed proxy makes later downloads fail again.
		listener.Stop();
		WebRequest.DefaultWebProxy = Ui.ClosedProxy;
	}
}
