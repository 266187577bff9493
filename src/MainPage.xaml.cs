/*
 * Lets the user pick an image, show it in an Image control, read barcodes from it with a reader
 * configured from the page's check boxes and sliders, and see a text report plus translucent green
 * outlines drawn over each barcode found. The opened file stream stays open for the page's
 * lifetime so the clean image can be decoded again, and a single reader is created once and
 * reconfigured before every read. barcodeImage.Source switches between a BitmapImage decoded from
 * the stream and a WriteableBitmap with outlines painted on it; the read handler uses that type to
 * decide whether to reload the clean image first. A read runs InitReader, then ReadBarcodes, then
 * GetResults for the text and DrawBarcodeRectangles for the overlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Text;

using Vintasoft.SilverlightBarcode;
using Vintasoft.SilverlightBarcode.SymbologySubsets;
using SymbologySubsets = Vintasoft.SilverlightBarcode.SymbologySubsets;
using Vintasoft.SilverlightBarcode.GS1;
using BarcodeInfo = Vintasoft.SilverlightBarcode.BarcodeInfo;

namespace SilverlightSimpleBarcodeReaderDemo
{
    public partial class MainPage : UserControl
    {
        #region Fields

        /// <summary>
        /// Name of the opened file, assigned together with the stream each time a file is chosen.
        /// </summary>
        string _filename;
        /// <summary>
        /// Stays open after the image is shown, so OpenImageFromSourceStream can decode it again
        /// after outlines have been drawn; it is closed and disposed only when another file
        /// replaces it.
        /// </summary>
        Stream _sourceImageStream;

        /// <summary>
        /// Created on the first InitReader call and reused; every later InitReader call overwrites
        /// its settings from the current UI state.
        /// </summary>
        BarcodeReader _reader;


        /// <summary>
        /// Format string whose {0} receives the recognition time in milliseconds; GetResults joins
        /// it with the next message before formatting.
        /// </summary>
        string _message_NoBarcodesFound = "No barcodes found({0} ms).\n\nYou should try to change barcode recognition settings, for example decrease scan interval, add new scan direction, etc if you are sure that image contains a barcode.\n\n";
        /// <summary>
        /// Appended after the previous message; it holds no format placeholder, so joining it
        /// before string.Format is harmless.
        /// </summary>
        string _message_NoBarcodesFound_SendToSupport = "\nPlease send image with barcode to support@barcode-vendor.example if you cannot recognize barcode - we will do the best to help you.";

        #endregion



        #region Constructors

        public MainPage()
        {
            // Must run before InitReader, which reads the check boxes and sliders this call
            // creates.
            InitializeComponent();

            // Gives _reader a value before any handler below can call SetScanDirections or the
            // slider setters.
            InitReader();


            // init 'Scan Directions' check boxes
            directionAngle45.Checked += new RoutedEventHandler(direction_CheckedChanged);
            // Checked and Unchecked go to the same handler so the diagonal check boxes are
            // recomputed on every toggle of any direction.
            directionAngle45.Unchecked += new RoutedEventHandler(direction_CheckedChanged);

            directionTB.Checked += new RoutedEventHandler(direction_CheckedChanged);
            directionTB.Unchecked += new RoutedEventHandler(direction_CheckedChanged);

            directionBT.Checked += new RoutedEventHandler(direction_CheckedChanged);
            directionBT.Unchecked += new RoutedEventHandler(direction_CheckedChanged);

            directionRL.Checked += new RoutedEventHandler(direction_CheckedChanged);
            directionRL.Unchecked += new RoutedEventHandler(direction_CheckedChanged);

            directionLR.Checked += new RoutedEventHandler(direction_CheckedChanged);
            directionLR.Unchecked += new RoutedEventHandler(direction_CheckedChanged);


            // Set after the handlers are attached; when this actually changes the value,
            // direction_CheckedChanged runs and collapses the four diagonal check boxes.
            directionAngle45.IsChecked = false;

            // set stretch modes for image control
            stretchComboBox.Items.Add(Stretch.None);
            // Stretch values are stored as the items themselves so
            // stretchComboBox_SelectionChanged can cast SelectedItem straight back to Stretch.
            stretchComboBox.Items.Add(Stretch.Fill);
            stretchComboBox.Items.Add(Stretch.Uniform);
            stretchComboBox.SelectedIndex = 0;

            // The disabled subset check boxes keep their IsChecked value, and InitReader reads
            // IsChecked regardless of IsEnabled.
            if (BarcodeGlobalSettings.IsDemoVersion)
            {
                // disable recognition of non top-level barcodes
                barcodeGS1_128.IsEnabled = false;
                barcodeGS1Aztec.IsEnabled = false;
                barcodeGS1DataBar.IsEnabled = false;
                barcodeGS1DataBarExpanded.IsEnabled = false;
                barcodeGS1DataBarExpandedStacked.IsEnabled = false;
                barcodeGS1DataBarLimited.IsEnabled = false;
                barcodeGS1DataBarStacked.IsEnabled = false;
                barcodeGS1DataMatrix.IsEnabled = false;
                barcodeGS1QR.IsEnabled = false;

                barcodeMailmarkCmdm7.IsEnabled = false;
                barcodeMailmarkCmdm9.IsEnabled = false;
                barcodeMailmarkCmdm29.IsEnabled = false;
            }
        }

        #endregion



        #region Methods

        #region PROTECTED

        void openImageButton_Click(object sender, RoutedEventArgs e)
        {
            // create the file open dialog
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // setup the dialog
            openFileDialog.Filter = "All supported (*.bmp;*.jpg;*.jpeg;*.jpe;*.png;*.gif;)" +
                                    "|*.bmp;*.jpg;*.jpeg;*.jpe;*.png;*.gif;";

            // ShowDialog returns a nullable bool; only true means a file was chosen, so cancelling
            // leaves the current image, stream and results as they were.
            bool? res = openFileDialog.ShowDialog();
            if (res == true)
            {
                // The old stream is released before the new one is stored, and the image is
                // cleared first; if the new file then fails to decode, the control is left empty
                // instead of showing the old picture.
                if (_sourceImageStream != null)
                {
                    barcodeImage.Source = null;
                    // close the stream
                    _sourceImageStream.Close();
                    _sourceImageStream.Dispose();
                    _sourceImageStream = null;
                }
                // get a stream that contains file data
                _sourceImageStream = openFileDialog.File.OpenRead();
                // Read and stored right after OpenRead, so the name always matches the stream just
                // opened.
                _filename = openFileDialog.File.Name;
                // open the image
                OpenImageFromSourceStream();

                // clear textbox
                readerResultsTextBox.Text = "";
            }
        }

        void readBarcodesButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing has been loaded yet, or the last decode left the control empty.
            if (barcodeImage.Source == null)
                return;

            // Type and subset check boxes have no change handlers, so their state reaches the
            // reader only through this call before each read.
            InitReader();

            // A WriteableBitmap here means outlines from an earlier read are painted into the
            // pixels; decoding the stream again gives the reader the clean image, e.g. pressing
            // Read twice in a row reads the same unmarked picture both times.
            if (barcodeImage.Source is WriteableBitmap)
                OpenImageFromSourceStream();

            // Stays null only if ReadBarcodes throws, and that path returns before the array is
            // used.
            IBarcodeInfo[] barcodes = null;
            try
            {
                // read barcode from current image
                barcodes = _reader.ReadBarcodes((BitmapSource)barcodeImage.Source);
            }
            catch (Exception ex)
            {
                // show alert message
                MessageBox.Show(ex.Message);

                // clear textbox
                readerResultsTextBox.Text = "";

                // On failure no overlay is drawn and the image keeps its current source.
                return;
            }

            // get recognition results
            readerResultsTextBox.Text = GetResults(barcodes);
            // draw rectangles around barcodes
            DrawBarcodeRectangles(barcodes);
        }

        /// <summary>
        /// Moving the slider updates the reader at once; InitReader applies the same value again
        /// before each read.
        /// </summary>
        void expectedBarcodesSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetExpectedBarcodes();
        }

        /// <summary>
        /// Same live update as the expected-barcodes slider, for the scan interval.
        /// </summary>
        void scanIntervalSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetScanInterval();
        }

        void stretchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast is valid because the constructor added only Stretch values.
            Stretch selectedItem = (Stretch)stretchComboBox.SelectedItem;

            // set stretch mode for image control
            switch (selectedItem)
            {
                // NaN sizes let the image take its natural pixel size, and the scroll bars appear
                // when it is larger than the viewer.
                case Stretch.None:
                    {
                        barcodeImage.Width = double.NaN;
                        barcodeImage.Height = double.NaN;

                        scrollViewer1.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrollViewer1.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    }
                    break;

                // Fill and Uniform size the image to the scroll viewer, so scrolling is turned
                // off; Fill distorts the aspect ratio, Uniform keeps it.
                case Stretch.Fill:
                case Stretch.Uniform:
                    {
                        barcodeImage.Width = scrollViewer1.Width;
                        barcodeImage.Height = scrollViewer1.Height;

                        scrollViewer1.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        scrollViewer1.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }
                    break;
            }
            // Applied last, after the size and scroll settings for the chosen mode are in place.
            barcodeImage.Stretch = selectedItem;
        }

        /// <summary>
        /// A null IsChecked is neither false nor true below, so the diagonals then stay visible and
        /// keep their current state.
        /// </summary>
        void direction_CheckedChanged(object sender, RoutedEventArgs e)
        {
            Visibility visibility = Visibility.Visible;

            if (directionAngle45.IsChecked == false)
                visibility = Visibility.Collapsed;

            directionLB_RT.Visibility = directionLT_RB.Visibility = directionRB_LT.Visibility = directionRT_LB.Visibility = visibility;

            // if angle scaning is enabled
            if (directionAngle45.IsChecked == true)
            {
                if (directionTB.IsChecked == true || directionLR.IsChecked == true)
                    directionLT_RB.IsChecked = true;
                else
                    directionLT_RB.IsChecked = false;

                if (directionTB.IsChecked == true || directionRL.IsChecked == true)
                    directionRT_LB.IsChecked = true;
                else
                    directionRT_LB.IsChecked = false;

                if (directionLR.IsChecked == true || directionBT.IsChecked == true)
                    directionLB_RT.IsChecked = true;
                else
                    directionLB_RT.IsChecked = false;

                if (directionBT.IsChecked == true || directionRL.IsChecked == true)
                    directionRB_LT.IsChecked = true;
                else
                    directionRB_LT.IsChecked = false;
            }
        }

        #endregion


        #region PRIVATE

        private void InitReader()
        {
            // AutomaticRecognition and the thread count are set only when the reader is created;
            // later calls change only the settings below.
            if (_reader == null)
            {
                _reader = new BarcodeReader();
                _reader.Settings.AutomaticRecognition = true;

                // One thread more than the processor count, e.g. 4 processors give 5 threads.
                _reader.Settings.MaximalThreadsCount = Environment.ProcessorCount + 1;
            }

            // These three calls each write a separate setting, so their order does not matter.
            SetExpectedBarcodes();

            SetScanDirections();

            SetScanInterval();

            // Flags value that starts empty and gathers one or more types for each checked box;
            // with no box checked, 0 is stored.
            BarcodeType barcodeTypes = 0;
            if (barcodeCode11.IsChecked == true)
                barcodeTypes |= BarcodeType.Code11;
            if (barcodeCode39.IsChecked == true)
                barcodeTypes |= BarcodeType.Code39;
            if (barcodeCode32.IsChecked == true)
                barcodeTypes |= BarcodeType.Code32;
            if (barcodeCode93.IsChecked == true)
                barcodeTypes |= BarcodeType.Code93;
            if (barcodeCode128.IsChecked == true)
                barcodeTypes |= BarcodeType.Code128;
            if (barcodeCodabar.IsChecked == true)
                barcodeTypes |= BarcodeType.Codabar;
            // One check box turns on both EAN-13 and EAN-8.
            if (barcodeEAN.IsChecked == true)
                barcodeTypes |= BarcodeType.EAN13 | BarcodeType.EAN8;
            // Turns on both add-on types, EAN-2 and EAN-5.
            if (barcodeEANPlus.IsChecked == true)
                barcodeTypes |= BarcodeType.EAN2 | BarcodeType.EAN5;
            if (barcodeI25.IsChecked == true)
                barcodeTypes |= BarcodeType.I25;
            if (barcodeS25.IsChecked == true)
                barcodeTypes |= BarcodeType.S25;
            if (barcodeUPCA.IsChecked == true)
                barcodeTypes |= BarcodeType.UPCA;
            if (barcodeUPCE.IsChecked == true)
                barcodeTypes |= BarcodeType.UPCE;
            if (barcodeTelepen.IsChecked == true)
                barcodeTypes |= BarcodeType.Telepen;
            if (barcodePlanet.IsChecked == true)
                barcodeTypes |= BarcodeType.Planet;
            if (barcodeIntelligentMail.IsChecked == true)
                barcodeTypes |= BarcodeType.IntelligentMail;
            if (barcodePostnet.IsChecked == true)
                barcodeTypes |= BarcodeType.Postnet;
            if (barcodeRoyalMail.IsChecked == true)
                barcodeTypes |= BarcodeType.RoyalMail;
            if (barcodeMailmarkC.IsChecked == true)
                barcodeTypes |= BarcodeType.MailmarkTypeC;
            if (barcodeMailmarkL.IsChecked == true)
                barcodeTypes |= BarcodeType.MailmarkTypeL;
            if (barcodeDutchKIX.IsChecked == true)
                barcodeTypes |= BarcodeType.DutchKIX;
            if (barcodePatchCode.IsChecked == true)
                barcodeTypes |= BarcodeType.PatchCode;
            if (barcodePharmacode.IsChecked == true)
                barcodeTypes |= BarcodeType.Pharmacode;
            if (barcodePDF417.IsChecked == true)
                barcodeTypes |= BarcodeType.PDF417;
            if (barcodeMicroPDF417.IsChecked == true)
                barcodeTypes |= BarcodeType.MicroPDF417;
            if (barcodeDataMatrix.IsChecked == true)
                barcodeTypes |= BarcodeType.DataMatrix;
            if (barcodeMaxiCode.IsChecked == true)
                barcodeTypes |= BarcodeType.MaxiCode;
            if (barcodeRSS14.IsChecked == true)
                barcodeTypes |= BarcodeType.RSS14;
            if (barcodeRSSLimited.IsChecked == true)
                barcodeTypes |= BarcodeType.RSSLimited;
            if (barcodeRSSExpanded.IsChecked == true)
                barcodeTypes |= BarcodeType.RSSExpanded;
            if (barcodeRSSExpandedStacked.IsChecked == true)
                barcodeTypes |= BarcodeType.RSSExpandedStacked;
            if (barcodeRSS14Stacked.IsChecked == true)
                barcodeTypes |= BarcodeType.RSS14Stacked;
            if (barcodeAztec.IsChecked == true)
                barcodeTypes |= BarcodeType.Aztec;
            if (barcodeQR.IsChecked == true)
                barcodeTypes |= BarcodeType.QR;
            if (barcodeMicroQR.IsChecked == true)
                barcodeTypes |= BarcodeType.MicroQR;
            if (barcodeRSS14Stacked.IsChecked == true)
                barcodeTypes |= BarcodeType.RSS14Stacked;
            if (barcodeAustralian.IsChecked == true)
                barcodeTypes |= BarcodeType.AustralianPost;
            if (barcodeMSI.IsChecked == true)
                barcodeTypes |= BarcodeType.MSI;
            // Replaces the previous type set as a whole, so unchecked types from an earlier read
            // are dropped.
            _reader.Settings.ScanBarcodeTypes = barcodeTypes;

            // if subsets of barcode symbologies are only need to recognize
            _reader.Settings.ScanBarcodeSubsets.Clear();
            {
                if (barcodeGS1_128.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1_128);

                if (barcodeGS1DataBar.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataBar);

                if (barcodeGS1DataBarStacked.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataBarStacked);

                if (barcodeGS1DataBarExpanded.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataBarExpanded);

                if (barcodeGS1DataBarExpandedStacked.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataBarExpandedStacked);

                if (barcodeGS1DataBarLimited.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataBarLimited);

                if (barcodeGS1Aztec.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1Aztec);

                if (barcodeGS1DataMatrix.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1DataMatrix);

                if (barcodeGS1QR.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.GS1QR);

                if (barcodeMailmarkCmdm7.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.MailmarkCmdmType7);

                if (barcodeMailmarkCmdm9.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.MailmarkCmdmType9);

                if (barcodeMailmarkCmdm29.IsChecked == true)
                    _reader.Settings.ScanBarcodeSubsets.Add(SymbologySubsets.BarcodeSymbologySubsets.MailmarkCmdmType29);
            }
        }

        private void SetScanDirections()
        {
            // Uses IsChecked.Value, which throws if a box is in the null (indeterminate) state, so
            // these boxes must hold true or false.
            ScanDirection scanDirections = 0;
            if (directionLR.IsChecked.Value)
                scanDirections |= ScanDirection.LeftToRight;
            if (directionRL.IsChecked.Value)
                scanDirections |= ScanDirection.RightToLeft;
            if (directionTB.IsChecked.Value)
                scanDirections |= ScanDirection.TopToBottom;
            if (directionBT.IsChecked.Value)
                scanDirections |= ScanDirection.BottomToTop;
            if (directionAngle45.IsChecked.Value)
                scanDirections |= ScanDirection.Angle45;

            // Replaces the whole direction set on each call.
            _reader.Settings.ScanDirection = scanDirections;
        }

        private void SetScanInterval()
        {
            // The null check skips work while the slider field is still unassigned.
            if (scanIntervalSlider != null)
            {
                // The cast truncates, e.g. a slider value of 4.7 becomes an interval of 4; the
                // label shows the value read back from the settings.
                _reader.Settings.ScanInterval = (int)scanIntervalSlider.Value;
                scanIntervalLabel.Text = string.Format("Scan Interval: {0}", _reader.Settings.ScanInterval);
            }
        }

        private void SetExpectedBarcodes()
        {
            if (expectedBarcodesSlider != null)
            {
                // Same truncation as the scan interval, e.g. 2.9 becomes 2 expected barcodes.
                _reader.Settings.ExpectedBarcodes = (int)expectedBarcodesSlider.Value;
                expectedBarcodesLabel.Text = string.Format("Expected Barcodes: {0}", _reader.Settings.ExpectedBarcodes);
            }
        }

        /// <summary>
        /// Expects the non-null array returned by ReadBarcodes; an empty array gives the
        /// no-barcodes text, otherwise a header and one block per barcode.
        /// </summary>
        string GetResults(IBarcodeInfo[] barcodes)
        {
            StringBuilder sb = new StringBuilder();
            if (barcodes.Length == 0)
            {
                // The two messages are joined before formatting so {0} in the first one gets the
                // time, e.g. "No barcodes found(37 ms)."
                sb.Append(string.Format(_message_NoBarcodesFound + _message_NoBarcodesFound_SendToSupport, _reader.RecognizeTime.TotalMilliseconds));
            }
            else
            {
                // Both counts come from the last read; RecognizeTime is a TimeSpan, shown in
                // milliseconds.
                sb.AppendLine(string.Format("Found {0} barcodes ({1} ms):", barcodes.Length, _reader.RecognizeTime.TotalMilliseconds));
                sb.AppendLine();
                for (int i = 0; i < barcodes.Length; i++)
                {
                    // AppendLine after a block that already ends with a newline leaves a blank
                    // line between barcodes.
                    sb.AppendLine(GetBarcodeInfo(i, barcodes[i]));
                }
            }
            return sb.ToString();
        }

        private string GetGS1BarcodeValue(string value)
        {
            // A null result means the text could not be decoded as GS1 data; the null is passed on
            // so the caller falls back to the plain value.
            GS1ApplicationIdentifierValue[] gs1AppIdValues = GS1Codec.Decode(value);
            if (gs1AppIdValues == null)
                return null;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < gs1AppIdValues.Length; i++)
            {
                // Each application identifier value is added through its ToString with no
                // separator between them.
                sb.Append(gs1AppIdValues[i].ToString());
            }
            return sb.ToString();
        }

        string GetBarcodeInfo(int index, IBarcodeInfo info)
        {
            // Set before Value is read so the returned text includes non-data flags; any control
            // characters end up as '?' via RemoveSpecialCharacters.
            info.ShowNonDataFlagsInValue = true;
            string value = info.Value;

            // The flag test works even when several type bits are set; the cast relies on UPC
            // results being UPCEANInfo instances.
            if ((info.BarcodeType & BarcodeType.UPCE) != 0)
                value += string.Format(" (UPC-E: {0})", ((BarcodeInfo.UPCEANInfo)info).UPCEValue);

            if ((info.BarcodeType & BarcodeType.UPCA) != 0)
                value += string.Format(" (UPC-A: {0})", ((BarcodeInfo.UPCEANInfo)info).UPCAValue);

            // Checked with is before the cast, so other result types skip this; a subtype of None
            // adds nothing.
            if (info is BarcodeInfo.UPCEANInfo && ((BarcodeInfo.UPCEANInfo)info).Subtype != BarcodeInfo.EANSubtype.None)
                value += string.Format(" ({0})", (info as BarcodeInfo.UPCEANInfo).Subtype);


            string confidence;
            // A confidence of 101 is shown as N/A; any other value is rounded to a whole percent,
            // e.g. 97.6 becomes "98%".
            if (info.Confidence == 101)
                confidence = "N/A";
            else
                confidence = Math.Round(info.Confidence) + "%";


            // A GS1 value becomes two lines, the cleaned raw text and then the decoded GS1 text,
            // which is not cleaned; if decoding fails or the format is not GS1, only the cleaned
            // raw text is kept.
            if (GS1Codec.GetSymbologyFormat(value) != null)
            {
                string gs1Value = GetGS1BarcodeValue(value);
                if (gs1Value != null)
                    value = string.Format("{0}{1}GS1 Value: {2}",
                        RemoveSpecialCharacters(value),
                        Environment.NewLine,
                        gs1Value);
                else
                    value = RemoveSpecialCharacters(value);
            }
            else
                value = RemoveSpecialCharacters(value);

            string barcodeTypeName;
            // Subset results are labelled with the subset name, e.g. GS1_128, instead of their
            // base barcode type.
            if (info is BarcodeInfo.BarcodeSubsetInfo)
                barcodeTypeName = ((BarcodeInfo.BarcodeSubsetInfo)info).BarcodeSubset.ToString();
            else
                barcodeTypeName = info.BarcodeType.ToString();

            StringBuilder sb = new StringBuilder();
            // Numbering starts at 1 for the user, so the first barcode is labelled [1:...].
            sb.AppendLine(string.Format("[{0}:{1}]", index + 1, barcodeTypeName));
            sb.AppendLine(string.Format("Value: {0}", value));
            sb.AppendLine(string.Format("Confidence: {0}", confidence));
            sb.AppendLine(string.Format("Reading quality: {0}", info.ReadingQuality));
            sb.AppendLine(string.Format("Threshold: {0}", info.Threshold));
            sb.AppendLine(string.Format("Direction: {0}", info.Direction));
            // Region is printed through its ToString; the same corners are used for the drawn
            // outline.
            sb.AppendLine(string.Format("Region: {0}", info.Region));
            return sb.ToString();
        }

        void DrawBarcodeRectangles(IBarcodeInfo[] infos)
        {
            // With no results the source stays a BitmapImage, so the next read skips reloading the
            // stream.
            if (infos.Length == 0)
                return;

            // Draws on a copy of the current bitmap; the displayed BitmapImage itself is not
            // modified.
            WriteableBitmap resultBitmap = new WriteableBitmap((BitmapSource)barcodeImage.Source);

            // Alpha 48 of 255 gives a fill of about 19% opacity; the stroke alpha of 192 gives
            // about 75%.
            Brush fillBrush = new SolidColorBrush(Color.FromArgb(48, Colors.Green.R, Colors.Green.G, Colors.Green.B));
            Brush strokeBrush = new SolidColorBrush(Color.FromArgb(192, Colors.Green.R, Colors.Green.G, Colors.Green.B));

            // All outlines go into one geometry so a single Render call paints every barcode.
            PathGeometry pathGeometry = new PathGeometry();

            for (int i = 0; i < infos.Length; i++)
            {
                IBarcodeInfo info = infos[i];

                Point leftTopPoint = new Point(info.Region.LeftTop.X, info.Region.LeftTop.Y);

                Point rightTopPoint = new Point(info.Region.RightTop.X, info.Region.RightTop.Y);

                Point rightBottomPoint = new Point(info.Region.RightBottom.X, info.Region.RightBottom.Y);

                Point leftBottomPoint = new Point(info.Region.LeftBottom.X, info.Region.LeftBottom.Y);

                // Each region becomes a closed quadrilateral LeftTop, RightTop, RightBottom,
                // LeftBottom; IsClosed adds the edge back to LeftTop.
                PathFigure pathFigure = new PathFigure();
                pathFigure.IsClosed = true;
                pathFigure.IsFilled = true;
                pathFigure.StartPoint = leftTopPoint;

                LineSegment lineSegment1 = new LineSegment();
                lineSegment1.Point = rightTopPoint;
                pathFigure.Segments.Add(lineSegment1);

                LineSegment lineSegment2 = new LineSegment();
                lineSegment2.Point = rightBottomPoint;
                pathFigure.Segments.Add(lineSegment2);

                LineSegment lineSegment3 = new LineSegment();
                lineSegment3.Point = leftBottomPoint;
                pathFigure.Segments.Add(lineSegment3);

                pathGeometry.Figures.Add(pathFigure);
            }

            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Data = pathGeometry;
            path.Fill = fillBrush;
            path.Stroke = strokeBrush;
            path.StrokeThickness = 2;

            // The identity transform puts region coordinates directly onto bitmap pixel
            // coordinates; Invalidate makes the rendered path visible in the bitmap.
            resultBitmap.Render(path, new MatrixTransform());
            resultBitmap.Invalidate();

            // The source is now a WriteableBitmap, which makes the next read reload the clean
            // image from the stream.
            barcodeImage.Source = resultBitmap;
        }

        /// <summary>
        /// Decodes the kept stream into a new BitmapImage; called after a file is opened and before
        /// any read that follows a drawn overlay.
        /// </summary>
        void OpenImageFromSourceStream()
        {
            try
            {
                // create new image
                BitmapImage bitmapImage = new BitmapImage();
                // The same stream is read again on every reload, so it is rewound first; if
                // SetSource fails, the previous image stays displayed.
                _sourceImageStream.Position = 0;
                bitmapImage.SetSource(_sourceImageStream);

                // view new image
                barcodeImage.Source = bitmapImage;
            }
            catch (Exception)
            {
                // Any decode error is reported as an unsupported format, and barcodeImage.Source
                // is left as it was.
                MessageBox.Show("Unsupported image format.");
            }
        }

        // Remove special ASCII characters
        string RemoveSpecialCharacters(string text)
        {
            StringBuilder sb = new StringBuilder();
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] >= ' ' ||
                        text[i] == '\n' ||
                        text[i] == '\r' ||
                        text[i] == '\t')
                        sb.Append(text[i]);
                    else
                        sb.Append('?');
                }
            }
            return sb.ToString();
        }

        #endregion

        #endregion

    }
}
