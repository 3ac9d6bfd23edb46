/*
 * Saves and restores each form's size, window state and location per user under HKEY_CURRENT_USER,
 * keyed by the form's Name and the entry assembly. The Load handler reads the stored values,
 * applies them and then pulls the form back onto a screen, and the FormClosing handler writes them
 * back. PersistSize and PersistLocation, both on by default, choose what is saved and restored,
 * and both steps are skipped in the designer. Registry errors during these steps are logged rather
 * than thrown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
	public partial class FormBase : System.Windows.Forms.Form
	{
		public FormBase()
		{
			InitializeComponent();
		}

		private bool mPersistSize = true;
		public bool PersistSize
		{
			get { return mPersistSize; }
			set { mPersistSize = value; }
		}

		private bool mPersistLocation = true;
		public bool PersistLocation
		{
			get { return mPersistLocation; }
			set { mPersistLocation = value; }
		}

		public Size PersistedSize
		{
			get
			{
				if (this.DesignMode)
					return this.Size;
				string key = zzFormRegistry();
				// The current width and height serve as defaults, so a form with nothing stored
				// keeps its designed size.
				return new Size(RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, key, "Width", this.Width), RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, key, "Height", this.Height));
			}
		}
		public FormWindowState PersistedState
		{
			get
			{
				if (this.DesignMode)
					return this.WindowState;
				string key = zzFormRegistry();
				FormWindowState target = this.WindowState;
				string value = RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, key, "State", target.ToString());
				// An unparseable value leaves target at FormWindowState.Normal, the enum's
				// default.
				Enum.TryParse<FormWindowState>(value, out target);
				// Minimized is stored on close but restored as Normal, so a form never reopens
				// minimized.
				if (target == FormWindowState.Minimized)
					target = FormWindowState.Normal;
				return target;
			}
		}
		public Point PersistedLocation
		{
			get
			{
				if (this.DesignMode)
					return this.Location;
				string key = zzFormRegistry();
				return new Point(RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, key, "Left", this.Left), RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, key, "Top", this.Top));
			}
		}

		public void CenterForm()
		{
			CenterForm(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea);
		}
		public void CenterForm(Rectangle relativeTo)
		{
			// Integer division centers the form: in a 1920x1040 area at the origin, an 800x600
			// form goes to (560, 220).
			this.Location = new Point(relativeTo.Left + relativeTo.Width / 2 - this.Width / 2, relativeTo.Top + relativeTo.Height / 2 - this.Height / 2);
		}

		private void FormBase_Load(object sender, EventArgs e)
		{
			if (this.DesignMode)
				return;

			zzReadFormMetrics();
		}
		private void FormBase_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (this.DesignMode)
				return;

			zzWriteFormMetrics();
		}

		private string zzFormRegistry()
		{
			// For example, form "frmOrders" in entry assembly "A.B" maps to
			// Software\BrineTia\A\B\Forms\Orders. Forms with the same Name share one key.
			string r = this.Name;
			if (r.StartsWith("frm"))
				r = r.Substring(3, r.Length - 3);
			return Path.Combine("Software", "BrineTia", ApplicationInfo.EntryAssemblyName().Replace('.', '\\'), "Forms", r);
		}
		private void zzReadFormMetrics()
		{
			try
			{
				string registryPath = zzFormRegistry();
				this.SuspendLayout();
				if (this.mPersistSize)
				{
					this.Size = PersistedSize;
					this.WindowState = PersistedState;
				}
				if (this.mPersistLocation)
					this.Location = PersistedLocation;
				else
				  if (this.StartPosition == FormStartPosition.CenterParent && this.Owner != null)
					CenterForm(new Rectangle(this.Owner.Location, this.Owner.Size));
				// Runs after size and location are set, so a stored position from a removed or
				// smaller monitor is pulled back on screen.
				zzEnsureVisible();
				this.ResumeLayout();
			}
			catch (Exception ex)
			{
				Logging.LogException(ex);
			}
		}

		/// <summary>
		/// Shares the form's metrics key, so the names Width, Height, Left, Top and State would
		/// read the stored metrics.
		/// </summary>
		public T ReadFormPreference<T>(string name, T defaultValue = default(T))
		{
			return RegistryHelper.GetRegistryValue<T>(RegistryHive.CurrentUser, zzFormRegistry(), name, defaultValue);
		}
		public void WriteFormPreference(string name, Object value, RegistryValueKind kind = RegistryValueKind.String)
		{
			RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, zzFormRegistry(), name, value, kind);
		}

		private void zzWriteFormMetrics()
		{
			try
			{
				string registryPath = zzFormRegistry();

				if (this.mPersistSize)
				{
					// While minimized, the previously stored size is written again instead of the
					// minimized window's size.
					Size mySize = (this.WindowState == FormWindowState.Minimized) ? PersistedSize : this.Size;
					RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, registryPath, "Width", mySize.Width, RegistryValueKind.DWord);
					RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, registryPath, "Height", mySize.Height, RegistryValueKind.DWord);
				}

				if (this.mPersistLocation)
				{
					// Only don't record the location when we minimize
					if (this.WindowState != FormWindowState.Minimized)
					{
						RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, registryPath, "Top", this.Top, RegistryValueKind.DWord);
						RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, registryPath, "Left", this.Left, RegistryValueKind.DWord);
					}
				}

				// State is written even when size persistence is off, but zzReadFormMetrics
				// applies it only when PersistSize is set.
				RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, registryPath, "State", this.WindowState.ToString(), RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				Logging.LogException(ex);
			}
		}

		private void zzEnsureVisible()
		{
			// Screen.FromRectangle picks the screen that overlaps the form most, or the nearest
			// one.
			Screen r = Screen.FromRectangle(this.Bounds);
			if (r == null)
				return;
			// Size is clamped first so the later shifts can fit the whole form; on a 1920-wide
			// screen at 0, a 400-wide form at Left 1800 has Right 2200, so Left becomes 1520.
			if (this.Width > r.Bounds.Width)
				this.Width = r.Bounds.Width;
			if (this.Height > r.Bounds.Height)
				this.Height = r.Bounds.Height;
			if (this.Left < r.Bounds.Left)
				this.Left = r.Bounds.Left;
			if (this.Top < r.Bounds.Top)
				this.Top = r.Bounds.Top;
			if (this.Right > r.Bounds.Right)
				this.Left = this.Left - (this.Right - r.Bounds.Right);
			if (this.Bottom > r.Bounds.Bottom)
				this.Top = this.Top - (this.Bottom - r.Bounds.Bottom);
		}
	}
}
