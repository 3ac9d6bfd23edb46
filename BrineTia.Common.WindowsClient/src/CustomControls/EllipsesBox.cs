using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient.CustomControls
{
	/// <summary>
	/// A text box with an ellipsis ("...") button on its right. The button raises ButtonClick;
	/// text changes and keys of the inner text box are raised as this control's own.
	/// </summary>
	public class EllipsesBox : UserControl
	{
		private TextBox txtText;
		private Button cmdEllipses;
		private bool mButtonVisible = true;

		public event EventHandler ButtonClick;
		protected virtual void OnButtonClick(EventArgs e)
		{
			EventHandler tempHandler = ButtonClick;
			try
			{
				tempHandler?.Invoke(this, e);
			}
			catch (Exception ex)
			{
				Logging.LogEventException(ex, nameof(ButtonClick), tempHandler);
			}
		}

		public EllipsesBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtText = new System.Windows.Forms.TextBox();
			this.cmdEllipses = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtText
			// 
			this.txtText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtText.Name = "txtText";
			this.txtText.TabIndex = 0;
			this.txtText.TextChanged += (s, e) => OnTextChanged(e);
			this.txtText.KeyDown += (s, e) => OnKeyDown(e);
			this.txtText.KeyPress += (s, e) => OnKeyPress(e);
			this.txtText.KeyUp += (s, e) => OnKeyUp(e);
			// 
			// cmdEllipses
			// 
			this.cmdEllipses.Dock = System.Windows.Forms.DockStyle.Right;
			// A small font, so the dots fit the 20 pixel high button.
			this.cmdEllipses.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 6.75F);
			this.cmdEllipses.Name = "cmdEllipses";
			this.cmdEllipses.Size = new System.Drawing.Size(24, 20);
			this.cmdEllipses.TabIndex = 1;
			this.cmdEllipses.TabStop = false;
			this.cmdEllipses.Text = "...";
			this.cmdEllipses.UseVisualStyleBackColor = true;
			this.cmdEllipses.Click += (s, e) => OnButtonClick(e);
			// 
			// EllipsesBox
			// 
			this.Controls.Add(this.txtText);
			this.Controls.Add(this.cmdEllipses);
			this.MaximumSize = new System.Drawing.Size(10000, 20);
			this.MinimumSize = new System.Drawing.Size(100, 20);
			this.Name = "EllipsesBox";
			this.Size = new System.Drawing.Size(200, 20);
			this.ResumeLayout(false);
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return txtText.Text; }
			set { txtText.Text = value; }
		}

		public bool ButtonEnabled
		{
			get { return cmdEllipses.Enabled; }
			set { cmdEllipses.Enabled = value; }
		}

		public bool ButtonVisible
		{
			get { return mButtonVisible; }
			set { mButtonVisible = value; cmdEllipses.Visible = value; }
		}

		public bool ReadOnly
		{
			get { return txtText.ReadOnly; }
			set { txtText.ReadOnly = value; }
		}

		public int SelectionStart
		{
			get { return txtText.SelectionStart; }
			set { txtText.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return txtText.SelectionLength; }
			set { txtText.SelectionLength = value; }
		}

		public HorizontalAlignment TextAlign
		{
			get { return txtText.TextAlign; }
			set { txtText.TextAlign = value; }
		}

		/// <summary>
		/// The border of the text box; None lets the control blend into a grid cell.
		/// </summary>
		public new BorderStyle BorderStyle
		{
			get { return txtText.BorderStyle; }
			set { txtText.BorderStyle = value; }
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; txtText.BackColor = value; }
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; txtText.ForeColor = value; }
		}

		public void SelectAll()
		{
			txtText.SelectAll();
		}

		/// <summary>
		/// Raises ButtonClick as a click on the button would; nothing happens while the button is
		/// hidden or disabled.
		/// </summary>
		public void PerformClick()
		{
			if (mButtonVisible && cmdEllipses.Enabled)
				OnButtonClick(EventArgs.Empty);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			txtText.Focus();
		}
	}
}
