// Stand-in for the commercial barcode library that the page imports: BarcodeReader and its settings,
// with only the members that the page uses. The decoding is handed on to ZXing.Net: the stand-in
// binarizes the image with its own luminance threshold, scans the one-dimensional types line by line
// in the chosen directions with ZXing's row decoders, and gives the image to ZXing's readers for the
// two-dimensional types.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Vintasoft.SilverlightBarcode.BarcodeInfo;
using Vintasoft.SilverlightBarcode.SymbologySubsets;
using ZXing;
using ZXing.Common;
using ZXing.Multi;
using ZXing.OneD;

namespace Vintasoft.SilverlightBarcode
{
    [Flags]
    public enum BarcodeType : long
    {
        Code11 = 1L << 0, Code39 = 1L << 1, Code32 = 1L << 2, Code93 = 1L << 3, Code128 = 1L << 4,
        Codabar = 1L << 5, EAN13 = 1L << 6, EAN8 = 1L << 7, EAN2 = 1L << 8, EAN5 = 1L << 9,
        I25 = 1L << 10, S25 = 1L << 11, UPCA = 1L << 12, UPCE = 1L << 13, Telepen = 1L << 14,
        Planet = 1L << 15, IntelligentMail = 1L << 16, Postnet = 1L << 17, RoyalMail = 1L << 18,
        MailmarkTypeC = 1L << 19, MailmarkTypeL = 1L << 20, DutchKIX = 1L << 21, PatchCode = 1L << 22,
        Pharmacode = 1L << 23, PDF417 = 1L << 24, MicroPDF417 = 1L << 25, DataMatrix = 1L << 26,
        MaxiCode = 1L << 27, RSS14 = 1L << 28, RSSLimited = 1L << 29, RSSExpanded = 1L << 30,
        RSSExpandedStacked = 1L << 31, RSS14Stacked = 1L << 32, Aztec = 1L << 33, QR = 1L << 34,
        MicroQR = 1L << 35, AustralianPost = 1L << 36, MSI = 1L << 37
    }

    // A diagonal is the sum of the two straight directions that it runs along, e.g. left-top to
    // right-bottom is LeftToRight | TopToBottom.
    [Flags]
    public enum ScanDirection
    {
        LeftToRight = 1, RightToLeft = 2, TopToBottom = 4, BottomToTop = 8, Angle45 = 16
    }

    public static class BarcodeGlobalSettings
    {
        // The stand-in has no licence: it always runs as the demo version.
        public static bool IsDemoVersion
        {
            get { return true; }
        }
    }

    public class ReaderSettings
    {
        public bool AutomaticRecognition { get; set; }

        public int MaximalThreadsCount { get; set; }

        public int ExpectedBarcodes { get; set; }

        public ScanDirection ScanDirection { get; set; }

        public int ScanInterval { get; set; }

        public BarcodeType ScanBarcodeTypes { get; set; }

        // Kept as given: the stand-in reads no symbology subset.
        public List<BarcodeSymbologySubset> ScanBarcodeSubsets { get; } = new List<BarcodeSymbologySubset>();
    }

    public class BarcodeReader
    {
        // The types that ZXing.Net reads; the others are accepted and never found.
        static readonly Dictionary<BarcodeType, BarcodeFormat> _formats = new Dictionary<BarcodeType, BarcodeFormat>
        {
            { BarcodeType.Code39, BarcodeFormat.CODE_39 }, { BarcodeType.Code93, BarcodeFormat.CODE_93 },
            { BarcodeType.Code128, BarcodeFormat.CODE_128 }, { BarcodeType.Codabar, BarcodeFormat.CODABAR },
            { BarcodeType.EAN13, BarcodeFormat.EAN_13 }, { BarcodeType.EAN8, BarcodeFormat.EAN_8 },
            { BarcodeType.UPCA, BarcodeFormat.UPC_A }, { BarcodeType.UPCE, BarcodeFormat.UPC_E },
            { BarcodeType.I25, BarcodeFormat.ITF }, { BarcodeType.MSI, BarcodeFormat.MSI },
            { BarcodeType.Pharmacode, BarcodeFormat.PHARMA_CODE }, { BarcodeType.IntelligentMail, BarcodeFormat.IMB },
            { BarcodeType.RSS14, BarcodeFormat.RSS_14 }, { BarcodeType.RSSExpanded, BarcodeFormat.RSS_EXPANDED },
            { BarcodeType.PDF417, BarcodeFormat.PDF_417 }, { BarcodeType.DataMatrix, BarcodeFormat.DATA_MATRIX },
            { BarcodeType.QR, BarcodeFormat.QR_CODE }, { BarcodeType.Aztec, BarcodeFormat.AZTEC },
            { BarcodeType.MaxiCode, BarcodeFormat.MAXICODE }
        };

