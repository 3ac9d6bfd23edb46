using System.Drawing;
using System.Drawing.Drawing2D;

namespace BrineTia.Common.WindowsClient.CustomControls
{
    /// <summary>
    /// The NavStepStyle class encapsulates the look and feel of a NavStepControl.
    /// </summary>
    public class NavStepStyle
    {
        /// <summary>
        /// The theme for all Nav Step Controls to use as a default for new controls.
        /// </summary>
        public static NavStepStyle Default { get { return mDefault; } }

        /// <summary>
        /// The colors to be used by step buttons that are enabled and not selected.
        /// </summary>
        public NavColorGradient EnabledColors
        {
            get { return mEnabledColors; }
            // Stores the reference without copying it, so a gradient assigned to two styles
            // changes both when its colors are edited. Null is accepted and is kept as null by
            // Clone.
            set { mEnabledColors = value; }
        }

        /// <summary>
        /// The colors to be used by the selected step button.
        /// </summary>
        public NavColorGradient SelectedColors
        {
            get { return mSelectedColors; }
            set { mSelectedColors = value; }
        }

        /// <summary>
        /// The colors to be used by step buttons that are disabled.
        /// </summary>
        public NavColorGradient DisabledColors
        {
            get { return mDisabledColors; }
            set { mDisabledColors = value; }
        }

        /// <summary>
        /// The colors to be used by the instruction box.
        /// </summary>
        public NavColorGradient InstructionBoxColors
        {
            get { return mInstructionColors; }
            set { mInstructionColors = value; }
        }

        /// <summary>
        /// The colors to be used to paint the background of the tree control.
        /// </summary>
        public NavColorGradient TreeNodeColors
        {
            // These colors paint the tree background and not a single node, despite the name.
            get { return mTreeNodeColors; }
            set { mTreeNodeColors = value; }
        }

        /// <summary>
        /// The color to be used for the light portions of the 3D lines in the tree control.
        /// </summary>
        public Color Light3DColor
        {
            get { return m3DLight; }
            set { m3DLight = value; }
        }

        /// <summary>
        /// The color to be used for the medium-dark portions of the 3D lines in the tree control.
        /// </summary>
        public Color MediumDark3DColor
        {
            get { return m3DMediumDark; }
            set { m3DMediumDark = value; }
        }

        /// <summary>
        /// The color to be used for the medium-light portions of the 3D lines in the tree control.
        /// </summary>
        public Color MediumLight3DColor
        {
            get { return m3DMediumLight; }
            set { m3DMediumLight = value; }
        }

        /// <summary>
        /// The color to be used for the dark portions of the 3D lines in the tree control.
        /// </summary>
        public Color Dark3DColor
        {
            get { return m3DDark; }
            set { m3DDark = value; }
        }

        /// <summary>
        /// The font to be used for drawing the step button text in the Nav Step control.
        /// </summary>
        public Font ButtonFont
        {
            get { return mButtonFont; }
            set { mButtonFont = value; }
        }

        /// <summary>
        /// The font to be used for drawing the instruction text in the Nav Step control.
        /// </summary>
        public Font InstructionFont
        {
            get { return mInstructionFont; }
            set { mInstructionFont = value; }
        }

        /// <summary>
        /// The color of the button font.
        /// </summary>
        public Color ButtonFontColor
        {
            get { return mButtonFontColor; }
            set { mButtonFontColor = value; }
        }

        /// <summary>
        /// The color of the button font's drop shadow.
        /// </summary>
        public Color ButtonFontShadowColor
        {
            get { return mButtonFontShadowColor; }
            set { mButtonFontShadowColor = value; }
        }

        /// <summary>
        /// The size of the padding around the button text before the button auto sizes.
        /// </summary>
        public int ButtonTextPadding
        {
            // Nothing checks the range, so zero or negative values pass through as given.
            get { return mButtonTextPadding; }
            set { mButtonTextPadding = value; }
        }

        /// <summary>
        /// The size of the padding around the instruction text before the instruction box auto sizes.
        /// </summary>
        public int InstructionTextPadding
        {
            get { return mInstructionTextPadding; }
            set { mInstructionTextPadding = value; }
        }

