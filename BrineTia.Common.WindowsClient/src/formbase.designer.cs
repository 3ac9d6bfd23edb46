namespace BrineTia.Common.WindowsClient
{
	partial class FormBase
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBase));
			this.SuspendLayout();
			// 
			// FormBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 261);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormBase";
			this.Text = "FormBase";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBase_FormClosing);
			this.Load += new System.EventHandler(this.FormBase_Load);
			this.ResumeLayout(false);
		}
	}
}
