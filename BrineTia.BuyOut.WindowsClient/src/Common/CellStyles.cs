/*
 * Shared DataGridViewCellStyle objects for grids: each property returns the one instance built
 * when the class initialises, so a change made to a returned style is seen by every later reader,
 * and the colours come from SystemColors so they follow the Windows theme.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.BuyOut.WindowsClient.Common
{
    /// <summary>
    /// The cell and header styles the client's grids share: white cells for input, grey ones for
    /// read-only values, numbers right-aligned (counts centred).
    /// </summary>
    public static class CellStyles
    {
        public static DataGridViewCellStyle TextInput { get; } = new DataGridViewCellStyle
        {
            BackColor = SystemColors.Window,
            Alignment = DataGridViewContentAlignment.MiddleLeft
        };

        public static DataGridViewCellStyle TextReadOnly { get; } = new DataGridViewCellStyle
        {
            BackColor = SystemColors.Control,
            Alignment = DataGridViewContentAlignment.MiddleLeft
        };

        /// <summary>
        /// WrapMode True lets long header captions break over several lines instead of being cut
        /// off.
        /// </summary>
        public static DataGridViewCellStyle HeaderStandard { get; } = new DataGridViewCellStyle
        {
            Alignment = DataGridViewContentAlignment.MiddleCenter,
            WrapMode = DataGridViewTriState.True
        };

        /// <summary>
        /// N0 rounds to whole numbers with group separators: 1234.5 shows as 1,235 in an en-US
        /// culture.
        /// </summary>
        public static DataGridViewCellStyle Numeric0DecimalCenterReadOnly { get; } = new DataGridViewCellStyle
        {
            BackColor = SystemColors.Control,
            Alignment = DataGridViewContentAlignment.MiddleCenter,
            Format = "N0"
        };

        /// <summary>
        /// N2 keeps two decimals: 1234.5 shows as 1,234.50 in an en-US culture.
        /// </summary>
        public static DataGridViewCellStyle Numeric2DecimalReadOnly { get; } = new DataGridViewCellStyle
        {
            BackColor = SystemColors.Control,
            Alignment = DataGridViewContentAlignment.MiddleRight,
            Format = "N2"
        };
    }
}
