/*
 * Integration tests that send HTTP requests to a locally running copy of the site and check what
 * comes back. Heading images are fetched as PNG bytes and decoded into bitmaps, then checked by
 * their background colour, whether a colour appears, their size and where the text begins. Text
 * pages such as the configuration report and the control output are checked for exact strings.
 * Each test needs the server already listening at the base address.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace RenmeRen.DynamicHeadings.Tests
{
    // Requests to the site as test.sh serves it through start.sh: src/DynamicHeadings at /,
    // and the applications of Sites/ at /faulty and /nofont.
    public class SiteTests
    {
        #region constants
        /// <summary>
        /// every request path is appended to this address, so nothing passes unless a server is
        /// listening on this port.
        /// </summary>
        private const string _site = "http://127.0.0.1:8080";
        #endregion

        #region tests
        [Fact]
        public void HeadingImageDrawsTheStyleColoursInsideItsPadding()
        {
            // title: White on #336699 in the default font, padding "5 10"
            Bitmap heading = getImage("/images/headers/title/Some Text.aspx");
            Bitmap plain = getImage("/images/headers/default/Some Text.aspx");

            Assert.Equal(ColorTranslator.FromHtml("#336699").ToArgb(), heading.GetPixel(0, 0).ToArgb());
            Assert.True(hasColor(heading, Color.White));
            // padding "5 10" adds 10 to the left and right and 5 to the top and bottom, so the
            // heading is 20 wider and 10 taller than the unpadded default image.
            Assert.Equal(new Size(plain.Width + 20, plain.Height + 10), heading.Size);
            assertShifted(plain, heading, 10, 5);
        }

        [Fact]
        public void UnknownStyleFallsBackToTheDefaultStyle()
        {
            byte[] unknown = get("/images/headers/nosuch/Some Text.aspx", "image/png");
            // the images must match byte for byte, not just look alike.
            Assert.Equal(get("/images/headers/default/Some Text.aspx", "image/png"), unknown);

            Bitmap image = new Bitmap(new MemoryStream(unknown));
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());
            Assert.True(hasColor(image, Color.Black));
        }

        [Fact]
        public void TextOverMaximumLengthIsCut()
        {
            // the shipped maximumLength is 40
            Assert.Equal(get(String.Format("/images/headers/title/{0}.aspx", new String('x', 40)), "image/png"),
                get(String.Format("/images/headers/title/{0}.aspx", new String('x', 60)), "image/png"));
        }

        [Fact]
        public void CheckConfigReportsNoErrorsForTheShippedConfiguration()
        {
            Assert.Equal("Configuration recorded no errors.", getText("/dynamicheadings/checkconfig.aspx"));
        }

        [Fact]
        public void ControlRendersTheHeadingTagAroundTheImage()
        {
            string page = getText("/Default.aspx");

            // the markup is matched exactly, so any change to attribute order or spacing breaks
            // this assertion.
            Assert.Contains("<h1 class=\"page-title\" style=\"margin: 0 0 1em\"><img alt=\"Some Text\" src=\"/images/headers/title/Some Text.aspx\" /></h1>", page);
            // the regex allows any whitespace between tags, because this image is written with no
            // heading tag around it and follows the closing h1 directly.
            Assert.Matches(new Regex("</h1>\\s*<img alt=\"A note with no heading tag\" src=\"/images/headers/note/A note with no heading tag.aspx\" />\\s*</body>"), page);
        }

        [Fact]
        public void FaultyValuesAreRecordedAndFallBackWhileValidOnesAreUsed()
        {
            string report = getText("/faulty/dynamicheadings/checkconfig.aspx");

            // the report must begin with the count line followed by a newline, ahead of the
            // individual messages checked below.
            Assert.StartsWith("There were '9' error/s.\n", report);
            Assert.Contains("Foreground colour error, using black.", report);
            Assert.Contains("Background colour error, using white.", report);
            Assert.Contains("Font sizing error, using default.", report);
            Assert.Contains("Font style error, using default.", report);
            Assert.Contains("Could not find font family named 'No Such Font'.", report);
            Assert.Contains("Padding error, using default. Error was", report);
            Assert.Contains("Incorrect padding format, should be 2 or 4 ints. Was 3 ints.", report);
            Assert.Contains("Unknown colour name 'LightRed'.", report);
            Assert.Contains("Unknown colour name ''.", report);

            // faulty: black (fallback) on Yellow in the default font, padding "3 x 5 7" read as 3 0 5 7
            Bitmap heading = getImage("/faulty/images/headers/faulty/Some Text.aspx");
            Bitmap plain = getImage("/faulty/images/headers/default/Some Text.aspx");

            Assert.Equal(Color.Yellow.ToArgb(), heading.GetPixel(0, 0).ToArgb());
            Assert.True(hasColor(heading, Color.Black));
            // reading "3 0 5 7" as top, right, bottom and left gives a height of 3 + 5 = 8 and a
            // width of 0 + 7 = 7, with the text moved 7 right and 3 down.
            Assert.Equal(new Size(plain.Width + 7, plain.Height + 8), heading.Size);
            assertShifted(plain, heading, 7, 3);

            // names: an unknown colour name and an empty one fall back to black on white
            Bitmap names = getImage("/faulty/images/headers/names/Some Text.aspx");
            Assert.Equal(Color.White.ToArgb(), names.GetPixel(0, 0).ToArgb());
            Assert.True(hasColor(names, Color.Black));
        }

        [Fact]
        public void MissingFontFileStopsTheStore()
        {
            // WebClient throws a WebException on a 500 status, and the error page is read from the
            // response held inside it.
            WebException ex = Assert.Throws<WebException>(() => getText("/nofont/dynamicheadings/checkconfig.aspx"));
            HttpWebResponse response = (HttpWebResponse)ex.Response;

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            string body = new StreamReader(response.GetResponseStream()).ReadToEnd();
            Assert.Contains("DynamicHeadingException", body);
            // the error page HTML-encodes the quotes around the path as &#39;.
            Assert.Contains("No font found at specified location &#39;/nonexistent/Missing.ttf&#39;.", body);
        }
        #endregion

        #region helpers
        private static byte[] get(string path, string contentType)
        {
            using (WebClient client = new WebClient())
            {
                byte[] result = client.DownloadData(_site + path);
                // the header must equal the expected type exactly, so an added charset or other
                // parameter would fail this check.
                Assert.Equal(contentType, client.ResponseHeaders["Content-Type"]);
                return result;
            }
        }

        private static string getText(string path)
        {
            using (WebClient client = new WebClient())
            {
                // unlike get, this does not check the content type of the response.
                return client.DownloadString(_site + path);
            }
        }

        private static Bitmap getImage(string path)
        {
            return new Bitmap(new MemoryStream(get(path, "image/png")));
        }

        private static bool hasColor(Bitmap image, Color color)
        {
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    // colours are compared as ARGB values because Color.Equals also compares
                    // whether a colour is a named one.
                    if (image.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // the text of 'padded' starts where it starts in 'plain', moved right and down by the padding
        private static void assertShifted(Bitmap plain, Bitmap padded, int left, int top)
        {
            Point expected = inkStart(plain);
            expected.Offset(left, top);
            Assert.Equal(expected, inkStart(padded));
        }

        // the leftmost column and the top row that hold a pixel other than the background
        private static Point inkStart(Bitmap image)
        {
            // this assumes the top-left pixel shows the background, which holds only while the
            // padding or margin keeps text away from that corner.
            int background = image.GetPixel(0, 0).ToArgb();
            // starting at (Width, Height) means an image with no text pixels returns that point.
            // Because X and Y are minimised separately, the result may not be a pixel that
            // actually has ink.
            Point result = new Point(image.Width, image.Height);
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    if (image.GetPixel(x, y).ToArgb() != background)
                    {
                        result = new Point(Math.Min(result.X, x), Math.Min(result.Y, y));
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
