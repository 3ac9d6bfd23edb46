/*
 * Models one tab of a custom tab strip, along with event-argument classes that carry a tab (one
 * adds a cancel flag) and a polygon path builder. Setting a tab's Text, Color or Visible raises
 * the matching event through a protected raiser that logs handler exceptions instead of rethrowing
 * them. Key, Tag, ImageKey and Index change without raising anything, and Width and Left are
 * internal layout values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls
{
  public class TabStripTabCollection : SimpleCollection<TabStripTab>
  {
    public TabStripTabCollection()
    {}
  }

  public class TabStripTab
  {
    public event EventHandler TextChanged;

    #region "TextChanged"

    /// <summary>
    /// The handler is copied to a local so the null check and the call use the same handler list.
    /// If one handler throws, later handlers in the list are skipped and the exception is logged
    /// rather than reaching the setter.
    /// </summary>
    protected virtual void OnTextChanged(object sender, EventArgs args)
    {
      EventHandler eh = TextChanged;
        
      try
      {
        if (eh != null)
        {
            eh(sender, args);
        }
      }
      catch (Exception ex)
      {
        Diagnostics.Logging.LogEventException(ex, "TextChanged", eh);
      }
    }

    #endregion

    public event EventHandler ColorChanged;

    #region "ColorChanged"

    protected virtual void OnColorChanged(object sender, EventArgs args)
    {
      EventHandler eh = ColorChanged;
        
      try
      {
        if (eh != null)
        {
            eh(sender, args);
        }
      }
      catch (Exception ex)
      {
        Diagnostics.Logging.LogEventException(ex, "ColorChanged", eh);
      }
    }

    #endregion

    public event EventHandler VisibleChanged;

    #region "VisibleChanged"

    protected virtual void OnVisibleChanged(object sender, EventArgs args)
    {
      EventHandler eh = VisibleChanged;
        
      try
      {
        if (eh != null)
        {
            eh(sender, args);
        }
      }
      catch (Exception ex)
      {
        Diagnostics.Logging.LogEventException(ex, "VisibleChanged", eh);
      }
    }

    #endregion

    public string ImageKey { get; set; }

    private string mText = "";

    public string Text
    {
      get
      {
        return mText;
      }
      set
      {
        mText = value;
        // Raised on every assignment, even when the new text equals the old one.
        OnTextChanged(this, new EventArgs());
      }
    }

    private string mKey = "";

    public string Key
    {
      get
      {
        return mKey;
      }
      set
      {
        mKey = value;
      }
    }

    private object mTag = null;

    public object Tag
    {
      get
      {
        return mTag;
      }
      set
      {
        mTag = value;
      }
    }



    private Color mColor;

    public Color Color
    {
      get
      {
        // An unset or Color.Empty value becomes LightBlue on first read and is stored, so
        // assigning Color.Empty still reads back as LightBlue.
        if (mColor.IsEmpty) mColor = Color.LightBlue;
        return mColor;
      }
      set
      {
        mColor = value;
        OnColorChanged(this, new EventArgs());
      }
    }

    public int Index { get; set; }

    private bool mVisible = true;

    public bool Visible
    {
      get
      {
        return mVisible;
      }
      set
      {
        mVisible = value;
        OnVisibleChanged(this, new EventArgs());
      }
    }

    internal float Width
    {
      get;
      set;
    }

    internal float Left
    {
      get;
      set;
    }
  }

  public class TabEventArgs : EventArgs
  {
    public TabEventArgs(TabStripTab tab)
    {
      Tab = tab;
    }

    public TabStripTab Tab { get; private set; }
  }

  public class TabEventCancelArgs : TabEventArgs
  {
    public TabEventCancelArgs(TabStripTab tab) : base(tab)
    {
    }

    /// <summary>
    /// Defaults to false, so the action goes ahead unless a handler sets it.
    /// </summary>
    public bool Cancel { get; set; }
  }

  /// <summary>
  /// Builds a path from relative steps: it starts with one point, and each Move adds a point offset
  /// from the latest one. For example, Polygon(0,0), Move(5,0), Move(0,3) gives (0,0), (5,0),
  /// (5,3).
  /// </summary>
  public class Polygon
  {
    #region "Points"

    private System.Collections.Generic.List<PointF> mPoints = new System.Collections.Generic.List<PointF>();
    #endregion

    public Polygon(float x, float y)
    {
      mPoints.Add(new PointF(x, y));
    }

    public void Move(float deltaX, float deltaY)
    {
      mPoints.Add(new PointF(mPoints.Last().X + deltaX, mPoints.Last().Y + deltaY));
    }

    public PointF[] Points()
    {
      // Returns a new array, so changing it leaves the polygon's points untouched.
      return mPoints.ToArray();
    }

  }

}
