/*
 * Web control that writes the markup for a dynamic heading. It emits an img whose src is
 * ~/images/headers/{style}/{text}.aspx, the URL shape the heading image handler splits back into
 * style and text. The img is optionally wrapped in an h1–h6 element with its own class and inline
 * style. The markup is built as one string with no whitespace between tags.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RenmeRen.DynamicHeadings.Controls
{
    public class DynamicHeading : WebControl
    {
        #region constants
        #endregion

        #region variables
        string _text = string.Empty;
        private string _associatedStyleId = string.Empty;
        int _headerLevel;
        /// <summary>
        /// Style name placed in the image path. The handler uses its default style for any name it
        /// does not know.
        /// </summary>
        private string _headingStyle = "default";
        private string _headingCssClass = string.Empty;
        private string _headingCssStyle = string.Empty;
        #endregion

        #region properties
        public int HeaderLevel
        {
            get { return _headerLevel; }
            // Values outside 1–6 become 0, which means no heading element is written. For example,
            // 3 gives h3, while 9 gives no wrapper.
            set { _headerLevel = value > 0 && value < 7 ? value : 0; }
        }
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public string HeadingStyle
        {
            get { return _headingStyle; }
            set { _headingStyle = value; }
        }
        public string HeadingCssClass
        {
            get { return _headingCssClass; }
            set { _headingCssClass = value; }
        }
        public string HeadingCssStyle
        {
            get { return _headingCssStyle; }
            set { _headingCssStyle = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Writes only the built string and does not call the base rendering, so WebControl
        /// attributes such as CssClass are not written.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(buildWhiteSpaceFreeTag());
        }

        private String buildWhiteSpaceFreeTag()
        {
            StringBuilder output = new StringBuilder();
            bool hasHeaderTag = false;
            
            if (_headerLevel > 0)
            {
                output.AppendFormat ("<h{0}",_headerLevel);
                if (_headingCssClass != string.Empty)
                {
                    output.AppendFormat(" class=\"{0}\"", HttpUtility.HtmlAttributeEncode(_headingCssClass));
                }
                if (_headingCssStyle != string.Empty)
                {
                    output.AppendFormat(" style=\"{0}\"", HttpUtility.HtmlAttributeEncode(_headingCssStyle));
                }
                output.Append(">");
                hasHeaderTag = true;
            }
            output.Append("<img");
            output.AppendFormat(" alt=\"{0}\"", HttpUtility.HtmlAttributeEncode(_text));
            // Style and text are placed into the path as given; only the resolved URL is
            // attribute-encoded on the next line.
            string imageUrl = this.Page.ResolveUrl(string.Format("~/images/headers/{0}/{1}.aspx",_headingStyle,_text));
            output.AppendFormat(" src=\"{0}\"", HttpUtility.HtmlAttributeEncode(imageUrl));
            output.Append (" />");
            
            if (hasHeaderTag)
            {
                output.AppendFormat("</h{0}>", _headerLevel);
            }
            return output.ToString();
        }
        #endregion
    }
}
