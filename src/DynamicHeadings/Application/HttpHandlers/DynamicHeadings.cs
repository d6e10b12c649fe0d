/*
 * Serves heading images as PNG. The last two path segments of the request URL give the style name
 * and the text. The text is rendered in that style with padding around it, and the encoded bytes
 * are cached per text and style for a configured number of minutes. A URL ending in
 * dynamicheadings/checkconfig.aspx instead returns the errors StyleStore recorded while loading
 * configuration. Measuring and drawing both use the typographic string format with anti-aliased
 * text, so the measured size fits what is drawn.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using RenmeRen.DynamicHeadings.Model;
using RenmeRen.DynamicHeadings.Configuration;

namespace RenmeRen.DynamicHeadings.Handlers
{
    public class DynamicHeading : IHttpHandler
    {
        #region constants
        #endregion

        #region variables
        #endregion
        #region property
        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request instead of reusing
        /// this one.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
        #endregion

        #region methods
        public void ProcessRequest(HttpContext context)
        {
            // The check is case-insensitive on the whole URL string and runs before any image
            // parsing, so this route takes precedence.
            if (context.Request.Url.ToString().ToLower().EndsWith("dynamicheadings/checkconfig.aspx"))
            {
                writeConfigStatus(context);
                return;
            }


            string [] settings = getSettings(context);
            string text = settings[0];
            string styleName = settings[1];

            // The text is already cut to MaximumLength, so headings sharing that prefix in the
            // same style share one cached image.
            string cacheKey = String.Format ("{0}:{1}", text, styleName);

            // Unknown style names resolve to the default style, but the cache key keeps the
            // requested name, so each unknown name gets its own cache entry.
            HeadingStyle headingStyle = StyleStore.Instance.Get(styleName);

            byte[] imageBytes = retrieveFromCache(context.Cache, cacheKey);
            if (imageBytes == null)
            {
                imageBytes = createImage(text, headingStyle);
                storeInCache(context.Cache, cacheKey, imageBytes);
            }
            
            lock (context)
            {
                context.Response.ContentType = "image/png";
                context.Response.BinaryWrite(imageBytes);
            }
        }

        private void writeConfigStatus(HttpContext context)
        {
            lock (context)
            {
                context.Response.ClearHeaders();
                context.Response.ContentType = "text/html";
                if (StyleStore.ConfigErrors.Count > 0)
                {
                    context.Response.Write(String.Format("There were '{0}' error/s.\n", StyleStore.ConfigErrors.Count));
                    foreach (string error in StyleStore.ConfigErrors)
                    {
                        context.Response.Write(String.Format("{0}\n", error));
                    }
                }
                else
                {
                    context.Response.Write ("Configuration recorded no errors.");
                }
            }
        }

        /// <summary>
        /// Measures the text, then sizes the bitmap to the measured box plus padding. Example: a
        /// measured 80.6 × 14.2 box with padding 5 top, 10 right, 5 bottom and 10 left gives a 100
        /// × 24 image, because the casts drop the fractions.
        /// </summary>
        private byte [] createImage(string text, HeadingStyle style)
        {
            byte[] result = null;

            PointF origin = new PointF(0, 0);
            SizeF textSize = getImageSize (text, style.Font, origin);

            int imageWidth = (int)textSize.Width + style.PaddingLeft + style.PaddingRight;
            int imageHeight = (int)textSize.Height + style.PaddingTop + style.PaddingBottom;

            // Drawing starts at the top-left padding offset, leaving the right and bottom padding
            // beyond the text.
            PointF textOrigin = new PointF(style.PaddingLeft, style.PaddingTop);

            using (Bitmap headingImage = new Bitmap(imageWidth, imageHeight, PixelFormat.Format32bppArgb))
            {
                using (Graphics graphics = Graphics.FromImage(headingImage))
                {
                    // Clearing first fills the whole image, padding included, with the background
                    // colour.
                    graphics.Clear(style.BackgroundColor);
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
                    graphics.DrawString(text, style.Font, new SolidBrush(style.ForeColor), textOrigin, stringFormat);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    headingImage.Save(ms, ImageFormat.Png);
                    result = ms.ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cached bytes, or null; an entry under the key that is not a byte array is
        /// discarded first.
        /// </summary>
        private byte[] retrieveFromCache(Cache cache, string cacheKey)
        {

            Object o = cache[cacheKey];
            if (o != null)
            {
                if (o is byte[])
                {
                    return (byte[])o;
                }
                cache.Remove(cacheKey);
            }
            return null;
        }

        private void storeInCache(Cache cache, string cacheKey, byte[] imageData)
        {
            if (cache[cacheKey] != null)
            {
                cache.Remove(cacheKey);
            }
            // Absolute expiry of Settings.CacheExpiry minutes from now. Cache hits do not extend
            // it.
            cache.Insert(cacheKey, imageData, null, DateTime.Now.AddMinutes(Settings.CacheExpiry), Cache.NoSlidingExpiration);
        }

        /// <summary>
        /// Example: a URL ending in /images/headers/red/Welcome.aspx yields heading "Welcome" and
        /// style "red". The extension is cut at the last dot in the whole URL, so a dot inside the
        /// text survives, while a slash in the text shifts both segments. Uri.ToString gives the
        /// unescaped form, so %20 arrives as a space.
        /// </summary>
        private string [] getSettings(HttpContext context)
        {

            string url = context.Request.Url.ToString();
            // remove the extenion
            url = url.Substring(0, url.LastIndexOf("."));

            // find the position of the last "/" so we can get the text
            int forwardSlashOne = url.LastIndexOf("/");
            string heading = url.Substring(forwardSlashOne + 1, url.Length - (forwardSlashOne + 1));

            // shorten it if it's too long
            if (heading.Length > Settings.MaximumLength)
            {
                heading = heading.Substring(0, Settings.MaximumLength);
            }

            // find the position of the next "/" so we can get the style
            int forwardSlashTwo = url.LastIndexOf("/", forwardSlashOne - 1);
            string styleName = url.Substring(forwardSlashTwo + 1, forwardSlashOne - (forwardSlashTwo + 1));


            string[] results = new string[2];
            results[0] = heading;
            results[1] = styleName;
            return results;
        }

        /// <summary>
        /// Measures on a throwaway 1×1 bitmap with the same rendering hint and string format used
        /// by createImage, so the size matches the later DrawString.
        /// </summary>
        private SizeF getImageSize(string text, Font font, PointF origin)
        {
            SizeF result;
            using (Bitmap headingImage = new Bitmap(1, 1, PixelFormat.Format32bppArgb))
            {
                using (Graphics graphics = Graphics.FromImage(headingImage))
                {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
                    result = graphics.MeasureString(text, font, origin, stringFormat);
                }
            }
            return result;
        }
        #endregion

        #region events
        #endregion

        #region static methods
        #endregion
     }
}
