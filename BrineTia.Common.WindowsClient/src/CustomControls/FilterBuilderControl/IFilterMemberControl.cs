using BrineTia.Common.Filters;
using System;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl
{
    /// <summary>
    /// Generalized interface for our common filter member controls. Drag operation
    /// code refers to this interface if the dropped control is one of these.
    /// </summary>
    public interface IFilterMemberControl
    {
        /// <summary>
        /// Group control that holds this member; drag and drop code changes it when the control
        /// moves.
        /// </summary>
        FilterGroupControl ParentGroup { get; set; }

        IFilterMember Member { get; set; }

        bool Selected { get; set; }

        /// <summary>
        /// Raised with FilterControlEventArgs so that handlers can tell which member control was
        /// clicked.
        /// </summary>
        event EventHandler<FilterControlEventArgs> ItemClick;
        event EventHandler<FilterControlEventArgs> ItemDoubleClick;
    }
}