        // Types that ZXing reads from the whole image rather than from single scan lines; Intelligent
        // Mail is four-state, so its reader needs the image's rows around the line.
        const BarcodeType WholeImageTypes = BarcodeType.PDF417 | BarcodeType.DataMatrix | BarcodeType.QR |
            BarcodeType.Aztec | BarcodeType.MaxiCode | BarcodeType.IntelligentMail;

        const BarcodeType UPCEANTypes = BarcodeType.EAN13 | BarcodeType.EAN8 | BarcodeType.UPCA | BarcodeType.UPCE;

        // The scan directions with their steps in pixels; the diagonals are scanned with Angle45.
        static readonly Tuple<ScanDirection, int, int>[] _directions =
        {
            Tuple.Create(ScanDirection.LeftToRight, 1, 0), Tuple.Create(ScanDirection.RightToLeft, -1, 0),
            Tuple.Create(ScanDirection.TopToBottom, 0, 1), Tuple.Create(ScanDirection.BottomToTop, 0, -1),
            Tuple.Create(ScanDirection.LeftToRight | ScanDirection.TopToBottom, 1, 1),
            Tuple.Create(ScanDirection.RightToLeft | ScanDirection.TopToBottom, -1, 1),
            Tuple.Create(ScanDirection.LeftToRight | ScanDirection.BottomToTop, 1, -1),
            Tuple.Create(ScanDirection.RightToLeft | ScanDirection.BottomToTop, -1, -1)
        };

        // A barcode being read: where and how it was read first, and the scan lines that read it there.
        class Candidate
        {
            public Result Result;
            public BarcodeType Type;
            public int Threshold;
            public ScanDirection Direction;
            public List<ResultPoint> Points = new List<ResultPoint>();
            public int FirstLine = int.MaxValue, LastLine = int.MinValue, Lines;
            public double Quality;
        }

        byte[] _luminance;
        int _width, _height;
        List<Candidate> _found;

        public ReaderSettings Settings { get; } = new ReaderSettings();

        public TimeSpan RecognizeTime { get; private set; }

        public IBarcodeInfo[] ReadBarcodes(BitmapSource image)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            WriteableBitmap bitmap = new WriteableBitmap(image);
            _width = bitmap.PixelWidth;
            _height = bitmap.PixelHeight;
            _luminance = new byte[_width * _height];
            for (int i = 0; i < _luminance.Length; i++)
            {
                // premultiplied ARGB laid over white
                int pixel = bitmap.Pixels[i];
                int white = 255 - ((pixel >> 24) & 255);
                int red = ((pixel >> 16) & 255) + white, green = ((pixel >> 8) & 255) + white, blue = (pixel & 255) + white;
                _luminance[i] = (byte)((red * 299 + green * 587 + blue * 114) / 1000);
            }
            _found = new List<Candidate>();

            BarcodeType types = Settings.ScanBarcodeTypes;
            Dictionary<DecodeHintType, object> lineHints = Hints(types & ~WholeImageTypes);
            OneDReader lineReader = null;
            if (((IList<BarcodeFormat>)lineHints[DecodeHintType.POSSIBLE_FORMATS]).Count > 0)
                lineReader = new MultiFormatOneDReader(lineHints);
            // with automatic recognition several thresholds are tried until enough barcodes are found
            int[] thresholds = Settings.AutomaticRecognition ? new[] { 128, 96, 160, 64, 192 } : new[] { 128 };
            foreach (int threshold in thresholds)
            {
                if ((types & WholeImageTypes) != 0 && !Enough())
                    ReadWholeImage(types & WholeImageTypes, threshold);
                foreach (Tuple<ScanDirection, int, int> direction in _directions)
                {
                    bool diagonal = direction.Item2 != 0 && direction.Item3 != 0;
                    if (lineReader != null && !Enough() && (Settings.ScanDirection & direction.Item1) != 0 &&
                        (!diagonal || (Settings.ScanDirection & ScanDirection.Angle45) != 0))
                        ScanLines(lineReader, lineHints, threshold, direction.Item1, direction.Item2, direction.Item3);
                }
            }

