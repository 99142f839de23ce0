/*
 * Lets the user set the writable and locked status of a group of SequenceInfo entries in one step.
 * The constructor takes the owning AdmManageSEQ window and the selected list, and LoadOptions
 * seeds the radio buttons from those entries. OK writes the chosen radios back to every entry,
 * calls ApplyStatus on each and then asks the owner to enable saving. Choosing read-only forces
 * the locked radio and disables both lock radios.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
namespace Prototype
{
	public sealed partial class AdmChooseMetadata : Window
	{
		/// <summary>
		/// The caller's list; OK changes its entries in place, so the owner sees the new values
		/// without a copy being returned.
		/// </summary>
		private List<SequenceInfo> entries = null;
		private AdmManageSEQ manageWindow = null;
		public AdmChooseMetadata(AdmManageSEQ owner, List<SequenceInfo> selectedEntries) : base()
		{
			this.InitializeComponent();
			this.Owner = owner;
			this.ResizeMode = ResizeMode.NoResize;
			this.entries = selectedEntries;
			this.manageWindow = owner;
			this.LoadOptions();
		}
		/// <summary>
		/// Preselects "Writable" only if every entry is writable, and "Unlocked" only if every entry
		/// is writable and none is locked; an empty selection therefore shows Writable and Unlocked.
		/// </summary>
		private void LoadOptions()
		{
			bool allWritable = true;
			bool allUnlocked = true;
			for (int index = 0; index < this.entries.Count; index++)
			{
				SequenceInfo entry = this.entries[index];
				allWritable = allWritable && entry.Writable;
				allUnlocked = allUnlocked && !entry.Locked;
			}
			this.WritableRadio.IsChecked = new bool?(allWritable);
			this.ReadOnlyRadio.IsChecked = new bool?(! this.WritableRadio.IsChecked.GetValueOrDefault());
			// Example: two writable entries, one of them locked, give Writable checked and Locked
			// checked; one read-only entry gives ReadOnly and Locked.
			this.UnlockedRadio.IsChecked = new bool?(allUnlocked && allWritable);
			this.LockedRadio.IsChecked = new bool?(! this.UnlockedRadio.IsChecked.GetValueOrDefault());
		}
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Disabled while the loop runs so a second click cannot apply the values twice.
			this.OkButton.IsEnabled = false;
			base.Cursor = Cursors.AppStarting;
			try
			{
				for (int index = 0; index < this.entries.Count; index++)
				{
					SequenceInfo entry = this.entries[index];
					entry.Writable = (this.WritableRadio.IsChecked == true);
					entry.Locked = (this.LockedRadio.IsChecked == true);
					// If ApplyStatus throws, the window stays open, EnableSave is skipped and the
					// finally block still restores the cursor and button.
					entry.ApplyStatus();
				}
				this.manageWindow.EnableSave();
				this.Close();
			}
			finally
			{
				base.Cursor = null;
				this.OkButton.IsEnabled = true;
			}
		}
		private void ReadOnlyRadio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				this.LockedRadio.IsEnabled = false;
				this.UnlockedRadio.IsEnabled = false;
				// A read-only entry cannot be unlocked, so the lock choice is pinned to Locked
				// before the radios are greyed out.
				this.LockedRadio.IsChecked = true;
				this.LockOptionsLabel.Opacity = 0.5;
			}
			catch
			{
			}
		}
		private void WritableRadio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				this.LockedRadio.IsEnabled = true;
				// Leaving read-only re-enables both lock radios and resets the choice to Locked.
				this.LockedRadio.IsChecked = true;
				this.UnlockedRadio.IsEnabled = true;
				this.LockOptionsLabel.Opacity = 1.0;
			}
			catch
			{
			}
		}
	}
}
