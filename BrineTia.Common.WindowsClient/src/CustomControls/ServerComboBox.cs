/*
 * Combines a server-name combo box with a refresh button, and shows a marquee progress bar over
 * the combo while a button-started load runs. RefreshList or the button starts a BackgroundWorker.
 * DoWork stores SQLHelper.GetServerList into mServerList, and RunWorkerCompleted refills and sorts
 * the items on the UI thread while trying to keep the previous text selected. The custom
 * TextChanged fires when the selection changes the text, or when focus leaves with text that
 * differs, ignoring case, from the text on entry.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer;

namespace BrineTia.Common.WindowsClient.CustomControls;

public partial class ServerComboBox : UserControl
{
    /// <summary>
    /// Declares its own event rather than using the base Control event; only OnTextChanged below
    /// raises it.
    /// </summary>
    public event EventHandler TextChanged;

    private string mOriginalText;
    /// <summary>
    /// Written on the worker thread in DoWork and read on the UI thread in RunWorkerCompleted,
    /// after the work has finished.
    /// </summary>
    private SimpleCollection<ServerInstance> mServerList;

    public ServerComboBox()
    {
        InitializeComponent();
        if (DesignMode)
            return;

        toolTip1.SetToolTip(cmdRefreshServers, "Refresh List");
    }

    public void RefreshList(bool showProgress = true)
    {
        // Returns without effect while a load runs. The flag travels as the worker argument to
        // GetServerList.
        if (bgwServerList.IsBusy) return;

        bgwServerList.RunWorkerAsync(showProgress);
    }

    public string Text
    {
        get { return txtServer.Text; }
        set { txtServer.Text = value; }
    }

    private void cmdRefreshServers_Click(object sender, EventArgs e)
    {
        // The button is disabled and the bar shown before the busy check, so an already-running
        // load re-enables them when it completes.
        cmdRefreshServers.Enabled = false;
        progressBar.Visible = true;
        if (bgwServerList.IsBusy) return;

        bgwServerList.RunWorkerAsync(true);
    }

    private void bgwServerList_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
        cmdRefreshServers.Enabled = true;
        progressBar.Visible = false;

        // Stays null if no load has produced a list, and then the existing items are kept.
        if (mServerList == null)
            return;

        var originalText = txtServer.Text;
        txtServer.Items.Clear();
        foreach (ServerInstance instance in mServerList)
            txtServer.Items.Add(instance);

        if (txtServer.Items.Count == 0)
            return;

        txtServer.Sorted = true;
        // Looks up the saved text after sorting, because sorting changes the indexes. If there is
        // no exact match, the first item is selected.
        int index = txtServer.FindStringExact(originalText);

        if (index < 0)
            txtServer.SelectedIndex = 0;
        else
            txtServer.SelectedIndex = index;
    }

    private void bgwServerList_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
        mServerList = SQLHelper.GetServerList((bool)e.Argument);
    }

    private void cmdCancel_Click(object sender, EventArgs e)
    {
        bgwServerList.CancelAsync();
    }

    protected override void OnTextChanged(EventArgs e)
    {
        EventHandler tempHandler = TextChanged;
        try
        {
            tempHandler?.Invoke(this, new EventArgs());
        }
        catch (Exception ex)
        {
            Logging.LogEventException(ex, nameof(TextChanged), tempHandler);
        }
    }

    private void txtServer_Leave(object sender, EventArgs e)
    {
        // mOriginalText is set in txtServer_Enter, which runs before this Leave handler.
        if (mOriginalText.Equals(txtServer.Text, StringComparison.CurrentCultureIgnoreCase))
            return;

        OnTextChanged(e);
    }

    private void txtServer_Enter(object sender, EventArgs e)
    {
        mOriginalText = txtServer.Text;
    }

    private void txtServer_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (string.Equals(mOriginalText, txtServer.Text, StringComparison.CurrentCultureIgnoreCase))
            return;
        // Records the new text so a following Leave does not raise the event a second time.
        mOriginalText = txtServer.Text;
        OnTextChanged(e);
    }
}