            IBarcodeInfo[] barcodes = _found.Select(CreateInfo).ToArray();
            RecognizeTime = stopwatch.Elapsed;
            return barcodes;
        }

        bool Enough()
        {
            return _found.Count >= Settings.ExpectedBarcodes;
        }

        static Dictionary<DecodeHintType, object> Hints(BarcodeType types)
        {
            return new Dictionary<DecodeHintType, object>
            {
                { DecodeHintType.POSSIBLE_FORMATS, _formats.Where(f => (types & f.Key) != 0).Select(f => f.Value).ToList() },
                { DecodeHintType.ASSUME_GS1, true }
            };
        }

        // Scans the lines of one direction, ScanInterval pixels apart, each from the image's edge.
        void ScanLines(OneDReader reader, Dictionary<DecodeHintType, object> hints, int threshold, ScanDirection direction, int dx, int dy)
        {
            int interval = Math.Max(1, Settings.ScanInterval);
            for (int y0 = 0; y0 < _height; y0++)
            {
                // lines start on the image's edge, so between the top and bottom rows only the first and last columns are visited
                for (int x0 = 0; x0 < _width; x0 += y0 == 0 || y0 == _height - 1 ? 1 : Math.Max(1, _width - 1))
                {
                    // the lines of a direction are told apart by this number, the same along a line
                    int line = x0 * dy - y0 * dx;
                    if (Inside(x0 - dx, y0 - dy) || line % interval != 0)
                        continue;
                    int length = 0;
                    while (Inside(x0 + length * dx, y0 + length * dy))
                        length++;
                    BitArray row = new BitArray(length);
                    for (int i = 0; i < length; i++)
                    {
                        if (_luminance[(y0 + i * dy) * _width + x0 + i * dx] < threshold)
                            row[i] = true;
                    }
                    Result result = reader.decodeRow(line / interval, row, hints);
                    if (result == null)
                        continue;
                    Candidate candidate = Find(result, threshold, direction);
                    if (candidate == null || candidate.Threshold != threshold || candidate.Direction != direction)
                        continue;
                    foreach (ResultPoint point in result.ResultPoints)
                        candidate.Points.Add(new ResultPoint(x0 + point.X * dx, y0 + point.X * dy));
                    candidate.FirstLine = Math.Min(candidate.FirstLine, line / interval);
                    candidate.LastLine = Math.Max(candidate.LastLine, line / interval);
                    candidate.Lines++;
                    candidate.Quality = (double)candidate.Lines / (candidate.LastLine - candidate.FirstLine + 1);
                }
            }
        }

