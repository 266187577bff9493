// Stand-in for the commercial barcode library that the page imports: GS1Codec, which splits the value
// of a GS1 barcode into its application identifiers (AI) by the GS1 General Specifications' table of
// AI lengths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vintasoft.SilverlightBarcode.GS1
{
    public class GS1ApplicationIdentifierValue
    {
        readonly string _applicationIdentifier;
        readonly string _data;

        internal GS1ApplicationIdentifierValue(string applicationIdentifier, string data)
        {
            _applicationIdentifier = applicationIdentifier;
            _data = data;
        }

        public override string ToString()
        {
            return string.Format("({0}){1}", _applicationIdentifier, _data);
        }
    }

    public static class GS1Codec
    {
        // The FNC1 flag that a barcode's value shows while its ShowNonDataFlagsInValue is set.
        const string Fnc1 = "<FNC1>";

        // "AI data": the AI's digits ('n' stands for any digit) and its data length, fixed or, when
        // negative, the maximum of variable-length data; the first entry that fits is taken.
        static readonly string[][] _applicationIdentifiers =
            ("00 18|01 14|02 14|03 14|10 -20|11 6|12 6|13 6|15 6|16 6|17 6|20 2|21 -20|22 -20|235 -28|" +
            "240 -30|241 -30|242 -6|243 -20|250 -30|251 -30|253 -30|254 -20|255 -25|30 -8|31nn 6|32nn 6|" +
            "33nn 6|34nn 6|35nn 6|36nn 6|37 -8|390n -15|391n -18|392n -15|393n -18|394n 4|400 -30|401 -30|" +
            "402 17|403 -30|41n 13|420 -20|421 -12|422 3|423 -15|424 3|425 -15|426 3|7001 13|7002 -30|" +
            "7003 10|7004 -4|8001 14|8002 -20|8003 -30|8004 -30|8005 6|8006 18|8007 -34|8008 -12|8017 18|" +
            "8018 18|8020 -25|8200 -70|90 -30|9n -90").Split('|').Select(entry => entry.Split(' ')).ToArray();

        // The format of a GS1 value, one that starts with FNC1; null for any other value.
        public static string GetSymbologyFormat(string value)
        {
            return value != null && value.StartsWith(Fnc1, StringComparison.Ordinal) ? "GS1" : null;
        }

        // The value's application identifiers, or null for an unknown AI or data that runs short.
        public static GS1ApplicationIdentifierValue[] Decode(string value)
        {
            if (GetSymbologyFormat(value) == null)
                return null;
            List<GS1ApplicationIdentifierValue> values = new List<GS1ApplicationIdentifierValue>();
            int position = Fnc1.Length;
            while (position < value.Length)
            {
                string[] entry = _applicationIdentifiers.FirstOrDefault(e => position + e[0].Length <= value.Length &&
                    e[0].Select((c, i) => c == value[position + i] || (c == 'n' && char.IsDigit(value[position + i]))).All(fits => fits));
                if (entry == null)
                    return null;
                string applicationIdentifier = value.Substring(position, entry[0].Length);
                position += applicationIdentifier.Length;
                // data never runs past the next FNC1
                int end = value.IndexOf(Fnc1, position, StringComparison.Ordinal);
                if (end < 0)
                    end = value.Length;
                int length = int.Parse(entry[1]);
                if (length > 0 ? end - position < length : end == position || end - position > -length)
                    return null;
                if (length > 0)
                    end = position + length;
                values.Add(new GS1ApplicationIdentifierValue(applicationIdentifier, value.Substring(position, end - position)));
                position = string.CompareOrdinal(value, end, Fnc1, 0, Fnc1.Length) == 0 ? end + Fnc1.Length : end;
            }
            return values.ToArray();
        }
    }
}
