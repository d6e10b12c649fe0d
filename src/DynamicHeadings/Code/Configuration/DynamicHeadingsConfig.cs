/*
 * Declares the "dynamicHeadings" configuration section that Settings and StyleStore read. Two
 * optional attributes hold the maximum heading length and the cache lifetime. A fonts collection
 * lists font files by name and path, and a styles collection describes each rendering style:
 * colours, font, size, font style, padding and header attributes. Every value is kept as text;
 * parsing, defaults and error recording happen in the code that reads the section.
 */
namespace RenmeRen.DynamicHeadings.Configuration
{
    public class DynamicHeadingsConfig : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// Kept as a string. Settings parses it with Int32.Parse and uses 100 when it is empty.
        /// </summary>
        [System.Configuration.ConfigurationProperty ("maximumLength", IsRequired = false)]
        public string MaximumLength
        {
            get { return (string)this["maximumLength"]; }
            set { this["maximumLength"] = value; }
        }

        /// <summary>
        /// Cache lifetime in minutes, kept as a string. Settings uses 120 when it is empty.
        /// </summary>
        [System.Configuration.ConfigurationProperty ("cacheExpiry", IsRequired = false)]
        public string CacheExpiry
        {
            get { return (string)this["cacheExpiry"]; }
            set { this["cacheExpiry"] = value; }
        }

        /// <summary>
        /// StyleStore registers the file of each entry, and a location that does not exist stops
        /// all styles from loading.
        /// </summary>
        [System.Configuration.ConfigurationProperty ("fonts", IsDefaultCollection = true, IsRequired = true)]
        public FontCollection Fonts
        {
            get { return (FontCollection)this["fonts"]; }
        }

        /// <summary>
        /// Each element becomes a HeadingStyle stored under its trimmed name.
        /// </summary>
        [System.Configuration.ConfigurationProperty("styles")]
        public StyleCollection Styles
        {
            get { return (StyleCollection)this["styles"]; }
        }
    }

    public sealed class FontElement : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Key of the entry within the collection. Registration uses only the location; styles then
        /// find the family by the name stored inside the font file.
        /// </summary>
        [System.Configuration.ConfigurationProperty ("name", IsKey = true, IsRequired = true)]
        public string Name 
        {
            get { return (string) this["name"]; }
            set { this["name"] = value; }
        }
        [System.Configuration.ConfigurationProperty ("location", IsRequired = true)]
        public string Location
        {
            get { return (string)this["location"]; }
            set { this["location"] = value; }
        }
    }

    public sealed class FontCollection : System.Configuration.ConfigurationElementCollection 
    {
        protected override System.Configuration.ConfigurationElement CreateNewElement ()
        {
            return new FontElement();
        }

        protected override object GetElementKey (System.Configuration.ConfigurationElement element)
        {
            return ((FontElement) element).Name;
        }

        /// <summary>
        /// With BasicMap, entries are written directly as elements named by ElementName, with no
        /// add, remove or clear elements.
        /// </summary>
        public override System.Configuration.ConfigurationElementCollectionType CollectionType
        {
            get { return System.Configuration.ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "font"; }
        }

        /// <summary>
        /// Setting an index replaces the element at that position: the existing element is removed
        /// and the new one is added at the same index.
        /// </summary>
        public FontElement this [int index]
        {
            get { return (FontElement) BaseGet (index); }
            set {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }
    }

    public sealed class StyleElement : System.Configuration.ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty ("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }
        /// <summary>
        /// Required. A value starting with "#" is read as an HTML hex colour; anything else must be
        /// a known colour name, or black is used.
        /// </summary>
        [System.Configuration.ConfigurationProperty("foreColor", IsRequired = true)]
        public string ForeColor
        {
            get { return (string)this["foreColor"]; }
            set { this["foreColor"] = value; }
        }
        /// <summary>
        /// Same format as foreColor; failures fall back to white.
        /// </summary>
        [System.Configuration.ConfigurationProperty("backgroundColor", IsRequired = true)]
        public string BackgroundColor
        {
            get { return (string)this["backgroundColor"]; }
            set { this["backgroundColor"] = value; }
        }
        /// <summary>
        /// Must match a family name inside a registered font file. Blank or unmatched names use
        /// Verdana.
        /// </summary>
        [System.Configuration.ConfigurationProperty("fontName", IsRequired = false)]
        public string FontName
        {
            get { return (string)this["fontName"]; }
            set { this["fontName"] = value; }
        }
        /// <summary>
        /// Parsed as a number after an optional trailing "px" is dropped, then used as the font's
        /// size. Empty or unparsable text gives 12.
        /// </summary>
        [System.Configuration.ConfigurationProperty("fontSize", IsRequired = false)]
        public string FontSize
        {
            get { return (string)this["fontSize"]; }
            set { this["fontSize"] = value; }
        }
        /// <summary>
        /// A FontStyle name, case-insensitive, or comma-separated names to combine. Empty text
        /// means Regular.
        /// </summary>
        [System.Configuration.ConfigurationProperty("fontStyle", IsRequired = false)]
        public string FontStyle
        {
            get { return (string)this["fontStyle"]; }
            set { this["fontStyle"] = value; }
        }
        /// <summary>
        /// Either "top right bottom left" or "vertical horizontal", as integers separated by single
        /// spaces.
        /// </summary>
        [System.Configuration.ConfigurationProperty("padding", IsRequired = false)]
        public string Padding
        {
            get { return (string)this["padding"]; }
            set { this["padding"] = value; }
        }
        [System.Configuration.ConfigurationProperty("headerClass", IsRequired = false)]
        public string HeaderClass
        {
            get { return (string)this["headerClass"]; }
            set { this["headerClass"] = value; }
        }
        [System.Configuration.ConfigurationProperty("headerLevel", IsRequired = false)]
        public string HeaderLevel
        {
            get { return (string)this["headerLevel"]; }
            set { this["headerLevel"] = value; }
        }
    }

    /// <summary>
    /// Same layout as FontCollection: entries are keyed by name and written as style elements.
    /// </summary>
    public sealed class StyleCollection : System.Configuration.ConfigurationElementCollection
    {
        protected override System.Configuration.ConfigurationElement CreateNewElement()
        {
            return new StyleElement();
        }

        protected override object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((StyleElement)element).Name;
        }

        public override System.Configuration.ConfigurationElementCollectionType CollectionType
        {
            get { return System.Configuration.ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "style"; }
        }

        /// <summary>
        /// Replaces the element at the index by removing it and adding the new one at the same
        /// position.
        /// </summary>
        public StyleElement this[int index]
        {
            get { return (StyleElement)BaseGet(index); }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }
    }
}
