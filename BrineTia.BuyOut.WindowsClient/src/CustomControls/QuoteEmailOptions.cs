/*
 * Keeps a list of files to attach, shown in a list view where each item's key and tag hold the
 * file's full path. The toolbar buttons and the Insert and Delete keys use the same attach and
 * remove helpers. Attachments reads that list from the tags or replaces it. The address and Excel
 * properties only hold values that callers set.
 */
using BrineTia.Common.WindowsClient;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    public partial class QuoteEmailOptions : UserControl
    {
        public QuoteEmailOptions()
        {
            InitializeComponent();
        }

        public string FromEmail { get; set; } = "";
        public string CcEmail { get; set; } = "";
        public string BccEmail { get; set; } = "";
        public bool SendAsExcel { get; set; } = false;

        /// <summary>
        /// Each get builds a new list from the items' tags, in display order. A set clears the view
        /// and adds each path through zzAddFile without the duplicate check, so a repeated path
        /// appears twice.
        /// </summary>
        public List<string> Attachments
        {
            get
            {
                List<string> attachments = new List<string>();

                foreach ( ListViewItem attachmentItem in this.lvAttachments.Items )
                {
                    attachments.Add( ( string ) attachmentItem.Tag );
                }

                return attachments;
            }

            set
            {
                this.lvAttachments.Items.Clear();

                foreach ( string file in value )
                {
                    zzAddFile( file );
                }
            }
        }

        private void cmAddAttachment_Click ( object sender, EventArgs e )
        {
            zzAttachFile();
        }

        private void zzAttachFile ()
        {
            if ( this.openFileDialog1.ShowDialog( this ) != DialogResult.OK )
            {
                return;
            }

            string fileName = this.openFileDialog1.FileName;

            // ListView key lookup ignores case, so C:\A.txt and c:\a.txt count as the same
            // attachment.
            if ( this.lvAttachments.Items.ContainsKey( fileName.ToUpper() ) )
            {
                Messaging.Alert( this, "File is already attached", "Attach File" );
            }
            else
            {
                zzAddFile( fileName );
            }
        }

        private void zzAddFile ( string fileName )
        {
            // C:\Quotes\req.pdf is keyed and tagged by its full path but shows as req.pdf, with
            // image index 0.
            ListViewItem file = this.lvAttachments.Items.Add( fileName,Path.GetFileName( fileName ),0 );
            file.Tag = fileName;
            file.ToolTipText = fileName;
            file.BackColor = Color.LightGray;
        }

        private void zzRemoveFile ()
        {
            if ( this.lvAttachments.SelectedItems.Count == 0 )
            {
                return;
            }

            // When several items are selected, only the first one is removed.
            this.lvAttachments.SelectedItems[ 0 ].Remove();
        }

        private void cmRemoveAttachment_Click ( object sender, EventArgs e )
        {
            zzRemoveFile();
        }

        private void lvAttachments_KeyDown ( object sender, KeyEventArgs e )
        {
            // Any modifier key cancels the shortcut, so Shift+Delete does nothing.
            if ( e.Alt || e.Shift || e.Control )
            {
                return;
            }

            switch ( e.KeyCode )
            {
                case Keys.Insert:
                    zzAttachFile();
                    break;

                case Keys.Delete:
                    zzRemoveFile();
                    break;
            }
        }
    }
}