        /// <summary>
        /// The size of the padding around the entire control, and between tree nodes.
        /// </summary>
        public int ControlPadding
        {
            get { return mControlPadding; }
            set { mControlPadding = value; }
        }

        /// <summary>
        /// Each new style gets its own gradient objects, so one style's setters never change
        /// another's defaults.
        /// </summary>
        private NavColorGradient mEnabledColors = new NavColorGradient(Color.FromArgb(132, 229, 170), Color.FromArgb(085, 197, 122));
        private NavColorGradient mSelectedColors = new NavColorGradient(Color.FromArgb(255, 229, 145), Color.FromArgb(252, 165, 000));
        private NavColorGradient mDisabledColors = new NavColorGradient(Color.Gray, Color.LightGray);
        private NavColorGradient mTreeNodeColors = new NavColorGradient(Color.FromArgb(224, 224, 224), Color.White);
        private NavColorGradient mInstructionColors = new NavColorGradient(Color.FromArgb(253, 253, 217), Color.FromArgb(252, 252, 199));

        private Color m3DLight = Color.WhiteSmoke;
        private Color m3DMediumDark = Color.LightGray;
        /// <summary>
        /// MediumLight gets DarkGray and MediumDark gets LightGray; these defaults stay as they
        /// are.
        /// </summary>
        private Color m3DMediumLight = Color.DarkGray;
        private Color m3DDark = Color.Black;

        /// <summary>
        /// Each style owns separate Font objects, including the shared Default, so disposing one
        /// style's font leaves the others usable.
        /// </summary>
        private Font mButtonFont = new Font("Segoe UI", 9f);
        private Font mInstructionFont = new Font("Segoe UI", 9f);
        private Color mButtonFontColor = Color.White;
        private Color mButtonFontShadowColor = Color.Black;
        private int mButtonTextPadding = 10;
        private int mInstructionTextPadding = 5;
        private int mControlPadding = 10;

        /// <summary>
        /// Every instance shares this one style object, so a change made through Default shows up
        /// in every control that keeps the reference instead of taking a Clone.
        /// </summary>
        private static NavStepStyle mDefault = new NavStepStyle();

        public NavStepStyle()
        {
        }

        /// <summary>
        /// Returns a deep copy: fonts and gradients are new objects, so changing or disposing the
        /// copy leaves this style untouched. Colors and ints are value types and copy by
        /// assignment.
        /// </summary>
        public NavStepStyle Clone()
        {
            // The constructor already builds its own default fonts and gradients, and every one of
            // them is overwritten below.
            NavStepStyle clone = new NavStepStyle();
            // A null ButtonFont throws here, since the Font constructor reads from it and its
            // Style is read first.
            clone.ButtonFont = new Font(this.ButtonFont, this.ButtonFont.Style);
            clone.ButtonFontColor = this.ButtonFontColor;
            clone.ButtonFontShadowColor = this.ButtonFontShadowColor;
            clone.ButtonTextPadding = this.ButtonTextPadding;
            clone.ControlPadding = this.ControlPadding;
            clone.Dark3DColor = this.Dark3DColor;
            // A null gradient stays null in the copy rather than being replaced by the default.
            clone.DisabledColors = this.DisabledColors?.Clone();
            clone.EnabledColors = this.EnabledColors?.Clone();
            clone.InstructionBoxColors = this.InstructionBoxColors?.Clone();
            // Like ButtonFont, a null InstructionFont throws here.
            clone.InstructionFont = new Font(this.InstructionFont, this.InstructionFont.Style);
            clone.InstructionTextPadding = this.InstructionTextPadding;
            clone.Light3DColor = this.Light3DColor;
            clone.MediumDark3DColor = this.MediumDark3DColor;
            clone.MediumLight3DColor = this.MediumLight3DColor;
            // Unlike the gradients above, SelectedColors and TreeNodeColors have no null check, so
            // a null here throws a NullReferenceException.
            clone.SelectedColors = this.SelectedColors.Clone();
            clone.TreeNodeColors = this.TreeNodeColors.Clone();
            return clone;
        }
    }
}
