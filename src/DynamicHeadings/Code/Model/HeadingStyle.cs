/*
 * Data holder for one rendering style: text colour, background colour, font, and padding on each
 * side. StyleStore builds one per configured style and returns the same stored instance for every
 * lookup. The image handler reads it to size the bitmap and place the text. Each padding value is
 * added directly to the measured text size as pixels of bitmap width or height.
 */
using System.Drawing;

namespace RenmeRen.DynamicHeadings.Model
{
    internal class HeadingStyle
    {
        #region constants
        #endregion

        #region variables
        private Color _foreColor;
        private Color _backColor;
        /// <summary>
        /// Created once by StyleStore and used both for measuring and for drawing the text.
        /// </summary>
        private Font _font;
        private int _paddingTop;
        private int _paddingRight;
        private int _paddingBottom;
        private int _paddingLeft;
        #endregion

        #region properties
        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }
        public Color BackgroundColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }
        public int PaddingTop
        {
            get { return _paddingTop; }
            set { _paddingTop = value; }
        }
        public int PaddingRight
        {
            get { return _paddingRight; }
            set { _paddingRight = value; }
        }
        public int PaddingBottom
        {
            get { return _paddingBottom; }
            set { _paddingBottom = value; }
        }
        public int PaddingLeft
        {
            get { return _paddingLeft; }
            set { _paddingLeft = value; }
        }
        #endregion

        #region methods
        #endregion

        #region events
        #endregion

        #region static methods
        #endregion
    }
}
