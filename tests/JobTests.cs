/*
 * Each test drives Form1 the way the running program does: it either starts Program.Main on its
 * own STA thread or builds the form with Ui.NewForm and calls its private handlers. Cache files
 * are written into the temporary data folder with BinaryFormatter, in the same order of values
 * that the program reads and saves. Tests that start Main must ask the form to exit from the
 * form's own thread through Invoke, then join the main thread. Downloads go to a Feed, and the
 * timed tests pump messages until the form's background work reports back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using LiquidNotify;
using Xunit;

// One test for each job of the program, through Form1 as the program builds it
public class JobTests
{
	/// <summary>
	/// Program has no access modifier, so it is internal and is found by name; its Main is private
	/// and is reached through Ui.Call.
	/// </summary>
	static readonly Type Program = typeof(Form1).Assembly.GetType("LiquidNotify.Program");

	// Runs Program.Main on its own thread and returns the Form1 it shows
	static Form1 StartProgram(out Thread main)
	{
		// Main blocks in Application.Run until the form closes; [STAThread] affects only the
		// process entry thread, so this thread is made STA by hand.
		main = new Thread(() => Ui.Call(Program, "Main"));
		main.SetApartmentState(ApartmentState.STA);
		main.Start();
		Form1 form = null;
		// Only a visible form counts, so a form left over from Ui.NewForm is skipped; the wait
		// gives up after 20 seconds.
		Assert.True(SpinWait.SpinUntil(() => (form = Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible)) != null, 20000));
		return form;
	}

	/// <summary>
	/// Each value is serialized in turn into one stream, and Read deserializes them back in the
	/// same order.
	/// </summary>
	static void Write(string file, params object[] values)
	{
		using (FileStream fs = new FileStream(Ui.DataFile(file), FileMode.Create))
			foreach (object v in values)
				new BinaryFormatter().Serialize(fs, v);
	}

	/// <summary>
	/// ToArray forces the lazy Select while the stream is still open; asking for more values than
	/// were written makes Deserialize throw at the end of the stream.
	/// </summary>
	static object[] Read(string file, int count)
	{
		using (FileStream fs = new FileStream(Ui.DataFile(file), FileMode.Open))
			return Enumerable.Range(0, count).Select(i => new BinaryFormatter().Deserialize(fs)).ToArray();
	}

	[Fact]
	public void Start_LoadsTheCachesMarksPastEventsAndKeepsOneInstance()
	{
		// Deletes the cache files and resets the statics before this test writes its own files.
		Ui.NewForm().Dispose();
		LiquidEvent past = Ui.Event(1, DateTime.Today, "Past");
		past.Notify = true;
		LiquidEvent upcoming = Ui.Event(2, DateTime.Today.AddDays(2).AddHours(20), "Upcoming");
		Write("events.dat", 2, new ArrayList { past, upcoming });
		// Written in order: 3, the match strings, the settings, 0, width 640, height 420 and the
		// location, the same seven values the exit test reads back.
		Write("settings.dat", 3, new ArrayList { "final" }, new LiquidSettingsClass { numMinutesOne = 15 }, 0, 640, 420, new Point(30, 40));

		Thread main;
		Form1 form = StartProgram(out main);
		// The main thread already owns the named mutex, so this call to Main should find it taken
		// and return at once.
		Thread second = new Thread(() => Ui.Call(Program, "Main"));
		second.Start();
		Assert.True(second.Join(5000), "a second instance leaves at once");

		// The form's controls belong to the main thread, so checks and the exit run there through
		// Invoke.
		form.Invoke((MethodInvoker)delegate
		{
			Assert.Equal(new[] { "Past", "Upcoming" }, Form1.LiquidEvents.Cast<LiquidEvent>().Select(e => e.Name));
			LiquidEvent loaded = (LiquidEvent)Form1.LiquidEvents[0];
			// The past event sits at midnight today, before now, so the test expects its Notify
			// flag cleared and all three reminder flags set.
			Assert.False(loaded.Notify);
			Assert.Equal(new[] { true, true, true }, loaded.Notified);
			Assert.Equal(new object[] { "final" }, Form1.AutoNotifyStrings.ToArray());
			Assert.Equal(15, Form1.LiquidSettings.numMinutesOne);
			Assert.Equal(new Size(640, 420), form.Size);
			Assert.Equal(new Point(30, 40), form.Location);
			// Only the upcoming event's day is expected in bold, not today's past event.
			Assert.Equal(new[] { upcoming.Date.Date }, Ui.Get<MonthCalendar>(form, "monthCalendar").BoldedDates.Select(d => d.Date));
			// The calendar opens on today, where the past event lies, so the group counts one
			// event.
			Assert.Equal("&Events (1)", Ui.Get<GroupBox>(form, "groupEvent").Text);
			// Exiting ends Application.Run, which lets main.Join return.
			Ui.Call(form, "btnExit_Click", form, EventArgs.Empty);
		});
		Assert.True(main.Join(10000));
	}

	[Fact]
	public void Exit_SavesTheCachesWithTheWindowAndReleasesTheMutex()
	{
		Ui.NewForm().Dispose();
		Thread main;
		Form1 form = StartProgram(out main);
		form.Invoke((MethodInvoker)delegate
		{
			Form1.LiquidEvents.Add(Ui.Event(3, DateTime.Now.AddDays(1), "Kept"));
			Form1.AutoNotifyStrings.Add("final");
			form.Size = new Size(600, 400);
			Ui.Call(form, "btnExit_Click", form, EventArgs.Empty);
		});
		Assert.True(main.Join(10000));

		// Two values: the leading 2, then the event list.
		object[] events = Read("events.dat", 2);
		Assert.Equal(2, events[0]);
		Assert.Equal("Kept", ((LiquidEvent)((ArrayList)events[1])[0]).Name);
		object[] settings = Read("settings.dat", 7);
		// Compares the values at positions 0, 1, 3, 4 and 5; the settings object and the location
		// are not checked.
		Assert.Equal(new object[] { 3, "final", 0, 600, 400 }, new[] { settings[0], ((ArrayList)settings[1])[0], settings[3], settings[4], settings[5] });
		bool createdNew;
		// createdNew is true only if no one still owns the named mutex, which shows the exit
		// released it.
		using (Mutex mutex = new Mutex(true, "LiquidNotify", out createdNew))
			Assert.True(createdNew);
	}

	[Fact]
	public void Download_UpdatesKnownEventsAddsNewOnesDropsGoneOnesAndSendsTheETag()
	{
		Form1 form = Ui.NewForm();
		DateTime soon = DateTime.UtcNow.AddDays(3);
		// Cut to 11:30:00 UTC so the feed's whole hour and minute give back the same instant; in
		// the feed's +9 time that is 20:30 on the same day.
		soon = new DateTime(soon.Year, soon.Month, soon.Day, 11, 30, 0, DateTimeKind.Utc);
		LiquidEvent known = Ui.Event(7, soon.ToLocalTime(), "Old name");
		known.Notify = true;
		// A local reminder flag, used to check that an update keeps it.
		known.Notified[1] = true;
		Form1.LiquidEvents.Add(known);
		Form1.LiquidEvents.Add(Ui.Event(9, soon.ToLocalTime(), "Gone"));
		Form1.AutoNotifyStrings.Add("final");
		Form1.LiquidSettings.lastEtag = "\"old\"";

		// Past event 5, known event 7 under a new name, new event 8, and event 6 with no hour
		// attribute; event 9 is not in the feed.
		using (Feed feed = new Feed(Ui.CalendarXml(
			Ui.FeedEvent(5, DateTime.UtcNow.AddDays(-10), "Past final", "Past"),
			Ui.FeedEvent(7, soon, "New name", "Known"),
			Ui.FeedEvent(8, soon.AddHours(2), "Grand final", "GF", "Tournament", "[b]Best of 7[/b]"),
			"<month num=\"1\" year=\"2027\"><day num=\"15\"><event minute=\"0\"><title>No hour yet</title><event-id>6</event-id></event></day></month>")))
		{
			// DoWork is called directly with null arguments, so the download runs on this thread
			// and finishes before the asserts.
			Ui.Call(form, "backgroundWorker1_DoWork", null, null);

			// The first request carried the ETag that was stored before.
			Assert.Equal("\"old\"", feed.IfNoneMatch[0]);
			Assert.Equal(feed.ETag, Form1.LiquidSettings.lastEtag);
			Assert.Equal(feed.Body, File.ReadAllText(Ui.DataFile("calendar.xml")));
			LiquidEvent[] events = Form1.LiquidEvents.Cast<LiquidEvent>().ToArray();
			// The known event keeps its place, new events follow in feed order, event 6 is kept
			// even without an hour, and event 9 is dropped.
			Assert.Equal(new[] { 7, 5, 8, 6 }, events.Select(e => e.EventID));
			Assert.Same(known, events[0]);
			Assert.Equal(new object[] { "New name", "Known", true, true }, new object[] { known.Name, known.ShortTitle, known.Notify, known.Notified[1] });
			// Event 5 lies ten days in the past, so it is expected with every reminder flag set.
			Assert.Equal(new[] { true, true, true }, events[1].Notified);
			Assert.False(events[1].Notify);
			// "Grand final" contains the match string "final"; "Past final" matches too but is in
			// the past, so it is left off.
			Assert.True(events[2].Notify);
			Assert.Equal(soon.AddHours(2).ToLocalTime(), events[2].Date);
			Assert.Equal(new object[] { "Tournament", "GF", "[b]Best of 7[/b]" }, new object[] { events[2].EventType, events[2].ShortTitle, events[2].Description });
			Assert.Contains(soon.ToLocalTime().Date, Ui.Get<MonthCalendar>(form, "monthCalendar").BoldedDates.Select(d => d.Date));

			// Unchanged feed: nothing is read again
			known.Name = "Local";
			Ui.Call(form, "backgroundWorker1_DoWork", null, null);
			// The second request sent the ETag learned from the first answer.
			Assert.Equal(feed.ETag, feed.IfNoneMatch[1]);
			Assert.Equal("Local", known.Name);
		}
	}

	[Fact]
	public void BrowseByDay_ListsTheDaysEventsByTime()
	{
		Form1 form = Ui.NewForm();
		DateTime day = DateTime.Today.AddDays(4);
		// Added out of time order; the list for the day is expected sorted by time.
		Form1.LiquidEvents.Add(Ui.Event(1, day.AddHours(20), "Late", shortTitle: "Late"));
		Form1.LiquidEvents.Add(Ui.Event(2, day.AddHours(10), "Early", shortTitle: "Early"));
		Form1.LiquidEvents.Add(Ui.Event(3, day.AddDays(1).AddHours(10), "Next day"));

		Ui.ChooseDay(form, day);
		ComboBox combo = Ui.Get<ComboBox>(form, "comboEvents");
		Assert.Equal(new[] { "Early", "Late" }, combo.Items.Cast<LiquidEvent>().Select(e => e.Name));
		Assert.Equal(0, combo.SelectedIndex);
		Assert.Equal("&Events (2)", Ui.Get<GroupBox>(form, "groupEvent").Text);

		// Two days later has no events, which disables the combo box.
		Ui.ChooseDay(form, day.AddDays(2));
		Assert.Equal("&Events (0)", Ui.Get<GroupBox>(form, "groupEvent").Text);
		Assert.False(combo.Enabled);
		Assert.Equal("No events on this day.", Ui.Get<Label>(form, "labelRemaining").Text);
	}

	[Fact]
	public void Details_ShowNameDateTaggedDescriptionAndRemainingTime()
	{
		Form1 form = Ui.NewForm();
		// 27 hours and 30 seconds ahead is 1 day and 3 hours; the extra seconds keep the time left
		// above 27 hours while the test runs.
		LiquidEvent e = Ui.Event(1, DateTime.Now.AddHours(27).AddSeconds(30), "Grand Final",
			"[b]Bold[/b] [i]it[/i] [u]under[/u] [green]g[/green] [red]r[/red] [blue]b[/blue]\nMaps: one\nLast line");
		Form1.LiquidEvents.Add(e);

		Ui.ChooseDay(form, e.Date);
		RichTextBox text = Ui.Get<RichTextBox>(form, "richTextDescription");
		string[] lines = text.Text.Split('\n');
		Assert.Equal("Grand Final", lines[0].Trim());
		Assert.Equal(e.Date.ToLongDateString() + " " + e.Date.ToShortTimeString(), lines[1]);
		// Lines from index 3 hold the description with its tags removed; double spaces are
		// collapsed before comparing.
		Assert.Equal(new[] { "Bold it under g r b", "Maps: one", "Last line" }, lines.Skip(3).Take(3).Select(l => l.Replace("  ", " ").Trim()));
		// The tags show up as formatting in the RTF: bold, italic and colour control words.
		Assert.Contains("\\b", text.Rtf);
		Assert.Contains("\\i", text.Rtf);
		Assert.Contains("\\cf", text.Rtf);
		Assert.Equal("This event occurs in 1 days, 3 hours.", Ui.Get<Label>(form, "labelRemaining").Text);
	}

	[Fact]
	public void Links_InTheDescriptionOpenOnlyWebAndMailAddresses()
	{
		Form1 form = Ui.NewForm();
		// Links with these schemes are expected to return without an attempt to open them.
		foreach (string link in new[] { "file:///etc/passwd", "javascript:alert(1)", "ftp://example.com/" })
			Ui.Call(form, "richTextDescription_LinkClicked", form, new LinkClickedEventArgs(link));
		// Mono hands no address to a browser here: the attempt itself shows the link is opened
		foreach (string link in new[] { "http://example.com/a", "mailto:a@example.com", "www.example.com" })
			Assert.Throws<Win32Exception>(() => Ui.Call(form, "richTextDescription_LinkClicked", form, new LinkClickedEventArgs(link)));
	}

	[Fact]
	public void Lookups_ListTheDescriptionsTagsWithTheirPages()
	{
		Form1 form = Ui.NewForm();
		LiquidEvent e = Ui.Event(1, DateTime.Now.AddDays(2), description:
			"[tlpd#teams#12]Team A[/tlpd] [tlpd#players#101#P]Pp[/tlpd] [tlpd#maps#55#x]Map One[/tlpd] [tsld#players#9#T]Tt[/tsld] [tsld#maps#56]Ice[/tsld]");
		Form1.LiquidEvents.Add(e);

		Ui.ChooseDay(form, e.Date);
		ToolStripItem[] items = Ui.Get<ContextMenuStrip>(form, "contextMenuStrip").Items.Cast<ToolStripItem>().ToArray();
		Assert.Equal(new[] {
			"http://www.teamliquid.net/tlpd/teams/12_Team_A", "http://www.teamliquid.net/tlpd/players/101_Pp",
			"http://www.teamliquid.net/tlpd/maps/55_Map_One", "http://www.teamliquid.net/tsld/players/9_Tt",
			"http://www.teamliquid.net/tlpd/maps/56_Ice" }, items.Select(i => (string)i.Tag));
		Assert.Equal(new[] { "Team A", "Pp", "Map One", "Tt", "Ice" }, items.Select(i => i.Text));
		// The trailing letter picks the colour: P is expected green and T blue.
		Assert.Equal(Color.Green, items[1].ForeColor);
		Assert.Equal(Color.Blue, items[3].ForeColor);
		// In the shown text each tag is replaced by its inner text.
		Assert.Contains("Team A Pp Map One Tt Ice", Ui.Get<RichTextBox>(form, "richTextDescription").Text);
		// Mono hands no address to a browser here: the attempt itself shows the page is opened
		Assert.Throws<Win32Exception>(() => Ui.Call(form, "contextMenuStrip_ItemClicked", form, new ToolStripItemClickedEventArgs(items[0])));
	}

	[Fact]
	public void NotifyBox_SetsTheUpcomingEventsFlag()
	{
		Form1 form = Ui.NewForm();
		LiquidEvent e = Ui.Event(1, DateTime.Now.AddDays(1));
		Form1.LiquidEvents.Add(e);

		Ui.ChooseDay(form, e.Date);
		CheckBox box = Ui.Get<CheckBox>(form, "checkNotify");
		// The event is in the future, so the box is expected to be enabled.
		Assert.True(box.Enabled);
		// Setting Checked raises CheckedChanged, and the form's handler is expected to write the
		// flag through to the event.
		box.Checked = true;
		Assert.True(e.Notify);
		box.Checked = false;
		Assert.False(e.Notify);
	}

	[Fact]
	public void Settings_OkStoresTheValuesMarksMatchingEventsAndReloads()
	{
		Form1 form = Ui.NewForm();
		LiquidEvent e = Ui.Event(1, DateTime.Now.AddDays(1), "Invitational", shortTitle: "Winter Final");
		Form1.LiquidEvents.Add(e);
		Form1.LiquidSettings.lastEtag = "\"cached\"";
		Ui.ChooseDay(form, e.Date);

		Ui.WithSettings(form, dialog =>
		{
			Ui.Get<NumericUpDown>(dialog, "numMinutesOne").Value = 10;
			Ui.Get<NumericUpDown>(dialog, "numMinutesTwo").Value = 60;
			Ui.Get<CheckBox>(dialog, "checkTrayNotify").Checked = true;
			Ui.Get<CheckBox>(dialog, "checkEventNotify").Checked = true;
			Ui.Get<TextBox>(dialog, "textSound").Text = "/tmp/ring.wav";
			Ui.Get<TextBox>(dialog, "textAutoNotify").Text = "final";
			// The entry goes through the dialog's own Add handler, and OK then copies the list
			// back.
			Ui.Get<Button>(dialog, "btnAdd").PerformClick();
			Ui.Get<Button>(dialog, "btnOK").PerformClick();
		});
		LiquidSettingsClass s = Form1.LiquidSettings;
		Assert.Equal(new object[] { 10.0, 60.0, true, false, true, "/tmp/ring.wav" },
			new object[] { s.numMinutesOne, s.numMinutesTwo, s.doTrayNotify, s.doMessageNotify, s.doEventNotify, s.soundPath });
		Assert.Equal(new object[] { "final" }, Form1.AutoNotifyStrings.ToArray());
		// Only the short title "Winter Final" contains "final", so the test expects matching to
		// ignore case and to check the short title.
		Assert.True(e.Notify);
		Assert.True(Ui.Get<CheckBox>(form, "checkNotify").Checked);

		using (Feed feed = new Feed(Ui.CalendarXml(Ui.FeedEvent(20, DateTime.UtcNow.AddDays(5), "Reloaded", "R"))))
		{
			Ui.WithSettings(form, dialog =>
			{
				Ui.Get<CheckBox>(dialog, "checkReload").Checked = true;
				Ui.Get<Button>(dialog, "btnOK").PerformClick();
			});
			// The reload clears the stored ETag, and the form then downloads in the background;
			// messages are pumped for up to 20 seconds until the feed's one event replaces the
			// list.
			Assert.True(Ui.PumpUntil(() => Form1.LiquidEvents.Count == 1 && ((LiquidEvent)Form1.LiquidEvents[0]).Name == "Reloaded", 20));
			Assert.Equal(feed.ETag, Form1.LiquidSettings.lastEtag);
		}
	}

	[Fact]
	public void Monitor_RemindsAtBothLeadTimesAndAtTheStartAndShowsTheNextEvent()
	{
		Form1 form = Ui.NewForm();
		Form1.LiquidSettings.numMinutesOne = 10;
		Form1.LiquidSettings.numMinutesTwo = 30;
		Form1.LiquidSettings.doTrayNotify = true;
		Form1.LiquidSettings.doEventNotify = true;
		// Start times 30 seconds, 6 minutes, 25 minutes and 5 hours ahead, set against lead times
		// of 10 and 30 minutes.
		LiquidEvent starting = Ui.Event(1, DateTime.Now.AddSeconds(30), "Starting");
		LiquidEvent first = Ui.Event(2, DateTime.Now.AddMinutes(6), "First");
		LiquidEvent second = Ui.Event(3, DateTime.Now.AddMinutes(25), "Second");
		LiquidEvent later = Ui.Event(4, DateTime.Now.AddHours(5), "Later");
		LiquidEvent[] events = { starting, first, second, later };
		foreach (LiquidEvent e in events)
		{
			e.Notify = true;
			Form1.LiquidEvents.Add(e);
		}

		BackgroundWorker monitor = Ui.Get<BackgroundWorker>(form, "backgroundEventMonitor");
		monitor.RunWorkerAsync();
		// Waits up to 90 seconds for the 10-minute reminder, then pumps one more second so reports
		// still queued reach this thread.
		Assert.True(Ui.PumpUntil(() => first.Notified[1], 90));
		Ui.PumpUntil(() => false, 1);

		// The expected flags show one reminder per event: start for Starting, the 10-minute lead
		// for First, the 30-minute lead for Second, none for Later.
		Assert.Equal(new[] { true, false, false }, starting.Notified);
		Assert.False(starting.Notify);
		Assert.Equal(new[] { false, true, false }, first.Notified);
		Assert.Equal(new[] { false, false, true }, second.Notified);
		Assert.Equal(new[] { false, false, false }, later.Notified);
		NotifyIcon icon = Ui.Get<NotifyIcon>(form, "notifyIcon1");
		Assert.True(icon.Visible);
		// Starting has begun, so the icon is expected to name First, the next upcoming event.
		Assert.Equal("4m until First", icon.Text);
	}

	[Fact]
	public void MinimizeToTray_HidesFromTheTaskbarAndTheIconRestores()
	{
		Form1 form = Ui.NewForm();
		NotifyIcon icon = Ui.Get<NotifyIcon>(form, "notifyIcon1");
		form.WindowState = FormWindowState.Minimized;
		// Setting WindowState here does not call the handler directly, so Form1_Resize is invoked
		// by hand.
		Ui.Call(form, "Form1_Resize", form, EventArgs.Empty);
		Assert.False(form.ShowInTaskbar);
		Assert.True(icon.Visible);
		// Bit 128 of the window-long value at index -20 is expected set while minimized and
		// cleared after restore.
		Assert.Equal(128, Form1.GetWindowLong(form.Handle, -20) & 128);

		// Clicking the icon is expected to undo each of the minimize steps.
		Ui.Call(form, "notifyIcon1_Click", icon, EventArgs.Empty);
		Assert.Equal(FormWindowState.Normal, form.WindowState);
		Assert.True(form.ShowInTaskbar);
		Assert.False(icon.Visible);
		Assert.Equal(0, Form1.GetWindowLong(form.Handle, -20) & 128);
	}

	[Fact]
	public void PoweredByLink_OpensTheSite()
	{
		Form1 form = Ui.NewForm();
		// Mono hands no address to a browser here: the attempt itself shows the site is opened
		Assert.Throws<Win32Exception>(() => Ui.Call(form, "linkLabel1_LinkClicked", form, null));
	}
}
