/*
 * Main window of a calendar that notifies about events. It restores cached events and settings
 * from the user's app-data folder, downloads an XML calendar on one background worker and merges
 * it into the shared static event list. It then shows the events of the selected day with
 * formatted descriptions. A second worker wakes each minute to refresh the view, raise
 * notifications at start time and at two configurable lead times, and restart the download every
 * 120 ticks. The shared list is guarded by lock(this), and UI updates coming from workers are
 * marshalled to the UI thread through Invoke. On close everything is written back in the order the
 * constructor reads it, and then the single-instance mutex is released.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Media;
using System.Threading;
using System.Diagnostics;

namespace LiquidNotify
{	
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		// Known events
		public static ArrayList LiquidEvents = new ArrayList();
		// List of events to automatically notify for
		public static ArrayList AutoNotifyStrings = new ArrayList();
		// Current LiquidSettings
		public static LiquidSettingsClass LiquidSettings = new LiquidSettingsClass();

		// Single instance mutex, released when settings are saved
		public static System.Threading.Mutex lnMutex;

		/// <summary>
		/// Written as the first value of events.dat; on load a different number makes the
		/// constructor delete the file, so changing the stored layout means raising this number.
		/// </summary>
		private int eventsFileVersion = 2;
		/// <summary>
		/// Same role for settings.dat: a mismatch on load deletes the file and the defaults of the
		/// static fields stay in effect.
		/// </summary>
		private int settingsFileVersion = 3;
		/// <summary>
		/// Holds the most recent settings dialog; a new one is created on each click of the
		/// settings button.
		/// </summary>
		private frmSettings Settings; 

		/// <summary>
		/// Set by the monitor worker when a minute passes while the window is minimized;
		/// restoreWindow then does the skipped refresh and clears it.
		/// </summary>
		private bool deferredRefresh = false;

		// Stores the last displayed item, so that its description
		// is only rebuilt when the selection changes.
		private LiquidEvent lastSelectedItem = null;

		/*
		 * Constructor - Loads settings
		 */
		public Form1()
		{
			// Zero means no saved size was read, so the sizes from InitializeComponent are kept.
			int width = 0;
			int height = 0;
			try
			{
                // Load the events cache file 
                FileStream fs = new FileStream(Application.UserAppDataPath + "\\events.dat", FileMode.Open);
				// Any failure while reading, including a version mismatch or a type the binder
				// rejects, deletes the file so the next start begins from an empty list. Both
				// FileStream opens sit in the outer try, so a missing events.dat jumps straight to
				// the FileNotFoundException catch and settings.dat is then not read at all.
				try 
				{
					BinaryFormatter bf = new BinaryFormatter();
					// The binder limits which types the formatter may create from the cached file
					// (see RestrictedBinder).
					bf.Binder = new RestrictedBinder();

				    // The version number is stored ahead of the data and must be read first,
				    // because BinaryFormatter reads objects back in the order they were written.
				    int cookie = (int) bf.Deserialize(fs);

                    if (cookie != eventsFileVersion)
                        throw new ApplicationException("Invalid events format");

					LiquidEvents = (ArrayList) bf.Deserialize(fs);
					fs.Close();
				}
				catch (Exception)
				{
					fs.Close();
					File.Delete(Application.UserAppDataPath + "\\events.dat");
				}

				// Load the settings file
				fs = new FileStream(Application.UserAppDataPath + "\\settings.dat", FileMode.Open);
				// The read order here must match SaveSettings exactly: version, auto-notify
				// strings, settings object, window state, and then width, height and location only
				// when the state was Normal.
				try
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new RestrictedBinder();
					int cookie = (int)bf.Deserialize(fs);

					if (cookie != settingsFileVersion)
						throw new ApplicationException("Invalid settings format");

					AutoNotifyStrings = (ArrayList)bf.Deserialize(fs);
					LiquidSettings = (LiquidSettingsClass)bf.Deserialize(fs);
						
					int windowState = (int)bf.Deserialize(fs);
					// A window saved while minimized stores only the state value, so width and
					// height stay 0 and Location is left as it is.
					if (windowState == (int)FormWindowState.Normal)
					{
						width = (int) bf.Deserialize(fs);
						height = (int) bf.Deserialize(fs);
						Location = (Point)bf.Deserialize(fs);
					}

					// Manual start position is set whenever the settings file parses, including
					// when no location was stored.
					StartPosition = FormStartPosition.Manual;

					fs.Close();
				}
				catch (Exception)
				{
					fs.Close();
					File.Delete(Application.UserAppDataPath + "\\settings.dat");
				}
			}
			catch (FileNotFoundException)
			{}


			// Mark any events in the past as already notified
			foreach (LiquidEvent i in LiquidEvents)
			{
				// Past events get Notify off and all three stage flags set, so the monitor loop
				// never fires for them.
				if (i.Date < DateTime.Now) //Date is in the past
				{//Mark the event as Notified = true and Notify = false
					i.Notify = false;
					i.Notified[0] = i.Notified[1] = i.Notified[2] = true;
				}
			}
			
			// The saved size is applied after InitializeComponent because the designer code sets
			// ClientSize, which would overwrite an earlier Width or Height.
			InitializeComponent();

			if (width > 0)
				Width = width;

			if (height > 0)
				Height = height;

			// Update the form with the correct settings
			UpdateCalendar();
			// The calendar bolding and the day list are filled from the cached events before the
			// first download finishes.
			UpdateComboBox();
	
		}

		// Only lets the cached files resolve the program's own types and plain data types
		private sealed class RestrictedBinder : SerializationBinder
		{
			/// <summary>
			/// Type.GetType is called with throwOnError false, so an unknown type comes back as
			/// null and is rejected with the same SerializationException as a type that is not
			/// allowed.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !IsAllowed(type))
					throw new SerializationException("Type not allowed: " + typeName);
				return type;
			}

			/// <summary>
			/// Arrays and List&lt;T&gt; are judged by their element type, recursively; for example
			/// int[] and List&lt;string&gt; pass, while a list of an outside class fails. Otherwise
			/// only this program's own assembly and the listed value types, string, ArrayList and
			/// Point pass.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());
				if (type.Assembly == typeof(Form1).Assembly)
					return true;
				if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
					|| type == typeof(TimeSpan) || type == typeof(decimal) || type == typeof(ArrayList) || type == typeof(Point))
					return true;
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					return IsAllowed(type.GetGenericArguments()[0]);
				return false;
			}
		}

		/// <summary>
		/// MatchEvaluator for the opening and closing link tags: a tag ending in #P] becomes colour
		/// 1 (green in the table built below), #T] colour 3 (blue), #Z] colour 2 (red), and any
		/// other tag, including the closing one, resets to colour 0. For example
		/// "[tlpd#players#7#Z]" becomes "\cf2 ".
		/// </summary>
		private string textReplacer(Match m)
		{
			if (m.Value.EndsWith("#P]"))
			{
				return "\\cf1 ";
			}
			else if (m.Value.EndsWith("#T]"))
			{
				return "\\cf3 ";
			}
			else if (m.Value.EndsWith("#Z]"))
			{
				return "\\cf2 ";
			}
			else
			{
				return "\\cf0 ";
			}
		}
		// This reloads information on the visible event
		private void RefreshVisibleInformation()
		{
			// Invoke ourselves on the main thread
			if (InvokeRequired)
			{
				// The monitor worker calls this method, so the call is re-posted to the UI thread
				// and this invocation returns.
				Invoke(new UpdateCallback(RefreshVisibleInformation));
				return;
			}

			if (comboEvents.SelectedItem != null)
			{
				// The rich-text rebuild below runs only when the selection changes; the
				// remaining-time label and the check box are updated on every call.
				LiquidEvent SelectedItem = (LiquidEvent)comboEvents.SelectedItem;

				// Set up the actual description text
				if (SelectedItem != lastSelectedItem)
				{
					// Check for url tags, and add them to the context menu strip
					
					lastSelectedItem = SelectedItem;
					richTextDescription.Enabled = true;
					labelRemaining.Enabled = true;

					// The current selection font is saved here and restored after Rtf is replaced,
					// so the box keeps its font for later text.
					Font DescriptionFont = richTextDescription.SelectionFont;
					richTextDescription.Clear();

					// The RTF of the cleared box is used as a header: trailing braces and line
					// breaks are trimmed and the text is cut at the last \par, so the colour table
					// and content can be appended before the closing brace is added again.
					string sText = richTextDescription.Rtf;
					sText = sText.TrimEnd(new char[] { '}', '\n', '\r' });
					sText = sText.Substring(0, sText.LastIndexOf("\\par"));
					// Colour table entries: \cf1 green, \cf2 red, \cf3 blue; \cf0 is the default
					// colour. The bracket tags and textReplacer rely on these indexes.
					sText += @"{\colortbl ;\red0\green128\blue0;\red255\green0\blue0;\red0\green0\blue255;}" +'\n';

					sText += @"\b " + SelectedItem.Name + @" \b0 \par" + '\n';
					sText +=  SelectedItem.Date.ToLongDateString() + " " + SelectedItem.Date.ToShortTimeString() + @"\par" + '\n' + @"\par" + '\n';
					String rtf = SelectedItem.Description;

					// The description's bracket markup is turned into RTF control words by plain
					// string replacement, so unmatched or nested tags pass through without any
					// check.
					rtf = rtf.Replace("[b]", @"\b ");
					rtf = rtf.Replace("[/b]", @"\b0 ");

					rtf = rtf.Replace("[green]", @"\cf1 ");
					rtf = rtf.Replace("[/green]", @"\cf0 ");
					rtf = rtf.Replace("[red]", @"\cf2 ");
					rtf = rtf.Replace("[/red]", @"\cf0 ");
					rtf = rtf.Replace("[blue]", @"\cf3 ");
					rtf = rtf.Replace("[/blue]", @"\cf0 ");

					rtf = rtf.Replace("[i]", @"\i ");
					rtf = rtf.Replace("[/i]", @"\i0 ");

					rtf = rtf.Replace("[u]", @"\ul ");
					rtf = rtf.Replace("[/u]", @"\ulnone ");
					// Joins a bold word and a following colour word into one control sequence, so
					// "[b][red]" yields "\b\cf2 " and not "\b \cf2 ".
					rtf = rtf.Replace(@"\b \cf", @"\b\cf");

					// Convert line breaks to RTF paragraphs
					rtf = rtf.Replace("\n", @"\par" + "\r\n");
					rtf = rtf.Replace("\r", "");


					// The context menu is rebuilt for each newly shown event, holding one lookup
					// entry per tagged name in its description.
					contextMenuStrip.Items.Clear();

					// Group 1 is the tag's parameter string and group 2 the shown text. The
					// matches are read before the tags are replaced below, because after the
					// replacement the tags are gone.
					Regex r = new Regex(@"\[tlpd(.*?)\](.*?)\[/tlpd\]");
					MatchCollection matchlist = r.Matches(rtf);
					foreach (Match m in matchlist)
					{
						if (m.Groups[1].Value.StartsWith("#teams#"))
						{
							// "#teams#" has 7 characters; what follows is the code used in the
							// link, for example "#teams#42" gives code 42.
							string CodeName = m.Groups[1].Value.Substring(7);
							ToolStripMenuItem item = new ToolStripMenuItem();
							item.Text = m.Groups[2].Value;
							// The Tag holds the link opened by contextMenuStrip_ItemClicked: the
							// base path, the code, an underscore, and the shown text with spaces
							// turned into underscores.
							item.Tag = "http://www.teamliquid.net/tlpd/teams/" + CodeName + "_" + m.Groups[2].Value.Replace(' '  , '_');
							item.Font = new Font(item.Font, FontStyle.Bold);
							item.ToolTipText = "Look up team " + m.Groups[2].Value + " on the TLPD";
							contextMenuStrip.Items.Add(item);
						}
						else if (m.Groups[1].Value.StartsWith("#players#"))
						{
							ToolStripMenuItem item = new ToolStripMenuItem();
							
							// "#players#" has 9 characters. For "[tlpd#players#123#Z]Some
							// Name[/tlpd]", p is first "123#Z", the part after '#' is "Z" so the
							// item is red, and p is then cut to "123", giving a link ending
							// "players/123_Some_Name".
							string p = m.Groups[1].Value.Substring(9);
							// Find race tag, if any
							if (p.IndexOf('#') != -1)
							{

								String race = p.Substring(p.IndexOf('#') + 1);
								// Colour code the races
							    if (race == "P")
                                    item.ForeColor = Color.Green;
                                else if (race == "T")
									item.ForeColor = Color.Blue;
                                else if (race == "Z")
									item.ForeColor = Color.Red;	

								p = p.Substring(0, p.IndexOf('#'));
							}
							
							item.ToolTipText = "Look up player " + m.Groups[2].Value + " on the TLPD";
							item.Text = m.Groups[2].Value;
							item.Tag = "http://www.teamliquid.net/tlpd/players/" + p + "_" + m.Groups[2].Value.Replace(' '  , '_');
							contextMenuStrip.Items.Add(item);
						}
						else if (m.Groups[1].Value.StartsWith("#maps#"))
						{
							
							// "#maps#" has 6 characters, and any "#..." suffix after the code is
							// dropped because maps get no colour.
							String CodeName = m.Groups[1].Value.Substring(6);

							if (CodeName.IndexOf('#') != -1)
								CodeName = CodeName.Substring(0, CodeName.IndexOf('#'));

							ToolStripMenuItem item = new ToolStripMenuItem();
							item.ToolTipText = "Look up map " + m.Groups[2].Value + " on the TLPD";
							item.Text = m.Groups[2].Value;
							item.Font = new Font(item.Font, FontStyle.Italic);
							item.Tag = "http://www.teamliquid.net/tlpd/maps/" + CodeName + "_" + m.Groups[2].Value.Replace(' '  , '_');
							contextMenuStrip.Items.Add(item);
						}
						
						
					}
					// Every opening and closing tlpd tag is swapped for a colour word by
					// textReplacer, so the shown text keeps the colour that matches the menu item.
					r = new Regex(@"\[/?tlpd.*?\]");
					rtf = r.Replace(rtf, new MatchEvaluator(textReplacer));

					// A second tag family with the same parameter layout; only players and maps
					// are turned into menu entries here.
					r = new Regex(@"\[tsld(.*?)\](.*?)\[/tsld\]");
					matchlist = r.Matches(rtf);
					foreach (Match m in matchlist)
					{

						if (m.Groups[1].Value.StartsWith("#players#"))
						{
							ToolStripMenuItem item = new ToolStripMenuItem();

							string p = m.Groups[1].Value.Substring(9);
							// Find race tag, if any
							if (p.IndexOf('#') != -1)
							{

								String race = p.Substring(p.IndexOf('#') + 1);
								// Colour code the races
								if (race == "P")
									item.ForeColor = Color.Green;
								else if (race == "T")
									item.ForeColor = Color.Blue;
								else if (race == "Z")
									item.ForeColor = Color.Red;

								p = p.Substring(0, p.IndexOf('#'));
							}

							item.ToolTipText = "Look up player " + m.Groups[2].Value + " on the TSLD";
							item.Text = m.Groups[2].Value;
							item.Tag = "http://www.teamliquid.net/tsld/players/" + p + "_" + m.Groups[2].Value.Replace(' ', '_');
							contextMenuStrip.Items.Add(item);
						}
						else if (m.Groups[1].Value.StartsWith("#maps#"))
						{

							String CodeName = m.Groups[1].Value.Substring(6);

							if (CodeName.IndexOf('#') != -1)
								CodeName = CodeName.Substring(0, CodeName.IndexOf('#'));

							ToolStripMenuItem item = new ToolStripMenuItem();
							item.ToolTipText = "Look up map " + m.Groups[2].Value + " on the TLPD";
							item.Text = m.Groups[2].Value;
							item.Font = new Font(item.Font, FontStyle.Italic);
							item.Tag = "http://www.teamliquid.net/tlpd/maps/" + CodeName + "_" + m.Groups[2].Value.Replace(' '  , '_');
							contextMenuStrip.Items.Add(item);
						}

					}
					// These tags are coloured the same way, through textReplacer.
					r = new Regex(@"\[/?tsld.*?\]");
					rtf = r.Replace(rtf, new MatchEvaluator(textReplacer));

					sText += rtf;
					// Two trailing paragraphs and the closing brace end the RTF document that was
					// opened by the header.
					sText += @"\par" + "\r\n" + @"\par" + "\r\n}";
					richTextDescription.Rtf = sText;
					richTextDescription.SelectionFont = DescriptionFont;
				}

				// Remaining time until event
				if (SelectedItem.Date.Ticks-DateTime.Now.Ticks > 0)
				{
					// Example: 25 hours 30 minutes left gives TotalHours 25.5, which is over 24,
					// so the label shows "1 days, 1 hours"; with 3 hours 20 minutes left it shows
					// "3 hours, 0 minutes"... more precisely "3 hours, 20 minutes".
					System.TimeSpan span = new TimeSpan(SelectedItem.Date.Ticks-DateTime.Now.Ticks);
					// Over 24 hours shows the whole days plus the hour component, e.g. 1 day 3
					// hours shows "1 days, 3 hours".
					if (span.TotalHours > 24)
					{
						labelRemaining.Text = "This event occurs in " + span.Days + " days, " + span.Hours + " hours.";
					}
					else
					{
						labelRemaining.Text = "This event occurs in " + span.Hours + " hours, " + span.Minutes + " minutes.";
					}
					checkNotify.Enabled = true;
				}
				else
				{
					// The notify box is disabled once the start time has passed, since the monitor
					// no longer schedules anything for the event.
					checkNotify.Enabled = false;
					labelRemaining.Text = "This event is in progress or has finished.";
				}

				// Automatic notify
				checkNotify.Checked = SelectedItem.Notify;
			}
			else
			{
				richTextDescription.Clear();
				richTextDescription.Enabled = false;
				// Setting Checked to false while nothing is selected leaves the event data alone,
				// because checkNotify_CheckedChanged returns when SelectedItem is null.
				checkNotify.Checked = false;
				checkNotify.Enabled = false;
				// Is the selected day empty?
				if (comboEvents.Items.Count == 0)
					labelRemaining.Text = "No events on this day.";
				else	// or is no event item selected?
					labelRemaining.Text = "";
			}

		
		}

		// If any upcoming events match the auto-notify strings - enable the notify flag
		private void ApplyNotifyTags()
		{
			// Runs on the UI thread but locks like the workers, because the merge in
			// backgroundWorker1_DoWork changes the same list.
			lock(this)
			{
				foreach (LiquidEvent e in LiquidEvents)
				{
					// Skip notify-all tests for passed events
					if (e.Date < DateTime.Now)
						continue;
					foreach (String n in AutoNotifyStrings)
					{
						// A string matches if it is "*", if it is contained in the name or short
						// title ignoring case, or if it equals the event type ignoring case; for
						// example "finals" matches the name "Grand Finals". A match only turns
						// Notify on and never turns it off.
						if (n == "*" 
							|| e.Name.ToLower().Contains(n.ToLower()) 
							|| e.EventType.ToLower() == n.ToLower() 
							|| e.ShortTitle.ToLower().Contains(n.ToLower()))
						{
							e.Notify = true;
							break;
						}
					}
				}
			}
		}
		
		// This method handles updating the events array, 
		// and updating the UI if any changes occur.
		// Since the Settings object is modal,
		// this method is called after it closes.
		private void UpdateNotifySettings()
		{
			// An empty ETag forces a re-download
			if (LiquidSettings.lastEtag == "")
			{
				// Remove any old events
				LiquidEvents.Clear();
				// UpdateBoldedDates is needed after removing the dates, otherwise the calendar
				// keeps showing the old bold days.
				monthCalendar.RemoveAllBoldedDates();
				monthCalendar.UpdateBoldedDates();
				comboEvents.Items.Clear();
				richTextDescription.Clear();
				
				// Launch update thread
				backgroundHTTPUpdater.RunWorkerAsync();
			}
			else
			{
				// With an ETag kept, the existing events are only re-checked against the possibly
				// changed auto-notify strings.
				ApplyNotifyTags();
			}

			// Refreshes the shown event, since its Notify flag may have changed.
			RefreshVisibleInformation();
		}
		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			// Display the settings form
			Settings = new frmSettings();
			// ShowDialog blocks until the settings form closes, so UpdateNotifySettings sees the
			// values it stored.
			Settings.ShowDialog(this);
			
			UpdateNotifySettings();
		}

		private void UpdateCalendar()
		{
			// Invoke ourselves on the main thread
			if (monthCalendar.InvokeRequired)
			{
				// Called from the HTTP worker after a merge, so it re-posts itself to the UI
				// thread.
				Invoke(new UpdateCallback(UpdateCalendar));
				return;
			}

			monthCalendar.RemoveAllBoldedDates();

			lock(this)
			{
				// Update the calendar to reflect the new dates
				foreach (LiquidEvent i in Form1.LiquidEvents)
				{
					// Only dates from now on are bolded, so events that have passed are not
					// highlighted.
					if (i.Date >= DateTime.Now)
						monthCalendar.AddBoldedDate(i.Date);
				}
			}

			monthCalendar.UpdateBoldedDates();
		}

		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs dwea)
		{
			{
				XmlDocument doc = new XmlDocument();

				// A conditional GET: with a stored ETag the If-None-Match header lets the server
				// answer Not Modified, and an empty ETag, as set for a forced reload, sends no
				// header and fetches the whole file.
				HttpWebRequest httpwebrequest = (HttpWebRequest)WebRequest.Create("http://www.teamliquid.net/calendar/xml/calendar.xml");
				if (LiquidSettings.lastEtag != null && LiquidSettings.lastEtag != "")
					httpwebrequest.Headers.Add("If-None-Match", LiquidSettings.lastEtag);
				httpwebrequest.UserAgent = "LiquidNotify/1.0";
				httpwebrequest.Headers.Add("Cache-Control", "no-cache");
				httpwebrequest.KeepAlive = false;

				HttpWebResponse response;
				try
				{
					response = (HttpWebResponse)httpwebrequest.GetResponse();
				}
				catch (WebException)
				{
					// A failed request leaves the events, the ETag and the UI unchanged until the
					// next attempt.
					return;
				}


				if (response.StatusCode != HttpStatusCode.NotModified)
				{
					char[] cCharBuffer =  new char[ 1024 ];
					// The response is copied to calendar.xml in 1024-character chunks and parsed
					// from disk afterwards; the ETag is stored only after the copy has finished.
					FileStream calendar = new FileStream(Application.UserAppDataPath + "\\calendar.xml", FileMode.Create);
					StreamReader sR = new StreamReader(response.GetResponseStream());
					StreamWriter sW = new StreamWriter(calendar);

					try
					{
						while (!sR.EndOfStream)
						{
							int iRead = sR.Read(cCharBuffer, 0, cCharBuffer.Length);
							sW.Write(cCharBuffer, 0, iRead);

						}
					}
					finally
					{
						sR.Close();
						sW.Close();
					}

					LiquidSettings.lastEtag = response.Headers.Get("ETag");
				}
				else
				{
					// Not Modified means the events are already up to date, so no merge and no UI
					// update takes place.
					return;
				}
				try
				{
					// If the XML does not parse, the method returns before any event is touched.
					doc.Load(Application.UserAppDataPath + "\\calendar.xml");
				}
				catch (Exception)
				{
					return;
				}

				XmlNodeReader nr = new XmlNodeReader(doc);
				// MoveToContent places the reader on the root element, so the first Read below
				// moves to its first child, which is expected to be a month.
				nr.MoveToContent();


				// Parse the XML
				// Mark all events for re-verification
				lock(this)
				{
					// Mark-and-sweep merge: every known event is first marked unverified, each
					// event found in the feed is marked verified, and unverified ones are removed
					// afterwards.
					for (int i = 0; i < LiquidEvents.Count; i++)
					{
						((LiquidEvent)LiquidEvents[i]).Verified = false;
					}

					while (nr.Read())
					{
						if (nr.IsStartElement())
						{
							// Only months are expected here
							if (nr.Name != "month")
								return;

							string daynum;
							string monthnum = nr["num"];
							string monthyear = nr["year"];

							// Read each day
							while (nr.Read())
							{
								// Each nested loop stops at the first node with a different name,
								// so month, day and event elements must follow directly one after
								// another in this order.
								if (nr.Name != "day")
									break;

								daynum = nr["num"];

								while (nr.Read())
								{
									if (nr.Name != "event")
										break;
									string eventHour = nr["hour"];
									string eventMinute = nr["minute"];

									string type = "";
									string shorttitle = "";
									string title = "";
									string dscrp = "";
									string eventID = "";

									// Reads the child elements of one event until a node that is
									// not a start element, such as the closing event tag, is
									// reached; child names not listed are skipped.
									while (true)
									{
										nr.Read();
										if (!nr.IsStartElement())
											break;
										if (nr.Name == "type")
										{
											type = nr.ReadString();
										}
										else if (nr.Name == "title")
										{
											title = nr.ReadString();
										}
										else if (nr.Name == "short-title")
										{
											shorttitle = nr.ReadString();
										}
										else if (nr.Name == "description")
										{
											dscrp = nr.ReadString();
										}
										else if (nr.Name == "event-id")
										{
											eventID = nr.ReadString();
										}
									}


									// The parts are joined as "year-month-day hour:minute:00", for
									// example "2009-5-7 20:30:00", and the LiquidEvent constructor
									// receives this string.
									String eventDate = monthyear + "-" + monthnum + "-"  + daynum + " " + eventHour + ":" + eventMinute + ":00" ;

								    LiquidEvent e = new LiquidEvent(title, eventDate, dscrp, shorttitle, type, eventID);

									// Already exists in our DB?
									Boolean bFound = false;
									// Events are matched by EventID. A known event takes the new
									// text and date but keeps its Notify and Notified flags, so
									// choices the user made survive a reload.
									foreach (LiquidEvent l in LiquidEvents)
									{
										if (e.EventID == l.EventID)
										{
											bFound = true;
											l.ShortTitle = e.ShortTitle;
											l.EventType = e.EventType;
											l.Date = e.Date;
											l.Name = e.Name;
										    l.setDescription(dscrp);
											l.Verified = true;
											break;
										}
									}

									// An event that has already started, new or known, has all
									// stages marked done and Notify cleared.
									if (e.Date < DateTime.Now)
									{
										e.Notified[0] = e.Notified[1] = e.Notified[2] = true; //Don't notify for passed events
										e.Notify = false;
									}
									else if (!bFound) // Must be non-passive, so process notifyall
									{
										// Is this an event we want to be notified about?
										foreach (String n in AutoNotifyStrings)
										{
											if (n == "*" || e.Name.ToLower().Contains(n.ToLower()) 
												|| e.EventType.ToLower() == n.ToLower() 
												|| e.ShortTitle.ToLower().Contains(n.ToLower()))
											{
												e.Notify = true;
												break;
											}
										}
									}

									if (!bFound)
									{
										e.Verified = true;
										LiquidEvents.Add(e);
									}
                    
								}
							} // Find next event
						}
					} // Read all nodes
				} // End ArrayList lock block

				// Trim all non-verified events
				lock(this)
				for (int i = 0; i < LiquidEvents.Count; i++)
				{
					if (!((LiquidEvent)LiquidEvents[i]).Verified)
					{
						// After RemoveAt the next element moves into index i, so i is decremented
						// to check it. For example, with [A, B, C] and A and B unverified, A is
						// removed at 0, then B, which has moved to 0, is removed on the next pass.
						LiquidEvents.RemoveAt(i);
						i--;
					}
				}
				
				// Both methods marshal themselves to the UI thread, because this runs on the
				// worker.
				UpdateCalendar();
				UpdateComboBox();
			}
		}
 
		private void Form1_Shown(object sender, System.EventArgs e)
		{

			// Both workers start once the form is shown, so their Invoke calls have a window
			// handle to post to.
			backgroundHTTPUpdater.RunWorkerAsync();
			backgroundEventMonitor.RunWorkerAsync();
		}
		
		// This method will update comboEvents based on
		// the selected day on the calendar.
		// Also updates the label, depending on day
		// Also this filters the matching days
		private void UpdateComboBox()
		{
			// Invoke ourselves on the main thread
			if (comboEvents.InvokeRequired)
			{
				Invoke(new UpdateCallback(UpdateComboBox));
				return;
			}

			// The current selection is kept so that it can be restored after the list is rebuilt
			// for the newly selected day.
			LiquidEvent lastItem = (LiquidEvent)comboEvents.SelectedItem;

			comboEvents.Items.Clear();

			lock(this)
			foreach (LiquidEvent i in LiquidEvents)
			{
				// DayOfYear together with Year picks the events on the calendar's selected date,
				// for example the 126th day of the selected year.
				if (i.Date.DayOfYear == monthCalendar.SelectionStart.DayOfYear)
				{
					if (i.Date.Year == monthCalendar.SelectionStart.Year)
					{
						comboEvents.Items.Add(i);
					}
				}
			}

			// ArrayList.Adapter sorts the combo box items in place using the items' own
			// comparison.
			ArrayList.Adapter(comboEvents.Items).Sort();

			// The group caption shows the number of events on that day, for example "&Events (3)";
			// the & marks the access key.
			groupEvent.Text = "&Events (" + comboEvents.Items.Count + ")";

			if (comboEvents.Items.Count > 0)
			{
				comboEvents.Enabled = true;


			// Restore the selected item after changing months
			if (lastItem != null && comboEvents.Items.Contains(lastItem))
			{
				comboEvents.SelectedItem = lastItem;
			}
			else  // otherwise select the item at index 0
			{
				// Force the selected item to change even if it's the same object
				lastSelectedItem = null;
				comboEvents.SelectedItem = comboEvents.Items[0];
			}
			}
			else
			{
				comboEvents.Enabled = false;
			}

			// Also covers an empty day, where the else branch of RefreshVisibleInformation shows
			// the "no events" text.
			RefreshVisibleInformation();
		}

		private void monthCalendar_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs ev)
		{
			UpdateComboBox();
		}

		private void comboEvents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// We could call this method when the combobox is empty
			if (this.comboEvents.SelectedItem == null)
				return;

			RefreshVisibleInformation();
		}

		private void SaveSettings()
		{
			/*
			 * File format for events.dat:
			 * int32 - file version
			 * BinaryFormatter blob containing the event list
			 * 
			 * File format for settings.dat:
			 * int32 - version number
			 * ArrayList - autoNotify strings
			 * structure - Notification settings
			 * int32 - saved window state (0 - normal, 1 - minimized); the rest is only written for 0
			 * int32 - Window width
			 * int32 - Window height
			 * Point - Window coordinates
			 */

			// Store the current events list
			FileStream fs = new FileStream(Application.UserAppDataPath + "\\events.dat", FileMode.Create);
			// The write order here is what the constructor reads back; for a normal or maximized
			// window the width, height and location are stored, for a minimized one only the
			// state.
			BinaryFormatter bf = new BinaryFormatter();
				
			try
			{
				// Write the version
				bf.Serialize(fs, eventsFileVersion);

				// Write the event list
				bf.Serialize(fs, LiquidEvents);
			}
			catch (SerializationException ex)
			{
				Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
				// The exception is logged and rethrown; the finally block still closes the file,
				// which may then be partly written.
				throw;
			}
			finally
			{
				fs.Close();
			}
		

             fs = new FileStream(Application.UserAppDataPath + "\\settings.dat", FileMode.Create);
			bf = new BinaryFormatter();

			try
			{
				// Serialize version number (int32)
				bf.Serialize(fs, settingsFileVersion);
				// Serialize "autonotify strings" (ArrayList)
				bf.Serialize(fs, AutoNotifyStrings);
				// Serialize settings structure
				bf.Serialize(fs, LiquidSettings);
				// Serialize window state
				if (WindowState != FormWindowState.Minimized)
				{
					// Any state other than minimized, maximized included, is saved as Normal
					// together with the current size and location.
					bf.Serialize(fs, (int)FormWindowState.Normal);
					bf.Serialize(fs, this.Width);
					bf.Serialize(fs, this.Height);
					bf.Serialize(fs, Location);
				}
				else
				{
					bf.Serialize(fs, (int)FormWindowState.Minimized);
				}
			}
			catch (SerializationException ex)
			{
				Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
				throw;
			}
			finally
			{
				fs.Close();
			}

			// Dispose the mutex, so that LN can restart
			if (lnMutex != null)
			{
				// Releases the single-instance mutex after both files are written, so a new
				// instance starting at this point reads the saved data.
				lnMutex.ReleaseMutex(); // do NOT trust the CLR to do this safely and promptly
				lnMutex.Close();
			}
		}
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void restoreWindow()
		{
			// Clears the WS_EX_TOOLWINDOW bit that Form1_Resize sets, so the window shows in the
			// taskbar and Alt+Tab again.
			int window_style = GetWindowLong(this.Handle, GWL_EXSTYLE);
			SetWindowLong(this.Handle, GWL_EXSTYLE, window_style & ~WS_EX_TOOLWINDOW);
	
			this.ShowInTaskbar = true;
			notifyIcon1.Visible = false;
			
			// Catches up on a refresh that the monitor skipped while the window was minimized.
			if (deferredRefresh)
			{
				RefreshVisibleInformation();
				deferredRefresh = false;
			}
		}

		private void Form1_Resize(object sender, System.EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized)
			{
				// When minimized, the form leaves the taskbar and only the tray icon remains; the
				// tool-window style also hides it from Alt+Tab.
				ShowInTaskbar = false;
				notifyIcon1.Visible = true;

				int window_style = GetWindowLong(this.Handle, GWL_EXSTYLE);
				SetWindowLong(this.Handle, GWL_EXSTYLE, window_style | WS_EX_TOOLWINDOW);
				
			}
			else if (WindowState == FormWindowState.Normal)
			{
				restoreWindow();
			}
		}

		private void notifyIcon1_Click(object sender, System.EventArgs e)
		{
			// The window state is set to Normal first; restoreWindow then brings back the taskbar
			// entry and hides the tray icon.
			WindowState = FormWindowState.Normal;
			restoreWindow();
		}

		private void checkNotify_CheckedChanged(object sender, System.EventArgs e)
		{//Update user-notification settings
			LiquidEvent i = (LiquidEvent)comboEvents.SelectedItem;

			if (i == null)
				return;
			
			// Only the Notify flag changes; the Notified stage flags stay as they are, so stages
			// that already fired do not fire again.
			i.Notify = checkNotify.Checked;
		}
		
		// This method pops up a MessageBox and restores taskbar state afterwards
		private void ShowMessageBox(string MessageText)
		{
			// The previous ShowInTaskbar value is restored after the modal box closes, so a
			// minimized window stays out of the taskbar.
			bool showInTaskbar = ShowInTaskbar;
			ShowInTaskbar = true;	//Popup will be hidden w/o taskbar listing

			MessageBox.Show(this, MessageText
				, "Event Schedule", MessageBoxButtons.OK, 
				MessageBoxIcon.Information);

			ShowInTaskbar = showInTaskbar;
		}

		// This method handles notifications
		// It requires an arraylist of LiquidEvents
		private void RunNotify(ArrayList list)
		{
			// Runs on the monitor thread. The notices of all events in the list are gathered into
			// a single balloon and a single message box, and a sound is played at most once.
			SoundPlayer sp = null;
			String TrayNotifyTitle = "";
			String TrayNotifyText = "";
			String MsgNotify = "";
			foreach (LiquidEvent i in list)
			{
				System.TimeSpan span = new System.TimeSpan(i.Date.Ticks-DateTime.Now.Ticks);

				// Events whose time has come are reported as starting; for them only, a
				// SoundPlayer is created from soundPath, and a path that fails to load leaves sp
				// unchanged.
				if (i.Date <= DateTime.Now)
				{
					// Prepare a sound, played once after all events are processed
					if (LiquidSettings.soundPath != "")
					{
						try
						{
							sp = new SoundPlayer(LiquidSettings.soundPath);
						}
						catch (Exception)
						{
							;
						}
					}
					if (LiquidSettings.doTrayNotify)
					{
						// The balloon tool tip should be preserved if possible
						if (TrayNotifyText != "")
						{
							// With more than one starting event the title becomes generic and the
							// texts are separated by blank lines.
							TrayNotifyTitle = "Events Starting!";
							TrayNotifyText += "\r\n\r\n";
						}
						else
						{
							TrayNotifyTitle = i.Name + " Starting!";
						}
						TrayNotifyText += i.ShortTitle + " is starting!";
					}
					if (LiquidSettings.doMessageNotify)
					{
						if (MsgNotify != "")
						{
							MsgNotify += "\r\n\r\n";
						}
						string desc = i.Description;
						// tlpd tags are removed from the message-box text because the box shows
						// plain text, not RTF.
						Regex r = new Regex(@"\[/?tlpd.*?\]");
						desc = r.Replace(desc, "");
						MsgNotify += "Event '" + i.Name + "' is starting!" + "\r\n" + desc;
					}

				}
				else
				{
					if (LiquidSettings.doTrayNotify)
					{
						// The balloon tool tip should be preserved if possible
						if (TrayNotifyText != "")
						{
							TrayNotifyText += "\r\n\r\n";
						}
						else
						{
							// For upcoming events the title is the name of the first event added,
							// and later ones are only added to the text.
							TrayNotifyTitle = i.Name;
						}
						notifyIcon1.Visible = true;
						// Minutes are rounded up, so 9.2 minutes left shows "10 minutes".
						TrayNotifyText += i.ShortTitle
							+ " is starting in " + Math.Ceiling(span.TotalMinutes) + " minutes.";
					}
					if (LiquidSettings.doMessageNotify)
					{
						if (MsgNotify != "")
						{
							MsgNotify += "\r\n\r\n";
						}
						MsgNotify += "Event '" + i.Name + "' is starting in " + Math.Ceiling(span.TotalMinutes) + " minutes.";

					}
				}
			}
			if (TrayNotifyText != "")
			{
				// Display it
				notifyIcon1.Visible = true;
				// The title is cut to 60 characters followed by "...", for a total of 63.
				if (TrayNotifyTitle.Length > 60)
				{
					TrayNotifyTitle = TrayNotifyTitle.Substring(0,60);
					TrayNotifyTitle += "...";
				}
				// The balloon is asked to stay for 15000 ms, that is 15 seconds.
				notifyIcon1.ShowBalloonTip(15000, TrayNotifyTitle, TrayNotifyText, ToolTipIcon.Info);
			}
			if (sp != null)
				sp.Play(); //Play, don't stream - the AV may not be formatted for streaming!

			
		
			if (MsgNotify != "")
			{
				// The message box is shown through Invoke on the UI thread, so this worker waits
				// until the user closes it.
				this.Invoke(new MessageBoxCallback(ShowMessageBox), new Object[]{MsgNotify});
			}

		}

        // Event monitor thread
        // Refreshes calendar at start of each minute
		private void backgroundWorker2_DoWork(object sender, System.ComponentModel.DoWorkEventArgs ev)
		{//DO NOT create winforms here - MUST invoke!
			// Counts the one-minute passes; at 120 the calendar download is started again and the
			// count resets.
			int UpdateCount = 0; //Re-download the calendar every 120 minutes
			try
			{
				ArrayList comingSoon = new ArrayList();
				
				while(true)
				{
					// Each pass sleeps for a full minute before it does anything, so the first
					// check comes one minute after the form is shown.
					Thread.Sleep(60000); // Sleep for 60 seconds, so it runs on a minute boundary
					if (WindowState == FormWindowState.Normal)
					{
						RefreshVisibleInformation();
					}
					else
					{
						deferredRefresh = true;
					}

				 	// Setup time, because first "x minutes" should be > x minutes
					DateTime firstTime = DateTime.Now.AddMinutes(LiquidSettings.numMinutesOne);
					DateTime secondTime = DateTime.Now.AddMinutes(LiquidSettings.numMinutesTwo);

					// Determine the next soonest event
					long lowestDate = long.MaxValue;
					LiquidEvent nextEvent = null;

					// Build the "coming soon" list
					comingSoon.Clear();	
					lock(this)
					foreach (LiquidEvent i in Form1.LiquidEvents)
					{
						// Events with Notify off are skipped entirely, and they are also left out
						// of the next-event search below.
						if (!i.Notify)
							continue;
							// Trigger notification
						if (i.Date <= DateTime.Now && !i.Notified[0])
						{
							if (LiquidSettings.doEventNotify)
								comingSoon.Add(i);
							i.Notify = false; //Do not trigger future notifications
							i.Notified[0] = true;
						}
						else if (LiquidSettings.numMinutesOne > 0 && i.Date <= firstTime && !i.Notified[1])
						{
							comingSoon.Add(i);
							i.Notified[1] = true;
						}
						else if (LiquidSettings.numMinutesTwo > 0 && i.Date <= secondTime && !i.Notified[2])
						{
							comingSoon.Add(i);
							i.Notified[2] = true;
						}

						// Have to calculate the time span twice
						long t = i.Date.Ticks - DateTime.Now.Ticks;
						// Calculate next upcoming event
						if ((t > 0) && (t < lowestDate))
						{
							nextEvent = i;
							lowestDate = t;
						}
					}
					if (comingSoon.Count > 0 )
						RunNotify(comingSoon);
					String n = "";
					if (nextEvent != null)
					{
						TimeSpan t = new TimeSpan(nextEvent.Date.Ticks - DateTime.Now.Ticks);
						if (t.Days > 0)
						{
							// Example: 1 day, 0 hours and 5 minutes gives "1d 5m until Name"; zero
							// days and zero hours are left out, while minutes are always shown.
							n += t.Days + "d ";
						}
						if (t.Hours > 0)
						{
							n += t.Hours + "h ";
						}
						n += t.Minutes + "m until " + nextEvent.Name;
						// NotifyIcon.Text throws when longer than 63 characters, and 60 characters
						// plus "..." stays within that limit.
						if (n.Length > 60)
						{
							n = n.Substring(0,60);
							n += "...";
						}
						notifyIcon1.Text = n;						
					}


					UpdateCount++;
					if (UpdateCount == 120)
					{
						UpdateCount = 0;
						// The HTTP worker is started again from this thread every 120 passes, that
						// is about every two hours.
						backgroundHTTPUpdater.RunWorkerAsync();
					}
				}
			}
			catch (System.Exception e)
			{
				// Any exception ends the endless loop, so once this box is closed no more
				// notifications or refreshes run until restart.
				System.Windows.Forms.MessageBox.Show(this,
					"An exception occured. Please post this information in the Liquid Notify thread.\r\n\r\n" + e,
					e.Message,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		private void Form1_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Settings are written once the form has closed, and this also releases the
			// single-instance mutex.
			SaveSettings();
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://teamliquid.net/");
		}
		
		private void richTextDescription_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Only open web and mail links from the downloaded description
			Uri uri;
			if (Uri.TryCreate(e.LinkText, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto))
				Process.Start(uri.AbsoluteUri);
			else if (e.LinkText != null && e.LinkText.StartsWith("www.", StringComparison.OrdinalIgnoreCase)
				&& Uri.TryCreate("http://" + e.LinkText, UriKind.Absolute, out uri))
				Process.Start(uri.AbsoluteUri);
		}

		private void groupEvent_Enter(object sender, System.EventArgs e)
		{
			comboEvents.Focus();
		}

		private void groupDate_Enter(object sender, System.EventArgs e)
		{
			monthCalendar.Focus();
		}

		private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The Tag is the lookup link built when the description was shown.
			Process.Start((string)e.ClickedItem.Tag);
		}

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.GroupBox groupEvent;
		private System.Windows.Forms.ComboBox comboEvents;
		private System.Windows.Forms.CheckBox checkNotify;
		private System.Windows.Forms.Label labelRemaining;
		private System.Windows.Forms.RichTextBox richTextDescription;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.GroupBox groupDate;
		private System.Windows.Forms.MonthCalendar monthCalendar;
		/// <summary>
		/// Public, unlike the other workers, and started from Form1_Shown, after a forced reload in
		/// UpdateNotifySettings, and every 120 monitor passes.
		/// </summary>
		public System.ComponentModel.BackgroundWorker backgroundHTTPUpdater;
		private System.ComponentModel.BackgroundWorker backgroundEventMonitor;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;



		#region Window Functions

		delegate void MessageBoxCallback(String text);
		delegate void UpdateCallback();


		private const int GWL_EXSTYLE = -20;
		/// <summary>
		/// 128 is 0x80, the extended window style bit that Form1_Resize sets and restoreWindow
		/// clears.
		/// </summary>
		private const int WS_EX_TOOLWINDOW = 128;
		private const int WS_EX_APPWINDOW = 0x00040000;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr window, int index, int value);
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr window, int index);
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on explicit disposal; the base class handles
			// the rest either way.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.groupEvent = new System.Windows.Forms.GroupBox();
			this.labelRemaining = new System.Windows.Forms.Label();
			this.richTextDescription = new System.Windows.Forms.RichTextBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.comboEvents = new System.Windows.Forms.ComboBox();
			this.checkNotify = new System.Windows.Forms.CheckBox();
			this.btnExit = new System.Windows.Forms.Button();
			this.btnSettings = new System.Windows.Forms.Button();
			this.groupDate = new System.Windows.Forms.GroupBox();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.monthCalendar = new System.Windows.Forms.MonthCalendar();
			this.backgroundHTTPUpdater = new System.ComponentModel.BackgroundWorker();
			this.backgroundEventMonitor = new System.ComponentModel.BackgroundWorker();
			this.groupEvent.SuspendLayout();
			this.groupDate.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Liquid Notify";
			this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
			// 
			// groupEvent
			// 
			this.groupEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupEvent.Controls.Add(this.labelRemaining);
			this.groupEvent.Controls.Add(this.richTextDescription);
			this.groupEvent.Controls.Add(this.comboEvents);
			this.groupEvent.Controls.Add(this.checkNotify);
			this.groupEvent.Location = new System.Drawing.Point(258, 18);
			this.groupEvent.Name = "groupEvent";
			this.groupEvent.Size = new System.Drawing.Size(235, 229);
			this.groupEvent.TabIndex = 3;
			this.groupEvent.TabStop = false;
			this.groupEvent.Text = "&Events";
			this.groupEvent.Enter += new System.EventHandler(this.groupEvent_Enter);
			// 
			// labelRemaining
			// 
			this.labelRemaining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelRemaining.AutoSize = true;
			this.labelRemaining.Enabled = false;
			this.labelRemaining.Location = new System.Drawing.Point(6, 181);
			this.labelRemaining.Name = "labelRemaining";
			this.labelRemaining.Size = new System.Drawing.Size(0, 13);
			this.labelRemaining.TabIndex = 10;
			this.labelRemaining.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// richTextDescription
			// 
			this.richTextDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.richTextDescription.ContextMenuStrip = this.contextMenuStrip;
			this.richTextDescription.Enabled = false;
			this.richTextDescription.Location = new System.Drawing.Point(10, 46);
			this.richTextDescription.MaxLength = 8192;
			this.richTextDescription.Name = "richTextDescription";
			this.richTextDescription.ReadOnly = true;
			this.richTextDescription.Size = new System.Drawing.Size(218, 132);
			this.richTextDescription.TabIndex = 5;
			this.richTextDescription.Text = "";
			this.richTextDescription.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextDescription_LinkClicked);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.ShowImageMargin = false;
			this.contextMenuStrip.Size = new System.Drawing.Size(36, 4);
			this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
			// 
			// comboEvents
			// 
			this.comboEvents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboEvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboEvents.FormattingEnabled = true;
			this.comboEvents.Location = new System.Drawing.Point(10, 19);
			this.comboEvents.Name = "comboEvents";
			this.comboEvents.Size = new System.Drawing.Size(219, 21);
			this.comboEvents.TabIndex = 4;
			this.comboEvents.SelectedIndexChanged += new System.EventHandler(this.comboEvents_SelectedIndexChanged);
			// 
			// checkNotify
			// 
			this.checkNotify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkNotify.AutoSize = true;
			this.checkNotify.Enabled = false;
			this.checkNotify.Location = new System.Drawing.Point(10, 206);
			this.checkNotify.Name = "checkNotify";
			this.checkNotify.Size = new System.Drawing.Size(149, 17);
			this.checkNotify.TabIndex = 6;
			this.checkNotify.Text = "&Notify me about this event";
			this.checkNotify.UseVisualStyleBackColor = true;
			this.checkNotify.CheckedChanged += new System.EventHandler(this.checkNotify_CheckedChanged);
			// 
			// btnExit
			// 
			this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnExit.Location = new System.Drawing.Point(177, 224);
			this.btnExit.MinimumSize = new System.Drawing.Size(75, 23);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(75, 23);
			this.btnExit.TabIndex = 8;
			this.btnExit.Text = "E&xit";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnSettings
			// 
			this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSettings.Location = new System.Drawing.Point(12, 224);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(75, 23);
			this.btnSettings.TabIndex = 7;
			this.btnSettings.Text = "&Settings...";
			this.btnSettings.UseVisualStyleBackColor = true;
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// groupDate
			// 
			this.groupDate.Controls.Add(this.linkLabel1);
			this.groupDate.Controls.Add(this.monthCalendar);
			this.groupDate.Location = new System.Drawing.Point(12, 18);
			this.groupDate.Name = "groupDate";
			this.groupDate.Size = new System.Drawing.Size(240, 202);
			this.groupDate.TabIndex = 1;
			this.groupDate.TabStop = false;
			this.groupDate.Text = "&Date";
			this.groupDate.Enter += new System.EventHandler(this.groupDate_Enter);
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(11, 14);
			this.linkLabel1.Location = new System.Drawing.Point(6, 183);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(138, 17);
			this.linkLabel1.TabIndex = 9;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Powered by teamliquid.net";
			this.linkLabel1.UseCompatibleTextRendering = true;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// monthCalendar
			// 
			this.monthCalendar.Location = new System.Drawing.Point(7, 19);
			this.monthCalendar.MaxSelectionCount = 1;
			this.monthCalendar.Name = "monthCalendar";
			this.monthCalendar.TabIndex = 2;
			this.monthCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar_DateChanged);
			// 
			// backgroundHTTPUpdater
			// 
			this.backgroundHTTPUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			// 
			// backgroundEventMonitor
			// 
			this.backgroundEventMonitor.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker2_DoWork);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(505, 259);
			this.Controls.Add(this.groupDate);
			this.Controls.Add(this.btnSettings);
			this.Controls.Add(this.groupEvent);
			this.Controls.Add(this.btnExit);
			this.DoubleBuffered = true;
			this.MinimumSize = new System.Drawing.Size(521, 297);
			this.Name = "Form1";
			this.Text = "Liquid Notify";
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.groupEvent.ResumeLayout(false);
			this.groupEvent.PerformLayout();
			this.groupDate.ResumeLayout(false);
			this.groupDate.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
