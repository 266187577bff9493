// Stand-in for the commercial barcode library that the page imports: the results of a reading and
// the symbology subsets, with only the members that the page uses.
using System;
using System.Windows;
using Vintasoft.SilverlightBarcode.SymbologySubsets;

namespace Vintasoft.SilverlightBarcode
{
    public interface IBarcodeInfo
    {
        bool ShowNonDataFlagsInValue { get; set; }

        string Value { get; }

        BarcodeType BarcodeType { get; }

        double Confidence { get; }

        double ReadingQuality { get; }

        int Threshold { get; }

        ScanDirection Direction { get; }

        BarcodeRegion Region { get; }
    }

    // The four corners of a barcode in image pixels.
    public class BarcodeRegion
    {
        public BarcodeRegion(Point leftTop, Point rightTop, Point rightBottom, Point leftBottom)
        {
            LeftTop = leftTop;
            RightTop = rightTop;
            RightBottom = rightBottom;
            LeftBottom = leftBottom;
        }

        public Point LeftTop { get; private set; }

        public Point RightTop { get; private set; }

        public Point RightBottom { get; private set; }

        public Point LeftBottom { get; private set; }

        public override string ToString()
        {
            return string.Format("LT=({0},{1}) RT=({2},{3}) RB=({4},{5}) LB=({6},{7})",
                LeftTop.X, LeftTop.Y, RightTop.X, RightTop.Y, RightBottom.X, RightBottom.Y, LeftBottom.X, LeftBottom.Y);
        }
    }
}

namespace Vintasoft.SilverlightBarcode.BarcodeInfo
{
    public enum EANSubtype { None, Plus2, Plus5 }

    // A barcode found by BarcodeReader.
    public class BarcodeInfoBase : IBarcodeInfo
    {
        // FNC1 as ZXing gives it: the symbology identifiers of a GS1 symbol, then GS separators.
        static readonly string[] _fnc1Prefixes = { "]C1", "]d2", "]Q3" };
        const char GroupSeparator = '\u001d';

        readonly string _text;

        internal BarcodeInfoBase(string text, BarcodeType barcodeType, int threshold, ScanDirection direction)
        {
            _text = text;
            BarcodeType = barcodeType;
            Threshold = threshold;
            Direction = direction;
            // the stand-in measures no confidence
            Confidence = 101;
        }

        public bool ShowNonDataFlagsInValue { get; set; }

        // The decoded text, with each FNC1 as the flag text "<FNC1>" while ShowNonDataFlagsInValue is set.
        public string Value
        {
            get
            {
                string flag = ShowNonDataFlagsInValue ? "<FNC1>" : "";
                string text = _text;
                if (Array.Exists(_fnc1Prefixes, text.StartsWith))
                    text = flag + text.Substring(3);
                return text.Replace(GroupSeparator.ToString(), flag);
            }
        }

        public BarcodeType BarcodeType { get; private set; }

        public double Confidence { get; private set; }

        public double ReadingQuality { get; internal set; }

        public int Threshold { get; private set; }

        public ScanDirection Direction { get; private set; }

        public BarcodeRegion Region { get; internal set; }
    }

    // EAN-13, EAN-8, UPC-A and UPC-E results.
    public class UPCEANInfo : BarcodeInfoBase
    {
        internal UPCEANInfo(string text, BarcodeType barcodeType, int threshold, ScanDirection direction, string upcaValue, string upceValue, EANSubtype subtype)
            : base(text, barcodeType, threshold, direction)
        {
            UPCAValue = upcaValue;
            UPCEValue = upceValue;
            Subtype = subtype;
        }

        public string UPCAValue { get; private set; }

        public string UPCEValue { get; private set; }

        public EANSubtype Subtype { get; private set; }
    }

    // A result of a symbology subset; the stand-in reads no subset, so none is ever made.
    public class BarcodeSubsetInfo : BarcodeInfoBase
    {
        BarcodeSubsetInfo(string text, BarcodeSymbologySubset barcodeSubset, int threshold, ScanDirection direction)
            : base(text, 0, threshold, direction)
        {
            BarcodeSubset = barcodeSubset;
        }

        public BarcodeSymbologySubset BarcodeSubset { get; private set; }
    }
}

namespace Vintasoft.SilverlightBarcode.SymbologySubsets
{
    public class BarcodeSymbologySubset
    {
        readonly string _name;

        internal BarcodeSymbologySubset(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public static class BarcodeSymbologySubsets
    {
        public static readonly BarcodeSymbologySubset GS1_128 = new BarcodeSymbologySubset("GS1-128");
        public static readonly BarcodeSymbologySubset GS1DataBar = new BarcodeSymbologySubset("GS1 DataBar");
        public static readonly BarcodeSymbologySubset GS1DataBarStacked = new BarcodeSymbologySubset("GS1 DataBar Stacked");
        public static readonly BarcodeSymbologySubset GS1DataBarExpanded = new BarcodeSymbologySubset("GS1 DataBar Expanded");
        public static readonly BarcodeSymbologySubset GS1DataBarExpandedStacked = new BarcodeSymbologySubset("GS1 DataBar Expanded Stacked");
        public static readonly BarcodeSymbologySubset GS1DataBarLimited = new BarcodeSymbologySubset("GS1 DataBar Limited");
        public static readonly BarcodeSymbologySubset GS1Aztec = new BarcodeSymbologySubset("GS1 Aztec");
        public static readonly BarcodeSymbologySubset GS1DataMatrix = new BarcodeSymbologySubset("GS1 DataMatrix");
        public static readonly BarcodeSymbologySubset GS1QR = new BarcodeSymbologySubset("GS1 QR");
        public static readonly BarcodeSymbologySubset MailmarkCmdmType7 = new BarcodeSymbologySubset("Mailmark CMDM Type 7");
        public static readonly BarcodeSymbologySubset MailmarkCmdmType9 = new BarcodeSymbologySubset("Mailmark CMDM Type 9");
        public static readonly BarcodeSymbologySubset MailmarkCmdmType29 = new BarcodeSymbologySubset("Mailmark CMDM Type 29");
    }
}
