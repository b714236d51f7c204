/*
 * Decodes a fixed-position remark code for a security into display labels and "0"/"1" flags. Every
 * method except GetNotasiKhususRemark reads only the segment between the first and second colon of
 * its input. That segment is treated as a row of one-character slots numbered from 1, where '-'
 * marks a blank slot. Most methods fetch one slot through GetRemarks2Char, map it through a
 * switch, and return an empty string when nothing matches. GetIndex joins several slot decoders
 * into one pipe-terminated list, and GetSubIndustry reads slots 15 to 18 as one key. The class has
 * no fields, so the methods can be called in any order.
 */
using System;
using System.Linq;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Holds no fields and only methods. All of them are static except GetIndexDigit11 to
    /// GetIndexDigit14, which need an instance; the rest are called on the type.
    /// </summary>
    class Remarks2
    {
        /// <summary>
        /// Returns the character at 1-based position pos in the segment after the first colon, as a
        /// one-character string. It returns an empty string when the input is null or empty, has no
        /// colon, is too short for pos, or holds '-' at that position. A pos of zero or less never
        /// matches and also gives an empty string. Example: for "AB:XD-M", pos 1 gives "X", pos 3
        /// gives "" because of the dash, pos 4 gives "M", and pos 5 gives "" because the segment
        /// "XD-M" has only four characters.
        /// </summary>
        private static string GetRemarks2Char(string data, int pos)
        {
            // Returns at once for null or empty input, before Split could be called on a null
            // reference.
            if (string.IsNullOrEmpty(data))
                return "";

            if (data.Length < 1) return "";

            // Index 0 is the text before the first colon, which this method ignores. Only remms[1]
            // is read below, so anything after a second colon is never looked at.
            string[] remms = data.Split(':');
            // A string with no colon splits into a single element, so this guard returns empty
            // instead of indexing past the array.
            if (remms.Length < 2)
                return "";

            string outc = "";
            // j runs one ahead of i, turning the zero-based loop index into the 1-based slot
            // number that pos uses.
            int j = 1;
            string rem = remms[1];
            for (int i = 0; i < rem.Length; i++)
            {
                var r = rem[i];

                // The first match ends the scan. If pos is larger than the segment length, the
                // loop finishes without a match and outc is still empty.
                if (j == pos)
                {
                    // A dash is reported as empty, not as the dash character. Callers depend on
                    // this: an empty value falls through their switch with no case matched.
                    if (r != '-')
                        outc = r.ToString();

                    return outc;
                }
                j++;
            }

            return outc;
        }

        /// <summary>
        /// Builds a two-letter key from slots 1 and 2 and maps it to a corporate-action label. Each
        /// slot is fetched separately, so a dash or a missing slot shortens the key. A one-letter
        /// or empty key matches no case and gives an empty result. Example: a segment starting "XD"
        /// yields "Ex Dividen", while "X-" gives the key "X" and an empty string.
        /// </summary>
        public static string GetCorporateAction(string data)
        {
            // remarks keeps the input, because data is reused below to hold the key as it is
            // built.
            string remarks = data;
            data = GetRemarks2Char(remarks, 1);
            data += GetRemarks2Char(remarks, 2);

            string res = "";

            // Each key starting with C has an X counterpart with the same second letter (D, B, R,
            // A), and SS and RS stand alone. Matching is case-sensitive, so lower-case or any
            // other key leaves res empty.
            switch(data)
            {
                case "CD":
                    res = "Cum Dividen";
                    break;
                case "CB":
                    res = "Cum Bonus";
                    break;
                case "CR":
                    res = "Cum HMETD";
                    break;
                case "CA":
                    res = "Cum Dividen Tunai/Saham/Bonus";
                    break;
                case "XD":
                    res = "Ex Dividen";
                    break;
                case "XB":
                    res = "Ex Bonus";
                    break;
                case "XR":
                    res = "Ex HMETD";
                    break;
                case "XA":
                    res = "Ex Dividen Tunai/Saham/Bonus";
                    break;
                case "SS":
                    res = "Stock Split";
                    break;
                case "RS":
                    res = "Reverse Stock Split";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Maps slot 3 to a margin label. Only M, S, U and D are recognised; any other letter, a
        /// dash, a short segment or an input without a colon gives an empty string.
        /// </summary>
        public static string GetMargin(string data)
        {
            data = GetRemarks2Char(data, 3);

            string res = "";
            switch (data)
            {
                case "M":
                    res = "Margin";
                    break;
                case "S":
                    res = "Margin & Short";
                    break;
                case "U":
                    res = "Non Margin";
                    break;
                case "D":
                    res = "Efek tidak dijamin";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Reduces slot 3 to "1" for M and S, the letters GetMargin labels "Margin" and "Margin
        /// &amp; Short". Everything else gives "0", including U, D, a dash or a missing slot. Both
        /// methods read the same slot, so a new margin letter has to be added to both to keep the
        /// label and the flag in step.
        /// </summary>
        public static string GetMarginFlag(string data)
        {
            data = GetRemarks2Char(data, 3);

            // "0" is the fallback for every value not listed in the switch.
            string res = "0";
            switch (data)
            {
                case "M":
                    res = "1";
                    break;
                case "S":
                    res = "1";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Reads slot 4. Unlike the other label decoders it has a default branch. Any value other
        /// than O, including a dash, a missing slot, null input or input without a colon, returns
        /// "Non Pre Opening", so this method never returns an empty string.
        /// </summary>
        public static string GetPreOp(string data)
        {
            data = GetRemarks2Char(data, 4);

            string res = "";
            switch (data)
            {
                case "O":
                    res = "Pre Opening";
                    break;
                default:
                    res = "Non Pre Opening";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Flag form of GetPreOp over the same slot 4: "1" only for O, otherwise "0". Both must
        /// change together if another pre-opening code is added.
        /// </summary>
        public static string GetPreOpFlag(string data)
        {
            data = GetRemarks2Char(data, 4);

            string res = "0";
            switch (data)
            {
                case "O":
                    res = "1";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Maps digits 1 to 3 in slot 5 to a board code ending in a pipe, so GetIndex can append
        /// further pipe-terminated pieces without adding separators. Any other value gives an empty
        /// string, which simply drops out of that concatenation.
        /// </summary>
        public static string GetBoard(string data)
        {
            data = GetRemarks2Char(data, 5);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "MBX|";
                    break;
                case "2":
                    res = "DBX|";
                    break;
                case "3":
                    res = "ACX|";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Concatenates the board, index slots 6 to 10 and the sector from slot 15, in that fixed
        /// order. Every piece ends in a pipe or is empty, so the result is a pipe-separated list
        /// with a trailing pipe and no empty entries. If nothing is recognised, it returns an empty
        /// string. Slots 11 to 14 are not read here. Example: slot 5 '1', slot 6 '1' and slot 15
        /// '8', with the other slots dashed, give "MBX|COMPOSITE|FINANCE|".
        /// </summary>
        public static string GetIndex(string data)
        {
            // Each call parses data again from scratch. The pieces share no state, so the order of
            // these lines only sets the order of the names in the output.
            string res = GetBoard(data);
            res += GetIndexDigit6(data);
            res += GetIndexDigit7(data);
            res += GetIndexDigit8(data);
            res += GetIndexDigit9(data);
            res += GetIndexDigit10(data);
            // GetSector reads slot 15, which is also the first character of the key that
            // GetSubIndustry builds.
            res += GetSector(data); 

            return res;
        }

        public static string GetIndexDigit6(string data)
        {
            data = GetRemarks2Char(data, 6);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "COMPOSITE|";
                    break;
                case "2":
                    res = "LQ45|";
                    break;
                case "3":
                    res = "JII|";
                    break;
                case "4":
                    res = "KOMPAS100|";
                    break;
                case "5":
                    res = "BISNIS-27|";
                    break;
                // From here on the cases are combinations. Each pair's text is two single-index
                // strings joined: case 6 is case 1 followed by case 2, and case F is case 4
                // followed by case 5.
                case "6":
                    res = "COMPOSITE|LQ45|";
                    break;
                case "7":
                    res = "COMPOSITE|JII|";
                    break;
                case "8":
                    res = "COMPOSITE|KOMPAS100|";
                    break;
                case "9":
                    res = "COMPOSITE|BISNIS-27|";
                    break;
                case "A":
                    res = "LQ45|JII|";
                    break;
                case "B":
                    res = "LQ45|KOMPAS100|";
                    break;
                case "C":
                    res = "LQ45|BISNIS-27|";
                    break;
                case "D":
                    res = "JII|KOMPAS100|";
                    break;
                case "E":
                    res = "JII|BISNIS-27|";
                    break;
                case "F":
                    res = "KOMPAS100|BISNIS-27|";
                    break;
                case "G":
                    res = "COMPOSITE|LQ45|JII|";
                    break;
                case "H":
                    res = "COMPOSITE|LQ45|KOMPAS100|";
                    break;
                case "J":
                    res = "COMPOSITE|LQ45|BISNIS-27|";
                    break;
                case "K":
                    res = "COMPOSITE|JII|KOMPAS100|";
                    break;
                case "L":
                    res = "COMPOSITE|JII|BISNIS-27|";
                    break;
                case "M":
                    res = "COMPOSITE|KOMPAS100|BISNIS-27|";
                    break;
                case "N":
                    res = "LQ45|JII|KOMPAS100|";
                    break;
                case "P":
                    res = "LQ45|JII|BISNIS-27|";
                    break;
                case "Q":
                    res = "LQ45|KOMPAS100|BISNIS-27|";
                    break;
                case "R":
                    res = "JII|KOMPAS100|BISNIS-27|";
                    break;
                // S to W are the five four-index sets, each being the full set with one index left
                // out: S drops entry 5 and W drops entry 1. X is all five.
                case "S":
                    res = "COMPOSITE|LQ45|JII|KOMPAS100|";
                    break;
                case "T":
                    res = "COMPOSITE|LQ45|JII|BISNIS-27|";
                    break;
                case "U":
                    res = "COMPOSITE|LQ45|KOMPAS100|BISNIS-27|";
                    break;
                case "V":
                    res = "COMPOSITE|JII|KOMPAS100|BISNIS-27|";
                    break;
                case "W":
                    res = "LQ45|JII|KOMPAS100|BISNIS-27|";
                    break;
                case "X":
                    res = "COMPOSITE|LQ45|JII|KOMPAS100|BISNIS-27|";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Reads slot 7 with the same 31-case layout as slot 6, over the five names in cases 1 to 5
        /// of this table. When a name changes, every combination case that contains it must be
        /// edited too, or the composite strings will disagree with the single ones.
        /// </summary>
        public static string GetIndexDigit7(string data)
        {
            data = GetRemarks2Char(data, 7);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "PEFINDO25|";
                    break;
                case "2":
                    res = "SRI-KEHATI|";
                    break;
                case "3":
                    res = "ISSI|";
                    break;
                case "4":
                    res = "IDX30|";
                    break;
                case "5":
                    res = "INFOBANK15|";
                    break;
                case "6":
                    res = "PEFINDO25|SRI-KEHATI|";
                    break;
                case "7":
                    res = "PEFINDO25|ISSI|";
                    break;
                case "8":
                    res = "PEFINDO25|IDX30|";
                    break;
                case "9":
                    res = "PEFINDO25|INFOBANK15|";
                    break;
                case "A":
                    res = "SRI-KEHATI|ISSI|";
                    break;
                case "B":
                    res = "SRI-KEHATI|IDX30|";
                    break;
                case "C":
                    res = "SRI-KEHATI|INFOBANK15|";
                    break;
                case "D":
                    res = "ISSI|IDX30|";
                    break;
                case "E":
                    res = "ISSI|INFOBANK15|";
                    break;
                case "F":
                    res = "IDX30|INFOBANK15|";
                    break;
                case "G":
                    res = "PEFINDO25|SRI-KEHATI|ISSI|";
                    break;
                case "H":
                    res = "PEFINDO25|SRI-KEHATI|IDX30|";
                    break;
                case "J":
                    res = "PEFINDO25|SRI-KEHATI|INFOBANK15|";
                    break;
                case "K":
                    res = "PEFINDO25|ISSI|IDX30|";
                    break;
                case "L":
                    res = "PEFINDO25|ISSI|INFOBANK15|";
                    break;
                case "M":
                    res = "PEFINDO25|IDX30|INFOBANK15|";
                    break;
                case "N":
                    res = "SRI-KEHATI|ISSI|IDX30|";
                    break;
                case "P":
                    res = "SRI-KEHATI|ISSI|INFOBANK15|";
                    break;
                case "Q":
                    res = "SRI-KEHATI|IDX30|INFOBANK15|";
                    break;
                case "R":
                    res = "ISSI|IDX30|INFOBANK15|";
                    break;
                case "S":
                    res = "PEFINDO25|SRI-KEHATI|ISSI|IDX30|";
                    break;
                case "T":
                    res = "PEFINDO25|SRI-KEHATI|ISSI|INFOBANK15|";
                    break;
                case "U":
                    res = "PEFINDO25|SRI-KEHATI|IDX30|INFOBANK15|";
                    break;
                case "V":
                    res = "PEFINDO25|ISSI|IDX30|INFOBANK15|";
                    break;
                case "W":
                    res = "SRI-KEHATI|ISSI|IDX30|INFOBANK15|";
                    break;
                case "X":
                    res = "PEFINDO25|SRI-KEHATI|ISSI|IDX30|INFOBANK15|";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 8 with the same combination layout. For example, Q is entries 2, 4 and 5 of
        /// this table joined in that order.
        /// </summary>
        public static string GetIndexDigit8(string data)
        {
            data = GetRemarks2Char(data, 8);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "SMinfra18|";
                    break;
                case "2":
                    res = "MNC36|";
                    break;
                case "3":
                    res = "Investor33|";
                    break;
                case "4":
                    res = "I-GRADE|";
                    break;
                case "5":
                    res = "IDXSMC-COM|";
                    break;
                case "6":
                    res = "SMinfra18|MNC36|";
                    break;
                case "7":
                    res = "SMinfra18|Investor33|";
                    break;
                case "8":
                    res = "SMinfra18|I-GRADE|";
                    break;
                case "9":
                    res = "SMinfra18|IDXSMC-COM|";
                    break;
                case "A":
                    res = "MNC36|Investor33|";
                    break;
                case "B":
                    res = "MNC36|I-GRADE|";
                    break;
                case "C":
                    res = "MNC36|IDXSMC-COM|";
                    break;
                case "D":
                    res = "Investor33|I-GRADE|";
                    break;
                case "E":
                    res = "Investor33|IDXSMC-COM|";
                    break;
                case "F":
                    res = "I-GRADE|IDXSMC-COM|";
                    break;
                case "G":
                    res = "SMinfra18|MNC36|Investor33|";
                    break;
                case "H":
                    res = "SMinfra18|MNC36|I-GRADE|";
                    break;
                case "J":
                    res = "SMinfra18|MNC36|IDXSMC-COM|";
                    break;
                case "K":
                    res = "SMinfra18|Investor33|I-GRADE|";
                    break;
                case "L":
                    res = "SMinfra18|Investor33|IDXSMC-COM|";
                    break;
                case "M":
                    res = "SMinfra18|I-GRADE|IDXSMC-COM|";
                    break;
                case "N":
                    res = "MNC36|Investor33|I-GRADE|";
                    break;
                case "P":
                    res = "MNC36|Investor33|IDXSMC-COM|";
                    break;
                case "Q":
                    res = "MNC36|I-GRADE|IDXSMC-COM|";
                    break;
                case "R":
                    res = "Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "S":
                    res = "SMinfra18|MNC36|Investor33|I-GRADE|";
                    break;
                case "T":
                    res = "SMinfra18|MNC36|Investor33|IDXSMC-COM|";
                    break;
                case "U":
                    res = "SMinfra18|MNC36|I-GRADE|IDXSMC-COM|";
                    break;
                case "V":
                    res = "SMinfra18|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "W":
                    res = "MNC36|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "X":
                    res = "SMinfra18|MNC36|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 9 with the same layout. For example, U is entries 1, 2, 4 and 5, the full set
        /// without entry 3.
        /// </summary>
        public static string GetIndexDigit9(string data)
        {
            data = GetRemarks2Char(data, 9);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "IDXSMC-LIQ|";
                    break;
                case "2":
                    res = "IDXHIDIV20|";
                    break;
                case "3":
                    res = "IDXBUMN20|";
                    break;
                case "4":
                    res = "JII70|";
                    break;
                case "5":
                    res = "IDX80|";
                    break;
                case "6":
                    res = "IDXSMC-LIQ|IDXHIDIV20|";
                    break;
                case "7":
                    res = "IDXSMC-LIQ|IDXBUMN20|";
                    break;
                case "8":
                    res = "IDXSMC-LIQ|JII70|";
                    break;
                case "9":
                    res = "IDXSMC-LIQ|IDX80|";
                    break;
                case "A":
                    res = "IDXHIDIV20|IDXBUMN20|";
                    break;
                case "B":
                    res = "IDXHIDIV20|JII70|";
                    break;
                case "C":
                    res = "IDXHIDIV20|IDX80|";
                    break;
                case "D":
                    res = "IDXBUMN20|JII70|";
                    break;
                case "E":
                    res = "IDXBUMN20|IDX80|";
                    break;
                case "F":
                    res = "JII70|IDX80|";
                    break;
                case "G":
                    res = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|";
                    break;
                case "H":
                    res = "IDXSMC-LIQ|IDXHIDIV20|JII70|";
                    break;
                case "J":
                    res = "IDXSMC-LIQ|IDXHIDIV20|IDX80|";
                    break;
                case "K":
                    res = "IDXSMC-LIQ|IDXBUMN20|JII70|";
                    break;
                case "L":
                    res = "IDXSMC-LIQ|IDXBUMN20|IDX80|";
                    break;
                case "M":
                    res = "IDXSMC-LIQ|JII70|IDX80|";
                    break;
                case "N":
                    res = "IDXHIDIV20|IDXBUMN20|JII70|";
                    break;
                case "P":
                    res = "IDXHIDIV20|IDXBUMN20|IDX80|";
                    break;
                case "Q":
                    res = "IDXHIDIV20|JII70|IDX80|";
                    break;
                case "R":
                    res = "IDXBUMN20|JII70|IDX80|";
                    break;
                case "S":
                    res = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|JII70|";
                    break;
                case "T":
                    res = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|IDX80|";
                    break;
                case "U":
                    res = "IDXSMC-LIQ|IDXHIDIV20|JII70|IDX80|";
                    break;
                case "V":
                    res = "IDXSMC-LIQ|IDXBUMN20|JII70|IDX80|";
                    break;
                case "W":
                    res = "IDXHIDIV20|IDXBUMN20|JII70|IDX80|";
                    break;
                case "X":
                    res = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|JII70|IDX80|";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 10 with the same layout; it is the last index slot that GetIndex reads. For
        /// example, E is entries 3 and 5, and 9 is entries 1 and 5.
        /// </summary>
        public static string GetIndexDigit10(string data)
        {
            data = GetRemarks2Char(data, 10);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "IDXV30|";
                    break;
                case "2":
                    res = "IDXG30|";
                    break;
                case "3":
                    res = "IDXQ30|";
                    break;
                case "4":
                    res = "IDXESGL|";
                    break;
                case "5":
                    res = "Index25|";
                    break;
                case "6":
                    res = "IDXV30|IDXG30|";
                    break;
                case "7":
                    res = "IDXV30|IDXQ30|";
                    break;
                case "8":
                    res = "IDXV30|IDXESGL|";
                    break;
                case "9":
                    res = "IDXV30|Index25|";
                    break;
                case "A":
                    res = "IDXG30|IDXQ30|";
                    break;
                case "B":
                    res = "IDXG30|IDXESGL|";
                    break;
                case "C":
                    res = "IDXG30|Index25|";
                    break;
                case "D":
                    res = "IDXQ30|IDXESGL|";
                    break;
                case "E":
                    res = "IDXQ30|Index25|";
                    break;
                case "F":
                    res = "IDXESGL|Index25|";
                    break;
                case "G":
                    res = "IDXV30|IDXG30|IDXQ30|";
                    break;
                case "H":
                    res = "IDXV30|IDXG30|IDXESGL|";
                    break;
                case "J":
                    res = "IDXV30|IDXG30|Index25|";
                    break;
                case "K":
                    res = "IDXV30|IDXQ30|IDXESGL|";
                    break;
                case "L":
                    res = "IDXV30|IDXQ30|Index25|";
                    break;
                case "M":
                    res = "IDXV30|IDXESGL|Index25|";
                    break;
                case "N":
                    res = "IDXG30|IDXQ30|IDXESGL|";
                    break;
                case "P":
                    res = "IDXG30|IDXQ30|Index25|";
                    break;
                case "Q":
                    res = "IDXG30|IDXESGL|Index25|";
                    break;
                case "R":
                    res = "IDXQ30|IDXESGL|Index25|";
                    break;
                case "S":
                    res = "IDXV30|IDXG30|IDXQ30|IDXESGL|";
                    break;
                case "T":
                    res = "IDXV30|IDXG30|IDXQ30|Index25|";
                    break;
                case "U":
                    res = "IDXV30|IDXG30|IDXESGL|Index25|";
                    break;
                case "V":
                    res = "IDXV30|IDXQ30|IDXESGL|Index25|";
                    break;
                case "W":
                    res = "IDXG30|IDXQ30|IDXESGL|Index25|";
                    break;
                case "X":
                    res = "IDXV30|IDXG30|IDXQ30|IDXESGL|Index25|";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Instance method, unlike its neighbours. Slot 11 uses the same 31-case layout, but each
        /// case returns only pipes, one per index in the combination. Cases 1 to 5 give one pipe,
        /// pairs give two, triples three, S to W four, and X five. The pipe count therefore equals
        /// the number of memberships encoded, with no names. Example: 'K' is a triple and returns
        /// "|||".
        /// </summary>
        public string GetIndexDigit11(string data)
        {
            data = GetRemarks2Char(data, 11);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "|";
                    break;
                case "2":
                    res = "|";
                    break;
                case "3":
                    res = "|";
                    break;
                case "4":
                    res = "|";
                    break;
                case "5":
                    res = "|";
                    break;
                case "6":
                    res = "||";
                    break;
                case "7":
                    res = "||";
                    break;
                case "8":
                    res = "||";
                    break;
                case "9":
                    res = "||";
                    break;
                case "A":
                    res = "||";
                    break;
                case "B":
                    res = "||";
                    break;
                case "C":
                    res = "||";
                    break;
                case "D":
                    res = "||";
                    break;
                case "E":
                    res = "||";
                    break;
                case "F":
                    res = "||";
                    break;
                case "G":
                    res = "|||";
                    break;
                case "H":
                    res = "|||";
                    break;
                case "J":
                    res = "|||";
                    break;
                case "K":
                    res = "|||";
                    break;
                case "L":
                    res = "|||";
                    break;
                case "M":
                    res = "|||";
                    break;
                case "N":
                    res = "|||";
                    break;
                case "P":
                    res = "|||";
                    break;
                case "Q":
                    res = "|||";
                    break;
                case "R":
                    res = "|||";
                    break;
                case "S":
                    res = "||||";
                    break;
                case "T":
                    res = "||||";
                    break;
                case "U":
                    res = "||||";
                    break;
                case "V":
                    res = "||||";
                    break;
                case "W":
                    res = "||||";
                    break;
                case "X":
                    res = "|||||";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 12 with the same pipe-count table as GetIndexDigit11. For example, 'B', a
        /// pair, returns "||".
        /// </summary>
        public string GetIndexDigit12(string data)
        {
            data = GetRemarks2Char(data, 12);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "|";
                    break;
                case "2":
                    res = "|";
                    break;
                case "3":
                    res = "|";
                    break;
                case "4":
                    res = "|";
                    break;
                case "5":
                    res = "|";
                    break;
                case "6":
                    res = "||";
                    break;
                case "7":
                    res = "||";
                    break;
                case "8":
                    res = "||";
                    break;
                case "9":
                    res = "||";
                    break;
                case "A":
                    res = "||";
                    break;
                case "B":
                    res = "||";
                    break;
                case "C":
                    res = "||";
                    break;
                case "D":
                    res = "||";
                    break;
                case "E":
                    res = "||";
                    break;
                case "F":
                    res = "||";
                    break;
                case "G":
                    res = "|||";
                    break;
                case "H":
                    res = "|||";
                    break;
                case "J":
                    res = "|||";
                    break;
                case "K":
                    res = "|||";
                    break;
                case "L":
                    res = "|||";
                    break;
                case "M":
                    res = "|||";
                    break;
                case "N":
                    res = "|||";
                    break;
                case "P":
                    res = "|||";
                    break;
                case "Q":
                    res = "|||";
                    break;
                case "R":
                    res = "|||";
                    break;
                case "S":
                    res = "||||";
                    break;
                case "T":
                    res = "||||";
                    break;
                case "U":
                    res = "||||";
                    break;
                case "V":
                    res = "||||";
                    break;
                case "W":
                    res = "||||";
                    break;
                case "X":
                    res = "|||||";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 13 with the same pipe-count table. For example, 'T', a set of four, returns
        /// "||||".
        /// </summary>
        public string GetIndexDigit13(string data)
        {
            data = GetRemarks2Char(data, 13);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "|";
                    break;
                case "2":
                    res = "|";
                    break;
                case "3":
                    res = "|";
                    break;
                case "4":
                    res = "|";
                    break;
                case "5":
                    res = "|";
                    break;
                case "6":
                    res = "||";
                    break;
                case "7":
                    res = "||";
                    break;
                case "8":
                    res = "||";
                    break;
                case "9":
                    res = "||";
                    break;
                case "A":
                    res = "||";
                    break;
                case "B":
                    res = "||";
                    break;
                case "C":
                    res = "||";
                    break;
                case "D":
                    res = "||";
                    break;
                case "E":
                    res = "||";
                    break;
                case "F":
                    res = "||";
                    break;
                case "G":
                    res = "|||";
                    break;
                case "H":
                    res = "|||";
                    break;
                case "J":
                    res = "|||";
                    break;
                case "K":
                    res = "|||";
                    break;
                case "L":
                    res = "|||";
                    break;
                case "M":
                    res = "|||";
                    break;
                case "N":
                    res = "|||";
                    break;
                case "P":
                    res = "|||";
                    break;
                case "Q":
                    res = "|||";
                    break;
                case "R":
                    res = "|||";
                    break;
                case "S":
                    res = "||||";
                    break;
                case "T":
                    res = "||||";
                    break;
                case "U":
                    res = "||||";
                    break;
                case "V":
                    res = "||||";
                    break;
                case "W":
                    res = "||||";
                    break;
                case "X":
                    res = "|||||";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Reads slot 14, the last of the pipe-count tables. 'X' returns five pipes and '5' one; a
        /// dash, I, O or any unlisted character returns none.
        /// </summary>
        public string GetIndexDigit14(string data)
        {
            data = GetRemarks2Char(data, 14);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "|";
                    break;
                case "2":
                    res = "|";
                    break;
                case "3":
                    res = "|";
                    break;
                case "4":
                    res = "|";
                    break;
                case "5":
                    res = "|";
                    break;
                case "6":
                    res = "||";
                    break;
                case "7":
                    res = "||";
                    break;
                case "8":
                    res = "||";
                    break;
                case "9":
                    res = "||";
                    break;
                case "A":
                    res = "||";
                    break;
                case "B":
                    res = "||";
                    break;
                case "C":
                    res = "||";
                    break;
                case "D":
                    res = "||";
                    break;
                case "E":
                    res = "||";
                    break;
                case "F":
                    res = "||";
                    break;
                case "G":
                    res = "|||";
                    break;
                case "H":
                    res = "|||";
                    break;
                case "J":
                    res = "|||";
                    break;
                case "K":
                    res = "|||";
                    break;
                case "L":
                    res = "|||";
                    break;
                case "M":
                    res = "|||";
                    break;
                case "N":
                    res = "|||";
                    break;
                case "P":
                    res = "|||";
                    break;
                case "Q":
                    res = "|||";
                    break;
                case "R":
                    res = "|||";
                    break;
                case "S":
                    res = "||||";
                    break;
                case "T":
                    res = "||||";
                    break;
                case "U":
                    res = "||||";
                    break;
                case "V":
                    res = "||||";
                    break;
                case "W":
                    res = "||||";
                    break;
                case "X":
                    res = "|||||";
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Maps slot 15 to a sector code ending in a pipe. Digits 1 to 9, letters A to K, and Z are
        /// listed, and unlike the index tables this one has a case for I. Other values give an
        /// empty string. The same slot starts the GetSubIndustry key. Every sub-industry case
        /// begins with a letter, so a digit here never has a matching sub-industry.
        /// </summary>
        public static string GetSector(string data)
        {
            data = GetRemarks2Char(data, 15);

            string res = "";
            switch (data)
            {
                case "1":
                    res = "AGRI|";
                    break;
                case "2":
                    res = "MINING|";
                    break;
                case "3":
                    res = "BASIC-IND|";
                    break;
                case "4":
                    res = "MISC-IND|";
                    break;
                case "5":
                    res = "CONSUMER|";
                    break;
                case "6":
                    res = "PROPERTY|";
                    break;
                case "7":
                    res = "INFRASTRUC|";
                    break;
                case "8":
                    res = "FINANCE|";
                    break;
                case "9":
                    res = "TRADE|";
                    break;
                case "A":
                    res = "IDXENERGY|";
                    break;
                case "B":
                    res = "IDXBASIC|";
                    break;
                case "C":
                    res = "IDXINDUST|";
                    break;
                case "D":
                    res = "IDXNONCYC|";
                    break;
                case "E":
                    res = "IDXCYCLIC|";
                    break;
                case "F":
                    res = "IDXHEALTH|";
                    break;
                case "G":
                    res = "IDXFINANCE|";
                    break;
                case "H":
                    res = "IDXPROPERT|";
                    break;
                case "I":
                    res = "IDXTECHNO|";
                    break;
                case "J":
                    res = "IDXINFRAS|";
                    break;
                case "K":
                    res = "IDXTRANS|";
                    break;
                // Z follows K directly. Letters L to Y have no sector and return an empty string.
                case "Z":
                    res = "IDXINVEST|";
                    break;
            }
            
            return res; 
        }

        /// <summary>
        /// Joins slots 15 to 18 into a four-character key such as "G111", maps it to a sub-industry
        /// name, and always appends a pipe. An unknown key, or one shortened by a dash or a short
        /// segment, matches nothing, and the method returns just "|" rather than an empty string.
        /// Example: slots 15 to 18 holding 'G','1','1','1' give "Banks|"; 'G','1','-','1' builds
        /// "G11" and gives "|".
        /// </summary>
        public static string GetSubIndustry(string data)
        {
            // The input is kept in remarks, because data is overwritten with the growing key after
            // the first call.
            string remarks = data;
            data = GetRemarks2Char(remarks, 15);
            data += GetRemarks2Char(remarks, 16);
            data += GetRemarks2Char(remarks, 17);
            data += GetRemarks2Char(remarks, 18);

            string res = "";
            // The key's first character is the slot GetSector reads. For example, any key starting
            // with G comes with GetSector returning "IDXFINANCE|", and a key starting with Z comes
            // with "IDXINVEST|".
            switch (data)
            {
                case "A111":
                    res = "Oil & Gas Production & Refinery";
                    break;
                case "A112":
                    res = "Oil & Gas Storage & Distribution";
                    break;
                case "A121":
                    res = "Coal Production";
                    break;
                case "A122":
                    res = "Coal Distribution";
                    break;
                case "A131":
                    res = "Oil & Gas Drilling Service";
                    break;
                case "A132":
                    res = "Oil, Gas & Coal Equipment & Services";
                    break;
                case "A211":
                    res = "Alternative Energy Equipment";
                    break;
                case "A221":
                    res = "Alternative Fuels";
                    break;
                case "B111":
                    res = "Basic Chemicals";
                    break;
                case "B112":
                    res = "Agricultural Chemicals";
                    break;
                case "B113":
                    res = "Specialty Chemicals";
                    break;
                case "B121":
                    res = "Construction Materials";
                    break;
                case "B131":
                    res = "Containers & Packaging";
                    break;
                case "B141":
                    res = "Aluminum";
                    break;
                case "B142":
                    res = "Cooper";
                    break;
                case "B143":
                    res = "Gold";
                    break;
                case "B144":
                    res = "Iron & Steel";
                    break;
                case "B145":
                    res = "Precious Metals & Minerals";
                    break;
                case "B146":
                    res = "Diversified Metals & Minerals";
                    break;
                case "B147":
                    res = "Mining Equipment & Services";
                    break;
                case "B151":
                    res = "Timber";
                    break;
                case "B152":
                    res = "Paper";
                    break;
                case "B153":
                    res = "Diversified Forest";
                    break;
                case "C111":
                    res = "Aerospace & Defense";
                    break;
                case "C121":
                    res = "Building Products & Fixtures";
                    break;
                case "C131":
                    res = "Electrical Components & Equipment";
                    break;
                case "C132":
                    res = "Heavy Electrical Equipment";
                    break;
                case "C141":
                    res = "Construction Machinery & Heavy Vehicles";
                    break;
                case "C142":
                    res = "Agricultural & Farm Machinery";
                    break;
                case "C143":
                    res = "Industrial Machinery & Components";
                    break;
                case "C211":
                    res = "Diversified Industrial Trading";
                    break;
                case "C221":
                    res = "Commercial Printing";
                    break;
                case "C222":
                    res = "Environmental & Facilities Services";
                    break;
                case "C223":
                    res = "Office Supplies";
                    break;
                case "C224":
                    res = "Business Support Services";
                    break;
                case "C231":
                    res = "Human Resource & Employment Services";
                    break;
                case "C232":
                    res = "Research & Consulting Services";
                    break;
                case "C311":
                    res = "Multi-sector Holdings";
                    break;
                case "D111":
                    res = "Drug Retail & Distributors";
                    break;
                case "D112":
                    res = "Food Retail & Distributors";
                    break;
                case "D113":
                    res = "Supermarkets & Convenience Store";
                    break;
                case "D211":
                    res = "Liquors";
                    break;
                case "D212":
                    res = "Soft Drinks";
                    break;
                case "D221":
                    res = "Dairy Products";
                    break;
                case "D222":
                    res = "Processed Foods";
                    break;
                case "D231":
                    res = "Fish, Meat, & Poultry";
                    break;
                case "D232":
                    res = "Plantations & Crops";
                    break;
                case "D311":
                    res = "Tobacco";
                    break;
                case "D411":
                    res = "Household Products";
                    break;
                case "D421":
                    res = "Personal Care Products";
                    break;
                case "E111":
                    res = "Auto Parts & Equipment";
                    break;
                case "E112":
                    res = "Tires";
                    break;
                case "E121":
                    res = "Car Manufacturers";
                    break;
                case "E122":
                    res = "Motorcycle Manufacturers";
                    break;
                case "E211":
                    res = "Home Furnishings";
                    break;
                case "E212":
                    res = "Household Appliances";
                    break;
                case "E213":
                    res = "Housewares & Specialties";
                    break;
                case "E311":
                    res = "Consumer Electronics";
                    break;
                case "E321":
                    res = "Sport Equipment & Hobbies Goods";
                    break;
                case "E411":
                    res = "Clothing, Accessories & Bags";
                    break;
                case "E412":
                    res = "Footwear";
                    break;
                case "E413":
                    res = "Textiles";
                    break;
                case "E511":
                    res = "Gaming Venue";
                    break;
                case "E512":
                    res = "Hotels, Resorts & Cruise Lines";
                    break;
                case "E513":
                    res = "Travel Agencies";
                    break;
                case "E514":
                    res = "Recreational & Sports Facilities";
                    break;
                case "E515":
                    res = "Restaurants";
                    break;
                case "E521":
                    res = "Education Services";
                    break;
                case "E522":
                    res = "Consumer Support Services";
                    break;
                case "E611":
                    res = "Advertising";
                    break;
                case "E612":
                    res = "Broadcasting";
                    break;
                case "E613":
                    res = "Cable & Satellite";
                    break;
                case "E614":
                    res = "Consumer Publishing";
                    break;
                case "E621":
                    res = "Entertainment & Movie Production";
                    break;
                case "E711":
                    res = "Consumer Distributors";
                    break;
                case "E721":
                    res = "Internet & Homeshop Retail";
                    break;
                case "E731":
                    res = "Department Stores";
                    break;
                case "E741":
                    res = "Apparel & Textile Retail";
                    break;
                case "E742":
                    res = "Electronics Retail";
                    break;
                case "E743":
                    res = "Home Improvement Retail";
                    break;
                case "E744":
                    res = "Specialty Stores ";
                    break;
                case "E745":
                    res = "Automotive Retail";
                    break;
                case "F111":
                    res = "Equipment";
                    break;
                case "F112":
                    res = "Healthcare Supplies & Distributions";
                    break;
                case "F121":
                    res = "Healthcare Providers";
                    break;
                case "F211":
                    res = "Pharmaceuticals";
                    break;
                case "F221":
                    res = "Healthcare Research";
                    break;
                case "G111":
                    res = "Banks";
                    break;
                case "G211":
                    res = "Consumer Financing";
                    break;
                case "G221":
                    res = "Venture Capital";
                    break;
                case "G222":
                    res = "Specialize Business Financing";
                    break;
                case "G311":
                    res = "Investment Management";
                    break;
                case "G312":
                    res = "Investment Banking & Brokerage Services";
                    break;
                case "G313":
                    res = "Market Operators";
                    break;
                case "G314":
                    res = "Investment Service Support";
                    break;
                case "G411":
                    res = "Insurance Brokers";
                    break;
                case "G412":
                    res = "General Insurance";
                    break;
                case "G413":
                    res = "Life Insurance";
                    break;
                case "G414":
                    res = "Reinsurance";
                    break;
                case "G511":
                    res = "Financial Holdings";
                    break;
                case "G512":
                    res = "Investment Companies";
                    break;
                case "H111":
                    res = "Real Estate Development & Management";
                    break;
                case "H112":
                    res = "Real Estate Services";
                    break;
                case "I111":
                    res = "Online Applications & Services";
                    break;
                case "I121":
                    res = "IT Services & Consulting";
                    break;
                case "I131":
                    res = "Software";
                    break;
                case "I211":
                    res = "Networking Equipment";
                    break;
                case "I221":
                    res = "Computer Hardware";
                    break;
                case "I231":
                    res = "Electronic Equipment & Instruments";
                    break;
                case "I232":
                    res = "Electronic Components & Semiconductors";
                    break;
                case "J111":
                    res = "Airport Operators";
                    break;
                case "J112":
                    res = "Highways & Railtracks";
                    break;
                case "J113":
                    res = "Marine Ports & Services";
                    break;
                case "J211":
                    res = "Heavy Constructions & Civil Engineering";
                    break;
                case "J311":
                    res = "Wired Telecommunication Service";
                    break;
                case "J312":
                    res = "Integrated Telecommunication Service";
                    break;
                case "J321":
                    res = "Wireless Telecommunication Services";
                    break;
                case "J411":
                    res = "Electric Utilities";
                    break;
                case "J421":
                    res = "Gas Utilities";
                    break;
                case "J431":
                    res = "Water Utilities";
                    break;
                case "K111":
                    res = "Airlines";
                    break;
                case "K121":
                    res = "Passenger Marine Transportation";
                    break;
                case "K131":
                    res = "Rail";
                    break;
                case "K132":
                    res = "Road Transportation";
                    break;
                case "K211":
                    res = "Logistics & Deliveries";
                    break;
                case "Z111":
                    res = "Mutual Fund / ETFs";
                    break;
                case "Z112":
                    res = "Real Estate Investment Trusts";
                    break;
                case "Z113":
                    res = "Infrastructure Investment Trusts";
                    break;
                case "Z211":
                    res = "Government Bonds";
                    break;
                case "Z212":
                    res = "Corporate Bonds";
                    break;
            }
            
            // Appending after the switch keeps the result pipe-terminated even on no match, in the
            // same form as the pieces GetIndex joins.
            return res + "|"; 
        }

        /// <summary>
        /// Collects the non-dash characters from slots 19 to 27 and slot 30 of the segment after
        /// the first colon, in slot order. It parses the input itself rather than calling
        /// GetRemarks2Char per slot. Slots 28 and 29 are passed over, and a segment shorter than 19
        /// characters yields an empty string. Example: a segment with 'E' at slot 19, dashes in
        /// slots 20 to 27 and 'X' at slot 30 returns "EX".
        /// </summary>
        public static string GetNotasiKhusus(string str)
        {
            if (str.Length < 1) return "";

            // With no colon the split gives one element and the guard below returns empty, as in
            // GetRemarks2Char.
            string[] remms = str.Split(':');
            if (remms.Length < 2)
                return "";

            string outc = "";
            // j is the 1-based slot number, kept one ahead of i.
            int j = 1;
            string rem = remms[1];
            for (int i = 0; i < rem.Length; i++)
            {
                var r = rem[i];

                // && binds tighter than ||, so this means slot 19 to 27 inclusive, or slot 30.
                if (j >= 19 && j <= 27 || j == 30)
                {
                    // Dashes are dropped rather than kept as placeholders, so positions in the
                    // result do not line up with slot numbers. "EX" alone cannot tell which of the
                    // ten slots held E.
                    if (r != '-')
                        outc += r;
                }

                j++;
            }

            return outc;
        }

        /// <summary>
        /// Turns each character of data into one line of text. Fourteen letters are recognised, and
        /// each adds a pipe, the letter, a dash and its description. Every character, known or not,
        /// is followed by Environment.NewLine. An unrecognised character such as a digit or a
        /// lower-case letter produces an empty line, and empty data returns an empty string.
        /// Example: "EX" gives "|E - Negative equity" and "|X - WatchList", each followed by a
        /// newline.
        /// </summary>
        public static string GetNotasiKhususRemark(string data)
        {
            string output = "";
            // The loop reads characters in order, so the lines come out in input order. A letter
            // repeated in data is described once for each occurrence.
            string x = data;
            for (int i = 0; i < x.Length; i++)
            {
                var s = x[i];
                // Matching is on the exact char, so lower-case letters fall through to the newline
                // with no text.
                switch (s)
                {
                    case 'B':
                        output += "|B - Bankruptcy filing against the company";
                        break;
                    case 'M':
                        output += "|M - Moratorioum of debt payment";
                        break;
                    case 'E':
                        output += "|E - Negative equity";
                        break;
                    case 'A':
                        output += "|A - Adverse opinion of the audited financial report";
                        break;
                    case 'D':
                        output += "|D - Disclaimer opinion of the audited financial report";
                        break;
                    case 'L':
                        output += "|L - Late submission of financial report";
                        break;
                    case 'S':
                        output += "|S - No sales based on latest financial report";
                        break;
                    case 'C':
                        output += "|C - Lawsuit against Listed Company, its subsidiary, and/or member of Board of Directors and Board of Commisioners of Listed Company which has Material impact";
                        break;
                    case 'Q':
                        output += "|Q - Restriction of business activity of Listed Company and/or its subsidiary by regulator";
                        break;
                    case 'Y':
                        output += "|Y - Listed Company has not held Annual General Meeting of Shareholders until 6 (six) months after the end of previous year";
                        break;
                    case 'F':
                        output += "|F - Administrative sanction from OJK due to minor offense";
                        break;
                    case 'G':
                        output += "|G - Administrative sanction from OJK due to moderate offense";
                        break;
                    case 'V':
                        output += "|V - Administrative sanction from OJK due to serious offense";
                        break;
                    case 'X':
                        output += "|X - WatchList";
                        break;
                }
                // Sits outside the switch, so it runs for unmatched characters too. Non-empty
                // output therefore always ends with a newline.
                output += Environment.NewLine;
            }

            return output;
        }
    }
}
