/*
 * Drives the demo page end to end through the console host. Each test feeds its commands to
 * Program.Main through a swapped Console.In and reads back what Console.Out captured: the show
 * listings, refusals and error lines. Run owns that swap and restores both streams afterwards.
 * Read wraps a test's commands between opening an image and reading the barcodes plus showing the
 * results box. Within a command list, the line after "click openImageButton" is a file path that
 * the page's open dialog reads from standard input, and an empty line there stands for cancelling.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SilverlightHost;
using SkiaSharp;
using Xunit;

// The host reads standard input and writes standard output, which are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SilverlightSimpleBarcodeReaderDemo.Tests
{
    // Each test starts the program in the host, as a user does, and types the host's commands.
    public class PageTests
    {
        /// <summary>
        /// Main loops until ReadLine returns null, so it stops once the StringReader is used up. A
        /// new App is built on each call, so tests share no page state. The finally restores both
        /// console streams even when Main throws, so later tests do not write into this test's
        /// StringWriter.
        /// </summary>
        static string Run(params string[] commands)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", commands) + "\n"));
            Console.SetOut(written);
            try
            {
                Program.Main();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return written.ToString();
        }

        /// <summary>
        /// Test images are looked up in an images folder beside the test assembly.
        /// </summary>
        static string Image(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "images", name);
        }

        // Opens the image, applies the commands, reads the barcodes and shows the results box.
        static string Read(string image, params string[] commands)
        {
            // For example, Read("blank.png") sends "click openImageButton", the image's path,
            // "click readBarcodesButton" and "show readerResultsTextBox", in that order.
            return Run(new[] { "click openImageButton", Image(image) }.Concat(commands)
                .Concat(new[] { "click readBarcodesButton", "show readerResultsTextBox" }).ToArray());
        }

        [Fact]
        public void StartShowsTheDefaultsAndKeepsTheDemoBoxesDisabled()
        {
            // A check command on a disabled box is refused before its value is set, so the
            // following show still reports IsChecked=False.
            string output = Run("show expectedBarcodesLabel", "show scanIntervalLabel", "show stretchComboBox",
                "show directionLT_RB", "check barcodeGS1QR on", "show barcodeGS1QR", "check barcodeMailmarkCmdm29 on",
                "show barcodeGS1_128", "show barcodeMailmarkCmdm29", "show barcodeQR");

            Assert.Contains("Text=Expected Barcodes: 1\n", output);
            Assert.Contains("Text=Scan Interval: 5\n", output);
            // The host joins an IList property with ", ", which is how the three stretch choices
            // appear on one line.
            Assert.Contains("Items=None, Fill, Uniform\nSelectedItem=None\n", output);
            Assert.Contains("Content=LT to RB\nIsChecked=False\nIsEnabled=False\nVisibility=Collapsed\n", output);
            Assert.Contains("barcodeGS1QR is disabled: refused\nContent=GS1 QR\nIsChecked=False\nIsEnabled=False\n", output);
            Assert.Contains("barcodeMailmarkCmdm29 is disabled: refused\n", output);
            Assert.Contains("Content=GS1-128\nIsChecked=False\nIsEnabled=False\n", output);
            Assert.Contains("Content=Mailmark CMDM Type 29\nIsChecked=False\nIsEnabled=False\n", output);
            Assert.Contains("Content=QR Code\nIsChecked=True\nIsEnabled=True\n", output);
        }

        [Fact]
        public void OpenImageShowsItClearsTheResultsAndKeepsItOnCancel()
        {
            // Reading upc-a.png fills the results box, and opening blank.png empties it again. The
            // empty line then cancels the third dialog, so barcodeImage keeps the last opened
            // image.
            string output = Run("click openImageButton", Image("upc-a.png"), "click readBarcodesButton",
                "click openImageButton", Image("blank.png"), "show readerResultsTextBox", "click openImageButton", "",
                "show barcodeImage");

            // The dialog prints its file filter, so the output contains the supported extensions.
            Assert.Contains("|*.bmp;*.jpg;*.jpeg;*.jpe;*.png;*.gif;", output);
            Assert.Contains("Text=\nIsEnabled=True\n", output);
            Assert.Contains("Source=BitmapImage 120x60\n", output);
        }

        [Fact]
        public void OpenImageReportsAFileThatIsNoImage()
        {
            // The test's own assembly serves as a file that exists but holds no image data.
            string notAnImage = Path.Combine(AppContext.BaseDirectory, "SilverlightSimpleBarcodeReaderDemo.Tests.dll");

            string output = Run("click openImageButton", notAnImage, "show barcodeImage");

            // The page reports its own message for undecodable data and leaves the image source
            // null.
            Assert.Contains("Unsupported image format.\n", output);
            Assert.Contains("Source=null\n", output);
        }

        [Fact]
        public void ReadBarcodesShowsEachBarcodeAndOutlinesItInGreen()
        {
            // A fresh GUID file name keeps repeated runs from reading each other's saved bitmap.
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            string output = Read("qr-and-code128.png", "slide expectedBarcodesSlider 2", "click readBarcodesButton",
                "show readerResultsTextBox", "save barcodeImage " + saved);

            // Splitting on "Text=" leaves the two results-box listings, from the read inside the
            // command list and from the one Read appends. Their "(N ms)" timings are removed so
            // the two readings can be compared exactly.
            string[] results = Regex.Split(output, "Text=").Skip(1).Select(r => Regex.Replace(r, @"\(\S+ ms\)", "")).ToArray();
            Assert.Equal(2, results.Length);
            Assert.Equal(results[0], results[1]);
            Assert.StartsWith("Found 2 barcodes :", results[0]);
            Assert.Contains("[1:QR]\nValue: HELLO QR\n", results[0]);
            Assert.Contains("[2:Code128]\nValue: CODE128-TEST\n", results[0]);
            Assert.Matches(@"Reading quality: [\d.]+\nThreshold: \d+\nDirection: LeftToRight\nRegion: LT=", results[0]);
            using (SKBitmap image = SKBitmap.Decode(saved))
            {
                // Groups 1 and 2 hold the LT corner and groups 3 and 4 the RB corner. With
                // LT=(10,20) and RB=(50,60), the sampled pixel is (30,40). A green-dominated
                // centre means the drawn outline covers the inside of each region, not only its
                // edges.
                MatchCollection regions = Regex.Matches(results[0], @"LT=\((\d+),(\d+)\) RT=\S+ RB=\((\d+),(\d+)\)");
                Assert.Equal(2, regions.Count);
                foreach (Match region in regions)
                {
                    int[] corners = Enumerable.Range(1, 4).Select(i => int.Parse(region.Groups[i].Value)).ToArray();
                    SKColor center = image.GetPixel((corners[0] + corners[2]) / 2, (corners[1] + corners[3]) / 2);
                    Assert.True(center.Green > center.Red && center.Green > center.Blue, center.ToString());
                }
            }
            File.Delete(saved);
        }

        [Fact]
        public void ReadBarcodesReportsNothingFoundAndDoesNothingWithoutAnImage()
        {
            Assert.Contains("Text=No barcodes found(", Read("blank.png"));
            // Without an opened image, reading leaves the box empty. Splitting on "IsEnabled"
            // keeps just the Text line of that show.
            Assert.Equal("Text=\n", Run("click readBarcodesButton", "show readerResultsTextBox").Split("IsEnabled")[0]);
        }

        [Fact]
        public void ReadBarcodesFindsOnlyTheCheckedTypes()
        {
            // With QR unchecked, only Code128 is reported, and it is numbered 1.
            string output = Read("qr-and-code128.png", "slide expectedBarcodesSlider 2", "check barcodeQR off");

            Assert.Contains("Found 1 barcodes", output);
            Assert.Contains("[1:Code128]\nValue: CODE128-TEST\n", output);
        }

        [Fact]
        public void ReadBarcodesScansOnlyTheCheckedDirections()
        {
            // The upside-down code is read only in the RightToLeft direction, so turning that
            // direction off finds nothing. The code turned 90 degrees needs the vertical
            // directions, which are off by default.
            Assert.Contains("No barcodes found", Read("code128-upside-down.png", "check directionRL off"));
            Assert.Contains("Value: UPSIDE DOWN\nConfidence: N/A\nReading quality: 1\nThreshold: 128\nDirection: RightToLeft\n",
                Read("code128-upside-down.png"));
            Assert.Contains("No barcodes found", Read("code128-turned-90.png"));
            Assert.Contains("Value: TURNED\n", Read("code128-turned-90.png", "check directionTB on", "check directionBT on"));
        }

        [Fact]
        public void Angle45ShowsTheDiagonalsThatItsNeighboursCheck()
        {
            // LR is turned off first. With Angle45 on, the four diagonal boxes become visible but
            // stay disabled. The two diagonals starting on the right are checked and the two
            // starting on the left are not. Turning Angle45 off collapses them again without
            // changing their check state.
            string output = Run("check directionLR off", "check directionAngle45 on", "show directionLT_RB", "show directionRT_LB",
                "show directionLB_RT", "show directionRB_LT", "check directionAngle45 off", "show directionRB_LT");

            Assert.Contains("Content=LT to RB\nIsChecked=False\nIsEnabled=False\nVisibility=Visible\n", output);
            Assert.Contains("Content=RT to LB\nIsChecked=True\nIsEnabled=False\nVisibility=Visible\n", output);
            Assert.Contains("Content=LB to RT\nIsChecked=False\nIsEnabled=False\nVisibility=Visible\n", output);
            Assert.Contains("Content=RB to LT\nIsChecked=True\nIsEnabled=False\nVisibility=Visible\n", output);
            Assert.Contains("Content=RB to LT\nIsChecked=True\nIsEnabled=False\nVisibility=Collapsed\n", output);
        }

        [Fact]
        public void ExpectedBarcodesStopsReadingAfterThatMany()
        {
            // The image holds two codes, but after the slider goes back to 1, the label shows 1
            // and reading stops after the first code found.
            string output = Read("qr-and-code128.png", "slide expectedBarcodesSlider 2", "slide expectedBarcodesSlider 1",
                "show expectedBarcodesLabel");

            Assert.Contains("Text=Expected Barcodes: 1\n", output);
            Assert.Contains("Found 1 barcodes", output);
        }

        [Fact]
        public void ScanIntervalSetsTheDistanceOfTheScanLines()
        {
            string wide = Read("code128-short-bars.png", "slide scanIntervalSlider 50.7", "show scanIntervalLabel");
            string narrow = Read("code128-short-bars.png", "slide scanIntervalSlider 1");

            Assert.Contains("Text=Scan Interval: 50\n", wide);
            Assert.Contains("No barcodes found", wide);
            Assert.Contains("Value: SHORT\n", narrow);
        }

        [Fact]
        public void ImageStretchSizesTheImageAndItsScrollBars()
        {
            // Indices 1, 2 and 0 select Fill, Uniform and None. Fill and Uniform size the image to
            // 560 by 400 and disable both scroll bars. None returns the size to NaN (automatic)
            // and the scroll bars to Auto.
            string output = Run("select stretchComboBox 1", "show barcodeImage", "show scrollViewer1",
                "select stretchComboBox 2", "show barcodeImage", "select stretchComboBox 0", "show barcodeImage", "show scrollViewer1");

            Assert.Contains("Stretch=Fill\nWidth=560\nHeight=400\n", output);
            Assert.Contains("Stretch=Uniform\nWidth=560\nHeight=400\n", output);
            // Searching from the Uniform listing onwards checks that the None listing comes after
            // it. EndsWith checks that the scroll bars listing is the last output.
            Assert.Contains("Stretch=None\nWidth=NaN\nHeight=NaN\n", output.Substring(output.IndexOf("Stretch=Uniform")));
            Assert.Contains("HorizontalScrollBarVisibility=Disabled\nVerticalScrollBarVisibility=Disabled\n", output);
            Assert.EndsWith("HorizontalScrollBarVisibility=Auto\nVerticalScrollBarVisibility=Auto\n", output);
        }

        [Fact]
        public void ResultDetailsShowUPCValuesControlCharactersAndGS1Data()
        {
            // A UPC-A value is followed by its UPC-A form in parentheses. A control character in
            // Code 128 data appears as "?". The GS1 Value line appears only for data starting with
            // FNC1 that parses into application identifiers. The short GS1 code has Confidence
            // right after Value, so it gets no GS1 Value line.
            Assert.Contains("[1:UPCA]\nValue: 036000291452 (UPC-A: 036000291452)\nConfidence: N/A\n", Read("upc-a.png"));
            string control = Read("code128-control-character.png");
            Assert.Contains("Value: AB?CD\n", control);
            Assert.DoesNotContain("GS1 Value", control);
            Assert.Contains("Value: <FNC1>01095011015300031725010110AB12\nGS1 Value: (01)09501101530003(17)250101(10)AB12\n",
                Read("gs1-128.png"));
            Assert.Contains("Value: <FNC1>0109501101\nConfidence:", Read("gs1-128-short.png"));
        }
    }
}
