/*
 * Builds a name-to-style table from the "dynamicHeadings" configuration section and serves
 * rendering styles from it. Construction first registers the private font files, then adds a
 * built-in "default" style, then converts each configured style element. That order lets
 * configured styles name the registered fonts and lets a configured "default" replace the built-in
 * one. Most malformed values (colour, size, font style, padding, font name) do not stop loading:
 * each is replaced by a default, and a message is appended to the shared error list that the
 * config status page reads. Construction and lookups lock the same object.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using RenmeRen.DynamicHeadings.Configuration;
using RenmeRen.DynamicHeadings.Model;

namespace RenmeRen.DynamicHeadings
{
    internal class StyleStore
    {
        #region constants
        private const float _defaultFontSize = 12f;
        private const FontStyle _defaultFontStyle = FontStyle.Regular;
        /// <summary>
        /// Key of the fallback style. Get returns this style for any unknown name, and a configured
        /// style with this name replaces the built-in one.
        /// </summary>
        private const string _defaultStyleName = "default";
        #endregion

        #region static stuff
        /// <summary>
        /// The single instance, created when the type initializes. An exception from the
        /// constructor, such as a missing font file, surfaces at that first use.
        /// </summary>
        public static readonly StyleStore Instance = new StyleStore();

        private static List<string> _errors;
        /// <summary>
        /// Reading this property touches a static field, which initializes the type and so runs the
        /// constructor that fills the list. Messages are appended only while styles are loading.
        /// </summary>
        internal static List<string> ConfigErrors
        {
            get { return _errors; }
        }
        #endregion

        #region variables
        /// <summary>
        /// Maps trimmed style names to HeadingStyle objects. Keys compare as ordinary strings, so
        /// "Red" and "red" are different entries.
        /// </summary>
        private Hashtable _styleHolder;
        /// <summary>
        /// Holds the font files named in configuration. getFontFamily searches only these families,
        /// never the installed fonts.
        /// </summary>
        private PrivateFontCollection _fontCollection;

        private readonly Object _padlock = new Object ();
        #endregion

        #region constructors/destructors
        private StyleStore()
		{
            lock (_padlock)
            {
                _styleHolder = new Hashtable();
                _fontCollection = new PrivateFontCollection();
                _errors = new List<string>();
                DynamicHeadingsConfig config = (DynamicHeadingsConfig)ConfigurationManager.GetSection("dynamicHeadings");

                foreach (FontElement fontElement in config.Fonts)
                {
                    loadFontFamily(fontElement);
                }

                // Runs after the fonts and before the styles. The Verdana field initializer has
                // already run by now, and a configured "default" style removes and replaces this
                // entry.
                loadDefaultStyle();

                foreach (StyleElement styleElement in config.Styles)
                {
                    loadStyle(styleElement);
                }
            }
		}
        #endregion

        #region methods
        /// <summary>
        /// Returns the style stored under the exact name, or the default style when the name is
        /// absent, for example a URL naming a style that was never configured. Throws if the entry
        /// is not a HeadingStyle.
        /// </summary>
        public HeadingStyle Get(string styleName)
        {
            HeadingStyle result = null;
            lock (_padlock)
            {
                Object o = _styleHolder[styleName];
                if (o == null)
                {
                    result = getDefaultStyle();
                }
                else
                {
                    if (!(o is HeadingStyle))
                    {
                        throw new DynamicHeadingException("Object returned from stylestore is not a style!");
                    }
                    result = o as HeadingStyle;
                }
            }
            return result;
        }

        /// <summary>
        /// Called from Get while the lock is held. Throws when no entry exists under the default
        /// name.
        /// </summary>
        private HeadingStyle getDefaultStyle()
        {
            Object o = _styleHolder[_defaultStyleName];
            if (o == null)
            {
                throw new DynamicHeadingException("There is no default style in the stylestore.");
            }
            return o as HeadingStyle;
        }

        private void loadDefaultStyle()
        {
            HeadingStyle headingStyle = new HeadingStyle();
            headingStyle.ForeColor = Color.Black;
            headingStyle.BackgroundColor = Color.White;
            headingStyle.Font = new Font(_defaultFontFamily, _defaultFontSize, _defaultFontStyle);
            headingStyle.PaddingTop = headingStyle.PaddingRight = headingStyle.PaddingBottom = headingStyle.PaddingLeft = 0;
            _styleHolder.Add(_defaultStyleName, headingStyle);
        }

        private void loadStyle(StyleElement styleElement)
        {
            HeadingStyle headingStyle = new HeadingStyle();
            // Names are trimmed before the check and before storage, so " red " is stored as
            // "red". A blank name aborts construction of the whole store.
            string name = styleElement.Name.Trim();
            if (name == String.Empty)
            {
                throw new DynamicHeadingException("Style names cannot be empty.");
            }

            headingStyle.ForeColor = getForeColor(styleElement.ForeColor);
            headingStyle.BackgroundColor = getBackgroundColor(styleElement.BackgroundColor);
            float fontSize = getFontSize(styleElement.FontSize.Trim());
            FontStyle fontStyle = getFontStyle(styleElement.FontStyle.Trim());

            headingStyle.Font = new Font(getFontFamily(styleElement.FontName.Trim()), fontSize, fontStyle);
            // Returns four values in CSS order (top, right, bottom, left), matching the
            // assignments below.
            int [] padding = getPadding (styleElement.Padding.Trim ());

            headingStyle.PaddingTop = padding[0];
            headingStyle.PaddingRight = padding[1];
            headingStyle.PaddingBottom = padding[2];
            headingStyle.PaddingLeft = padding[3];

            // A later element with the same name, or a configured "default", replaces the existing
            // entry. Without the removal, Hashtable.Add would throw on the duplicate key.
            if (_styleHolder.ContainsKey(name))
            {
                _styleHolder.Remove(name);
            }
            _styleHolder.Add(name, headingStyle);
        }

        private void loadFontFamily(FontElement fontElement)
        {
            // A missing file throws instead of being logged, so one bad path stops every style
            // from loading.
            if (!File.Exists(fontElement.Location))
            {
                throw new DynamicHeadingException(string.Format("No font found at specified location '{0}'.", fontElement.Location));
            }
            _fontCollection.AddFontFile(fontElement.Location);
        }

        /// <summary>
        /// Fallback family for blank or unmatched font names. It is resolved from the installed
        /// system fonts, not from the private collection.
        /// </summary>
        FontFamily _defaultFontFamily = new FontFamily("Verdana");
        /// <summary>
        /// Matches the exact, case-sensitive family name stored inside the registered font files,
        /// not the name attribute of the font element. A blank name returns Verdana silently; an
        /// unmatched name returns Verdana and records an error.
        /// </summary>
        private FontFamily getFontFamily(string fontFamilyName)
        {
            FontFamily result = _defaultFontFamily;
            if (fontFamilyName != String.Empty)
            {
                result = null;
                foreach (FontFamily ff in _fontCollection.Families)
                {
                    if (ff.Name == fontFamilyName)
                    {
                        result = ff;
                        break;
                    }
                }
                if (result == null)
                {
                    _errors.Add(String.Format("Could not find font family named '{0}'.", fontFamilyName));
                    result = _defaultFontFamily;
                }
            }
            return result;
        }

        private float getFontSize(string fontSizeSetting)
        {
            float fontSize = _defaultFontSize;
            if (fontSizeSetting != String.Empty)
            {
                string size = fontSizeSetting;
                // The "px" suffix is stripped only when something precedes it. "14px" parses as
                // 14, while "px" alone fails to parse and falls back to 12.
                if (fontSizeSetting.EndsWith("px") && fontSizeSetting.Length > 2)
                {
                    size = fontSizeSetting.Substring(0, fontSizeSetting.Length - 2);
                }
                try
                {
                    // Single.Parse follows the current culture's number format.
                    fontSize = Single.Parse(size);
                }
                catch (Exception ex)
                {
                    _errors.Add(String.Format("Font sizing error, using default. Error was '{0}'", ex.Message));
                }
            }
            return fontSize;
        }

        private FontStyle getFontStyle(string fontStyleSetting)
        {
            FontStyle result = _defaultFontStyle;
            if (fontStyleSetting != string.Empty)
            {
                try
                {
                    // Parsing is case-insensitive, and Enum.Parse accepts comma-separated flag
                    // names, so "bold, italic" yields Bold | Italic. Unrecognised text keeps
                    // Regular and records an error.
                    result = (FontStyle)Enum.Parse(typeof(FontStyle), fontStyleSetting, true);
                }
                catch (Exception ex)
                {
                    _errors.Add(String.Format("Font style error, using default. Error was '{0}'", ex.Message));
                }
            }
            return result;
        }


        /// <summary>
        /// Values starting with "#" go through the HTML translator, e.g. "#FF0000". Any other value
        /// must be a known colour name such as "Navy". Any failure gives black and records an
        /// error, including an unknown name, malformed hex, or an empty value (whose name is not a
        /// known colour).
        /// </summary>
        private Color getForeColor(string foreColorSetting)
        {
            Color result = System.Drawing.Color.Black;
            try
            {
                if (foreColorSetting.StartsWith("#"))
                {
                    result = System.Drawing.ColorTranslator.FromHtml(foreColorSetting);
                }
                else
                {
                    result = System.Drawing.Color.FromName(foreColorSetting);
                    if (!result.IsKnownColor)
                    {
                        throw new ArgumentException(String.Format("Unknown colour name '{0}'.", foreColorSetting));
                    }
                }
            }
            catch (Exception ex)
            {
                result = System.Drawing.Color.Black;
                _errors.Add(String.Format("Foreground colour error, using black. Error was '{0}'", ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Same rules as getForeColor, but failures fall back to white.
        /// </summary>
        private Color getBackgroundColor(string backgroundColorSetting)
        {
            Color result = Color.White;
            try
            {
                if (backgroundColorSetting.StartsWith("#"))
                {
                    result = System.Drawing.ColorTranslator.FromHtml(backgroundColorSetting);
                }
                else
                {
                    result = Color.FromName(backgroundColorSetting);
                    if (!result.IsKnownColor)
                    {
                        throw new ArgumentException(String.Format("Unknown colour name '{0}'.", backgroundColorSetting));
                    }
                }
            }
            catch (Exception ex)
            {
                result = Color.White;
                _errors.Add(String.Format("Background colour error, using white. Error was '{0}'", ex.Message));
            }
            return result;
        }

        /// <summary>
        /// All-zero template. getPadding clones it, so each style gets its own array and the
        /// template stays zero.
        /// </summary>
        int[] _defaultPadding = new int[4]; 
        private int[] getPadding(string paddingSetting)
        {
            int[] result = (int[])_defaultPadding.Clone();
            try
            {
                // Splits on single spaces only. An empty setting gives one empty element, and a
                // doubled space adds an empty element; both change the count checked below.
                string[] padding = paddingSetting.Split(' ');
                if (padding.Length == 4)
                {
                    // Four values map to top, right, bottom and left, each parsed on its own. For
                    // example, "5 x 5 5" keeps the 5s and sets right to 0 with an error.
                    for (int i = 0; i < 4; i++)
                    {
                        try
                        {
                            result[i] = Int32.Parse(padding[i]);
                        }
                        catch (Exception e)
                        {
                            result[i] = 0;
                            _errors.Add(String.Format("Padding error, using default. Error was '{0}'", e.Message));
                        }
                    }
                }
                else if(padding.Length == 2)
                {
                    // Two values follow the CSS shorthand: "5 10" gives top and bottom 5, right
                    // and left 10. A parse failure here jumps to the outer catch and keeps
                    // whatever was already assigned, so "5 x" leaves top and bottom at 5 and both
                    // sides at 0.
                    result[0] = result[2] = Int32.Parse (padding[0]);
                    result[1] = result [3] = Int32.Parse(padding[1]);
                }
                else
                {
                    _errors.Add(String.Format("Padding error, using default. Incorrect padding format, should be 2 or 4 ints. Was {0} ints. ", padding.Length));
                }
            }
            catch (Exception ex)
            {
                _errors.Add(String.Format("Padding error, using default. Error was '{0}'", ex.Message));
            }
            return result;
        }
        #endregion
    }
}