        bool Inside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _width && y < _height;
        }

        void ReadWholeImage(BarcodeType types, int threshold)
        {
            LuminanceSource source = new RGBLuminanceSource(_luminance, _width, _height, RGBLuminanceSource.BitmapFormat.Gray8);
            Result[] results = new GenericMultipleBarcodeReader(new MultiFormatReader())
                .decodeMultiple(new BinaryBitmap(new ThresholdBinarizer(source, threshold)), Hints(types));
            foreach (Result result in results ?? new Result[0])
            {
                // a reader that gives no points (MaxiCode reads only an image of the symbol alone) gets the image's corners
                ResultPoint[] points = result.ResultPoints.Length > 0 ? result.ResultPoints
                    : new[] { new ResultPoint(0, 0), new ResultPoint(_width - 1, _height - 1) };
                // the way the symbol's top edge runs (QR gives bottom-left, top-left, top-right)
                ResultPoint from = points[points.Length > 2 ? 1 : 0], to = points[points.Length > 2 ? 2 : points.Length - 1];
                float x = to.X - from.X, y = to.Y - from.Y;
                ScanDirection direction = Math.Abs(x) >= Math.Abs(y)
                    ? (x >= 0 ? ScanDirection.LeftToRight : ScanDirection.RightToLeft)
                    : (y >= 0 ? ScanDirection.TopToBottom : ScanDirection.BottomToTop);
                Candidate candidate = Find(result, threshold, direction);
                if (candidate == null || candidate.Result != result)
                    continue;
                candidate.Points.AddRange(points);
                candidate.Quality = 1.0 / (1 + Convert.ToInt32(Metadata(result, ResultMetadataType.ERRORS_CORRECTED)));
            }
        }

        static object Metadata(Result result, ResultMetadataType type)
        {
            object value = null;
            if (result.ResultMetadata != null)
                result.ResultMetadata.TryGetValue(type, out value);
            return value;
        }

        // The barcode that this result reads, added while fewer than ExpectedBarcodes are found.
        Candidate Find(Result result, int threshold, ScanDirection direction)
        {
            BarcodeType type = _formats.First(f => f.Value == result.BarcodeFormat).Key;
            Candidate candidate = _found.Find(c => c.Type == type && c.Result.Text == result.Text);
            if (candidate == null && !Enough())
            {
                candidate = new Candidate { Result = result, Type = type, Threshold = threshold, Direction = direction };
                _found.Add(candidate);
            }
            return candidate;
        }

        IBarcodeInfo CreateInfo(Candidate candidate)
        {
            string text = candidate.Result.Text;
            BarcodeInfoBase info;
            if ((candidate.Type & UPCEANTypes) != 0)
            {
                object extension = Metadata(candidate.Result, ResultMetadataType.UPC_EAN_EXTENSION);
                EANSubtype subtype = EANSubtype.None;
                if (extension != null && ((string)extension).Length == 2 && (Settings.ScanBarcodeTypes & BarcodeType.EAN2) != 0)
                    subtype = EANSubtype.Plus2;
                if (extension != null && ((string)extension).Length == 5 && (Settings.ScanBarcodeTypes & BarcodeType.EAN5) != 0)
                    subtype = EANSubtype.Plus5;
                bool upce = candidate.Type == BarcodeType.UPCE;
                info = new UPCEANInfo(subtype == EANSubtype.None ? text : text + " " + extension, candidate.Type,
                    candidate.Threshold, candidate.Direction,
                    upce ? UPCEReader.convertUPCEtoUPCA(text) : candidate.Type == BarcodeType.UPCA ? text : null,
                    upce ? text : null, subtype);
            }
            else
            {
                info = new BarcodeInfoBase(text, candidate.Type, candidate.Threshold, candidate.Direction);
            }
            info.ReadingQuality = Math.Round(candidate.Quality, 2);
            double left = Math.Round(candidate.Points.Min(p => p.X)), right = Math.Round(candidate.Points.Max(p => p.X));
            double top = Math.Round(candidate.Points.Min(p => p.Y)), bottom = Math.Round(candidate.Points.Max(p => p.Y));
            info.Region = new BarcodeRegion(new Point(left, top), new Point(right, top), new Point(right, bottom), new Point(left, bottom));
            return info;
        }

        // The stand-in's binarization: a pixel is black when its luminance is below the threshold.
        class ThresholdBinarizer : Binarizer
        {
            readonly int _threshold;

            public ThresholdBinarizer(LuminanceSource source, int threshold)
                : base(source)
            {
                _threshold = threshold;
            }

            public override BitArray getBlackRow(int y, BitArray row)
            {
                byte[] luminance = LuminanceSource.getRow(y, null);
                row = new BitArray(luminance.Length);
                for (int x = 0; x < luminance.Length; x++)
                {
                    if (luminance[x] < _threshold)
                        row[x] = true;
                }
                return row;
            }

            public override BitMatrix BlackMatrix
            {
                get
                {
                    BitMatrix matrix = new BitMatrix(Width, Height);
                    for (int y = 0; y < Height; y++)
                    {
                        BitArray row = getBlackRow(y, null);
                        for (int x = 0; x < Width; x++)
                        {
                            if (row[x])
                                matrix[x, y] = true;
                        }
                    }
                    return matrix;
                }
            }

            public override Binarizer createBinarizer(LuminanceSource source)
            {
                return new ThresholdBinarizer(source, _threshold);
            }
        }
    }
}
