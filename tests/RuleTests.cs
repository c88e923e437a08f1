/*
 * Tests drive Form1 through its controls and methods and check the results in its static
 * collections and settings. Two tests first write cache files with BinaryFormatter, then build a
 * new Form1 and check what it makes of them. The tests share these statics, so most of them seed
 * LiquidEvents, AutoNotifyStrings or LiquidSettings before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using LiquidNotify;
using Xunit;

// The rules, branches and error paths that the jobs rest on
public class RuleTests
{
	[Fact]
	public void Caches_OfAnotherVersionOrWithForeignTypesAreDeleted()
	{
		Ui.NewForm().Dispose();
		BinaryFormatter bf = new BinaryFormatter();
		using (FileStream fs = new FileStream(Ui.DataFile("events.dat"), FileMode.Create))
		{
			// Each cache file is written as a version number followed by its payload. Here the
			// events file gets 1 and the settings file gets 3, and the new Form1 below is expected
			// to reject both files and delete them.
			bf.Serialize(fs, 1);
			bf.Serialize(fs, new ArrayList { Ui.Event(1, DateTime.Now) });
		}
		using (FileStream fs = new FileStream(Ui.DataFile("settings.dat"), FileMode.Create))
		{
			bf.Serialize(fs, 3);
			bf.Serialize(fs, new Hashtable());
		}

		// Building the form is what reads the caches, so the asserts after it check that rejected
		// data never reached LiquidEvents.
		new Form1().Dispose();
		Assert.Empty(Form1.LiquidEvents);
		Assert.False(File.Exists(Ui.DataFile("events.dat")));
		Assert.False(File.Exists(Ui.DataFile("settings.dat")));
	}

	[Fact]
	public void Caches_OfAMinimizedWindowKeepTheDefaultSize()
	{
		Form1 form = Ui.NewForm();
		System.Drawing.Size defaults = form.Size;
		// The window is resized and then minimized before Close, so anything saved on closing
		// comes from a minimized window. The next Form1 must still open at the size captured
		// before the resize, while the string added here must survive.
		form.Size = new System.Drawing.Size(700, 500);
		form.WindowState = FormWindowState.Minimized;
		Form1.AutoNotifyStrings.Add("final");
		form.Close();

		Form1 next = new Form1();
		Assert.Equal(new object[] { "final" }, Form1.AutoNotifyStrings.ToArray());
		Assert.Equal(defaults, next.Size);
	}

	[Fact]
	public void RemainingTime_UnderADayInHoursAndMinutesAndAfterTheStartDisablesTheBox()
	{
		Form1 form = Ui.NewForm();
		ComboBox combo = Ui.Get<ComboBox>(form, "comboEvents");
		// Worked example: an event 2 h 5 min 30 s ahead reads "2 hours, 5 minutes", so the seconds
		// are dropped.
		LiquidEvent soon = Ui.Event(1, DateTime.Now.AddHours(2).AddMinutes(5).AddSeconds(30));
		// This event began five minutes ago, so it should show the finished text and disable
		// checkNotify.
		LiquidEvent started = Ui.Event(2, DateTime.Now.AddMinutes(-5));
		Form1.LiquidEvents.Add(soon);
		Form1.LiquidEvents.Add(started);

		Ui.ChooseDay(form, soon.Date);
		combo.SelectedItem = soon;
		Assert.Equal("This event occurs in 2 hours, 5 minutes.", Ui.Get<Label>(form, "labelRemaining").Text);

		Ui.ChooseDay(form, started.Date);
		combo.SelectedItem = started;
		Assert.Equal("This event is in progress or has finished.", Ui.Get<Label>(form, "labelRemaining").Text);
		Assert.False(Ui.Get<CheckBox>(form, "checkNotify").Enabled);
	}

	[Fact]
	public void AutoNotify_MatchesNameOrShortTitleInPartTheWholeTypeOrAllButNotPastEvents()
	{
		Form1 form = Ui.NewForm();
		// "final" matches "Winter FINAL" whatever the case, and it also matches the short title
		// "Semi-final". "tournament" matches the type "Tournament" but not "Tournaments", and the
		// past event matches nothing.
		LiquidEvent byName = Ui.Event(1, DateTime.Now.AddDays(1), "Winter FINAL", shortTitle: "WF");
		LiquidEvent byShortTitle = Ui.Event(2, DateTime.Now.AddDays(1), "Cup", shortTitle: "Semi-final");
		LiquidEvent byType = Ui.Event(3, DateTime.Now.AddDays(1), "Cup", type: "Tournament");
		LiquidEvent partOfType = Ui.Event(4, DateTime.Now.AddDays(1), "Cup", type: "Tournaments");
		LiquidEvent past = Ui.Event(5, DateTime.Now.AddDays(-1), "Old final");
		Form1.LiquidEvents.AddRange(new[] { byName, byShortTitle, byType, partOfType, past });
		Form1.LiquidSettings.lastEtag = "\"cached\"";

		Form1.AutoNotifyStrings.AddRange(new[] { "final", "tournament" });
		Ui.Call(form, "UpdateNotifySettings");
		Assert.Equal(new[] { true, true, true, false, false }, Form1.LiquidEvents.Cast<LiquidEvent>().Select(e => e.Notify));

		// Adding "*" turns on every future event, the plural type included, but still not the past
		// one.
		Form1.AutoNotifyStrings.Add("*");
		Ui.Call(form, "UpdateNotifySettings");
		Assert.Equal(new[] { true, true, true, true, false }, Form1.LiquidEvents.Cast<LiquidEvent>().Select(e => e.Notify));
	}

	[Fact]
	public void SettingsDialog_RefusesAnEmptyEntryRemovesTheSelectedOneAndCancelDiscards()
	{
		Form1 form = Ui.NewForm();
		Form1.AutoNotifyStrings.AddRange(new[] { "final", "show" });
		Form1.LiquidSettings.lastEtag = "\"cached\"";
		List<string> shown = null;

		Ui.WithSettings(form, dialog =>
		{
			ListBox list = Ui.Get<ListBox>(dialog, "listAutoNotify");
			// This entry is whitespace only, and it must be refused. Removing index 0 then drops
			// "final", which leaves "show".
			Ui.Get<TextBox>(dialog, "textAutoNotify").Text = "  ";
			Ui.Get<Button>(dialog, "btnAdd").PerformClick();
			list.SelectedIndex = 0;
			Ui.Get<Button>(dialog, "btnRemove").PerformClick();
			shown = list.Items.Cast<string>().ToList();
			Ui.Get<NumericUpDown>(dialog, "numMinutesOne").Value = 5;
			Ui.Get<CheckBox>(dialog, "checkReload").Checked = true;
			// Cancel must discard the removal, the minute value and the reload change.
			// AutoNotifyStrings, numMinutesOne and lastEtag are all checked afterwards to be as
			// they were.
			Ui.Get<Button>(dialog, "btnCancel").PerformClick();
		});
		Assert.Equal(new[] { "show" }, shown);
		Assert.Equal(new object[] { "final", "show" }, Form1.AutoNotifyStrings.ToArray());
		Assert.Equal(0, Form1.LiquidSettings.numMinutesOne);
		Assert.Equal("\"cached\"", Form1.LiquidSettings.lastEtag);
	}
}
