/*
 * Turns a colon-delimited remark string into readable labels and flags by treating the text after
 * the first colon as a row of fixed, 1-based character positions. Every public getter reads its
 * own position or positions through GetRemarks2Char and maps the characters through a switch,
 * where a '-' or a position past the end counts as empty. The positions read are: 1 and 2 for
 * corporate action, 3 for margin, 4 for pre-opening, 5 for board, 6 to 14 for index membership, 15
 * for sector, 15 to 18 for sub-industry, and 19 to 30 for special-notation letters. GetIndex and
 * GetSubIndustry build pipe-separated text that callers can split on '|'. The only shared state is
 * ListSubIndustry, which is empty until ListSubIndustry_Init fills it.
 */
using System;
using System.Collections.Generic;

namespace TALRANIA.Net
{
    /// <summary>
    /// Stateless decoder apart from the static ListSubIndustry list. Most getters are static and
    /// need no instance. GetIndexDigit11 to GetIndexDigit14 are declared without static, so calling
    /// them needs a Remarks2 object.
    /// </summary>
    class Remarks2
    {
        /// <summary>
        /// Returns the single character at 1-based position pos of the segment after the first ':'
        /// in data, or "" when there is nothing to read. Every getter in this class depends on this
        /// helper, so a change here changes every decoded field. Example: for data "AAA:XD-M1", pos
        /// 1 gives "X", pos 3 gives "" because the character there is '-', and pos 20 gives ""
        /// because the segment has only five characters.
        /// </summary>
        private static string GetRemarks2Char(string data, int pos)
        {
            // Null and empty input both return "" here, so every getter accepts a null remark
            // without throwing. Each getter then falls through to its own "no match" value.
            if (string.IsNullOrEmpty(data))
                return "";
            else if (data.Length < 1)
                return "";
            else
            {
                // Only data_split[1] is used, meaning the text between the first and the second
                // colon. In "P:ABC:DEF" the segment is "ABC", and anything after a second colon is
                // ignored.
                string[] data_split = data.Split(':');
                // With no colon at all, Split returns one element, so a remark without a ':'
                // decodes as empty at every position.
                if (data_split.Length < 2)
                    return "";

                string result = "";
                // Positions are counted from 1, not 0, to match the pos values the getters pass. A
                // pos of 0 or below never equals idx, so it falls through to "".
                int idx = 1;
                string datastring = data_split[1];
                // Walks the segment until it reaches the requested position. It returns on the
                // first match, so the cost grows with pos and never exceeds the segment length.
                foreach (char c in datastring)
                {
                    if (idx == pos)
                    {
                        // A '-' marks a position that has no value. It is reported as "" rather
                        // than "-", so callers never have to test for the dash themselves.
                        if (c != '-')
                            result = c.ToString();

                        return result;
                    }
                    idx++;
                }
                // Reached only when the segment is shorter than pos; result is still "" at this
                // point.
                return result;
            }
        }

        /// <summary>
        /// Builds a two-character key from positions 1 and 2 and maps it to a corporate-action
        /// label, returning "" when the key matches no case. The original string is kept in remarks
        /// because the data parameter is overwritten with the key.
        /// </summary>
        public static string GetCorporateAction(string data)
        {
            string remarks = data;
            data = GetRemarks2Char(remarks, 1);
            // Each call may add "" instead of a character, so the key can be shorter than two
            // characters. Example: a segment starting "X-" gives key "X", which matches no case
            // and yields "". A segment starting "XD" gives "XD" and the "Ex Dividen" label.
            data += GetRemarks2Char(remarks, 2);

            string digit = "";
            // There is no default branch; any unlisted key, including "", leaves digit as "".
            switch (data)
            {
                case "CD":
                    digit = "Cum Dividen";
                    break;
                case "CB":
                    digit = "Cum Bonus";
                    break;
                case "CR":
                    digit = "Cum HMETD";
                    break;
                case "CA":
                    digit = "Cum Dividen Tunai/Saham/Bonus";
                    break;
                case "XD":
                    digit = "Ex Dividen";
                    break;
                case "XB":
                    digit = "Ex Bonus";
                    break;
                case "XR":
                    digit = "Ex HMETD";
                    break;
                case "XA":
                    digit = "Ex Dividen Tunai/Saham/Bonus";
                    break;
                case "SS":
                    digit = "Stock Split";
                    break;
                case "RS":
                    digit = "Reverse Stock Split";
                    break;
            };

            // The returned label is for display only. An empty string means position 1 or 2 was
            // missing, a dash, or an unknown pair.
            return digit;
        }

        /// <summary>
        /// Maps the single character at position 3 to one of four margin labels. Any other value, a
        /// dash or a missing position gives "".
        /// </summary>
        public static string GetMargin(string data)
        {
            data = GetRemarks2Char(data, 3);
            
            string digit = "";
            // Keys are single-character strings because GetRemarks2Char returns a string. The
            // match is case-sensitive, so a lowercase 'm' matches nothing.
            switch (data)
            {
                case "M":
                    digit = "Margin";
                    break;
                case "S":
                    digit = "Margin & Short";
                    break;
                case "U":
                    digit = "Non Margin";
                    break;
                case "D":
                    digit = "Efek tidak dijamin";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Reads the same position 3 as GetMargin but returns "1" or "0" for programmatic use. If
        /// GetMargin's codes change, this table should change with them to keep the two consistent.
        /// </summary>
        public static string GetMarginFlag(string data)
        {
            data = GetRemarks2Char(data, 3);

            // Starts at "0", so only 'M' and 'S' switch the flag on. 'U', 'D', a dash, a missing
            // position and null input all give "0".
            string digit = "0";
            switch (data)
            {
                case "M":
                    digit = "1";
                    break;
                case "S":
                    digit = "1";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Reads position 4. Unlike most getters here, it never returns "", because the default
        /// branch labels everything except 'O' as non-pre-opening.
        /// </summary>
        public static string GetPreOp(string data)
        {
            data = GetRemarks2Char(data, 4);

            string digit = "";
            switch (data)
            {
                case "O":
                    digit = "Pre Opening";
                    break;
                // The default branch also catches "" from a dash, a short segment, a missing colon
                // or null input. A remark with no data at all is therefore shown as "Non Pre
                // Opening".
                default:
                    digit = "Non Pre Opening";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Flag form of GetPreOp for the same position 4: "1" only for 'O', "0" in every other
        /// case. This matches GetPreOp's split between its one named case and its default.
        /// </summary>
        public static string GetPreOpFlag(string data)
        {
            data = GetRemarks2Char(data, 4);

            string digit = "0";
            switch (data)
            {
                case "O":
                    digit = "1";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Reads position 5 and returns a board label followed by '|', or "" for any other
        /// character. The result is the first piece that GetIndex concatenates.
        /// </summary>
        public static string GetBoard(string data)
        {
            data = GetRemarks2Char(data, 5);

            string digit = "";
            switch (data)
            {
                case "1":
                    // Each label carries its own trailing '|'. Concatenating several pieces
                    // therefore needs no separator logic, and an empty piece adds nothing.
                    digit = "MBX|";
                    break;
                case "2":
                    digit = "DBX|";
                    break;
                case "3":
                    digit = "ACX|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Concatenates the board at position 5, the index tables at positions 6 to 10, and the
        /// sector at position 15 into one '|'-terminated list. Positions 11 to 14 are not part of
        /// this string.
        /// </summary>
        public static string GetIndex(string data)
        {
            // The order of these calls sets the order of labels in the result: board first, then
            // positions 6 through 10, then sector.
            string result = GetBoard(data);
            result += GetIndexDigit6(data);
            result += GetIndexDigit7(data);
            result += GetIndexDigit8(data);
            result += GetIndexDigit9(data);
            result += GetIndexDigit10(data);
            // GetSector reads position 15, the same position GetSubIndustry uses as the first
            // character of its four-character key.
            result += GetSector(data);

            // Example: a segment "-----16--------1" gives the first board label, then the two
            // labels coded by '6' at position 6, then the sector label for '1', with every label
            // ending in '|'. If every position is empty or a dash, the result is "".
            return result;
        }

        /// <summary>
        /// Maps position 6 to a set of index labels. The other four index tables, for positions 7
        /// to 10, use the same code layout with different label names.
        /// </summary>
        public static string GetIndexDigit6(string data)
        {
            data = GetRemarks2Char(data, 6);

            string digit = "";
            // The 31 codes cover every non-empty subset of five base labels. '1' to '5' are the
            // single labels; '6' to 'F' are the ten pairs; 'G' to 'R' are the ten triples; 'S' to
            // 'W' are the five groups of four; 'X' is all five. Labels always appear in base
            // order. Example: '6' is base 1 with base 2, and 'D' is base 3 with base 4.
            switch (data)
            {
                case "1":
                    digit = "COMPOSITE|";
                    break;
                case "2":
                    digit = "LQ45|";
                    break;
                case "3":
                    digit = "JII|";
                    break;
                case "4":
                    digit = "KOMPAS100|";
                    break;
                case "5":
                    digit = "BISNIS-27|";
                    break;
                case "6":
                    digit = "COMPOSITE|LQ45|";
                    break;
                case "7":
                    digit = "COMPOSITE|JII|";
                    break;
                case "8":
                    digit = "COMPOSITE|KOMPAS100|";
                    break;
                case "9":
                    digit = "COMPOSITE|BISNIS-27|";
                    break;
                // The pair codes continue from '9' into letters: A is 2 with 3, B is 2 with 4, C
                // is 2 with 5, D is 3 with 4, E is 3 with 5, F is 4 with 5.
                case "A":
                    digit = "LQ45|JII|";
                    break;
                case "B":
                    digit = "LQ45|KOMPAS100|";
                    break;
                case "C":
                    digit = "LQ45|BISNIS-27|";
                    break;
                case "D":
                    digit = "JII|KOMPAS100|";
                    break;
                case "E":
                    digit = "JII|BISNIS-27|";
                    break;
                case "F":
                    digit = "KOMPAS100|BISNIS-27|";
                    break;
                // The triple codes run G, H, J, K, L, M, N, P, Q, R. The letters 'I' and 'O' are
                // not codes in this table, so those characters yield "".
                case "G":
                    digit = "COMPOSITE|LQ45|JII|";
                    break;
                case "H":
                    digit = "COMPOSITE|LQ45|KOMPAS100|";
                    break;
                case "J":
                    digit = "COMPOSITE|LQ45|BISNIS-27|";
                    break;
                case "K":
                    digit = "COMPOSITE|JII|KOMPAS100|";
                    break;
                case "L":
                    digit = "COMPOSITE|JII|BISNIS-27|";
                    break;
                case "M":
                    digit = "COMPOSITE|KOMPAS100|BISNIS-27|";
                    break;
                case "N":
                    digit = "LQ45|JII|KOMPAS100|";
                    break;
                case "P":
                    digit = "LQ45|JII|BISNIS-27|";
                    break;
                case "Q":
                    digit = "LQ45|KOMPAS100|BISNIS-27|";
                    break;
                case "R":
                    digit = "JII|KOMPAS100|BISNIS-27|";
                    break;
                // The codes S to W each leave out one base label: S leaves out 5, T leaves out 4,
                // U leaves out 3, V leaves out 2, W leaves out 1.
                case "S":
                    digit = "COMPOSITE|LQ45|JII|KOMPAS100|";
                    break;
                case "T":
                    digit = "COMPOSITE|LQ45|JII|BISNIS-27|";
                    break;
                case "U":
                    digit = "COMPOSITE|LQ45|KOMPAS100|BISNIS-27|";
                    break;
                case "V":
                    digit = "COMPOSITE|JII|KOMPAS100|BISNIS-27|";
                    break;
                case "W":
                    digit = "LQ45|JII|KOMPAS100|BISNIS-27|";
                    break;
                // 'X' lists all five base labels in order, the longest result this table can
                // produce.
                case "X":
                    digit = "COMPOSITE|LQ45|JII|KOMPAS100|BISNIS-27|";
                    break;
            };

            // Returns "" for an unlisted character, a dash or a missing position. GetIndex can
            // then append the result without checking it.
            return digit;
        }

        /// <summary>
        /// Position-7 table with the same 31-code subset layout as GetIndexDigit6, applied to a
        /// different set of five base labels. Each label ends with '|'.
        /// </summary>
        public static string GetIndexDigit7(string data)
        {
            data = GetRemarks2Char(data, 7);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "PEFINDO25|";
                    break;
                case "2":
                    digit = "SRI-KEHATI|";
                    break;
                case "3":
                    digit = "ISSI|";
                    break;
                case "4":
                    digit = "IDX30|";
                    break;
                case "5":
                    digit = "INFOBANK15|";
                    break;
                case "6":
                    digit = "PEFINDO25|SRI-KEHATI|";
                    break;
                case "7":
                    digit = "PEFINDO25|ISSI|";
                    break;
                case "8":
                    digit = "PEFINDO25|IDX30|";
                    break;
                case "9":
                    digit = "PEFINDO25|INFOBANK15|";
                    break;
                case "A":
                    digit = "SRI-KEHATI|ISSI|";
                    break;
                case "B":
                    digit = "SRI-KEHATI|IDX30|";
                    break;
                case "C":
                    digit = "SRI-KEHATI|INFOBANK15|";
                    break;
                case "D":
                    digit = "ISSI|IDX30|";
                    break;
                case "E":
                    digit = "ISSI|INFOBANK15|";
                    break;
                case "F":
                    digit = "IDX30|INFOBANK15|";
                    break;
                case "G":
                    digit = "PEFINDO25|SRI-KEHATI|ISSI|";
                    break;
                case "H":
                    digit = "PEFINDO25|SRI-KEHATI|IDX30|";
                    break;
                case "J":
                    digit = "PEFINDO25|SRI-KEHATI|INFOBANK15|";
                    break;
                case "K":
                    digit = "PEFINDO25|ISSI|IDX30|";
                    break;
                case "L":
                    digit = "PEFINDO25|ISSI|INFOBANK15|";
                    break;
                case "M":
                    digit = "PEFINDO25|IDX30|INFOBANK15|";
                    break;
                case "N":
                    digit = "SRI-KEHATI|ISSI|IDX30|";
                    break;
                case "P":
                    digit = "SRI-KEHATI|ISSI|INFOBANK15|";
                    break;
                case "Q":
                    digit = "SRI-KEHATI|IDX30|INFOBANK15|";
                    break;
                case "R":
                    digit = "ISSI|IDX30|INFOBANK15|";
                    break;
                case "S":
                    digit = "PEFINDO25|SRI-KEHATI|ISSI|IDX30|";
                    break;
                case "T":
                    digit = "PEFINDO25|SRI-KEHATI|ISSI|INFOBANK15|";
                    break;
                case "U":
                    digit = "PEFINDO25|SRI-KEHATI|IDX30|INFOBANK15|";
                    break;
                case "V":
                    digit = "PEFINDO25|ISSI|IDX30|INFOBANK15|";
                    break;
                case "W":
                    digit = "SRI-KEHATI|ISSI|IDX30|INFOBANK15|";
                    break;
                case "X":
                    digit = "PEFINDO25|SRI-KEHATI|ISSI|IDX30|INFOBANK15|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Position-8 table using the same subset coding as GetIndexDigit6: '1' to '5' single, '6'
        /// to 'F' pairs, 'G' to 'R' triples, 'S' to 'W' fours, 'X' all five.
        /// </summary>
        public static string GetIndexDigit8(string data)
        {
            data = GetRemarks2Char(data, 8);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "SMinfra18|";
                    break;
                case "2":
                    digit = "MNC36|";
                    break;
                case "3":
                    digit = "Investor33|";
                    break;
                case "4":
                    digit = "I-GRADE|";
                    break;
                case "5":
                    digit = "IDXSMC-COM|";
                    break;
                case "6":
                    digit = "SMinfra18|MNC36|";
                    break;
                case "7":
                    digit = "SMinfra18|Investor33|";
                    break;
                case "8":
                    digit = "SMinfra18|I-GRADE|";
                    break;
                case "9":
                    digit = "SMinfra18|IDXSMC-COM|";
                    break;
                case "A":
                    digit = "MNC36|Investor33|";
                    break;
                case "B":
                    digit = "MNC36|I-GRADE|";
                    break;
                case "C":
                    digit = "MNC36|IDXSMC-COM|";
                    break;
                case "D":
                    digit = "Investor33|I-GRADE|";
                    break;
                case "E":
                    digit = "Investor33|IDXSMC-COM|";
                    break;
                case "F":
                    digit = "I-GRADE|IDXSMC-COM|";
                    break;
                case "G":
                    digit = "SMinfra18|MNC36|Investor33|";
                    break;
                case "H":
                    digit = "SMinfra18|MNC36|I-GRADE|";
                    break;
                case "J":
                    digit = "SMinfra18|MNC36|IDXSMC-COM|";
                    break;
                case "K":
                    digit = "SMinfra18|Investor33|I-GRADE|";
                    break;
                case "L":
                    digit = "SMinfra18|Investor33|IDXSMC-COM|";
                    break;
                case "M":
                    digit = "SMinfra18|I-GRADE|IDXSMC-COM|";
                    break;
                case "N":
                    digit = "MNC36|Investor33|I-GRADE|";
                    break;
                case "P":
                    digit = "MNC36|Investor33|IDXSMC-COM|";
                    break;
                case "Q":
                    digit = "MNC36|I-GRADE|IDXSMC-COM|";
                    break;
                case "R":
                    digit = "Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "S":
                    digit = "SMinfra18|MNC36|Investor33|I-GRADE|";
                    break;
                case "T":
                    digit = "SMinfra18|MNC36|Investor33|IDXSMC-COM|";
                    break;
                case "U":
                    digit = "SMinfra18|MNC36|I-GRADE|IDXSMC-COM|";
                    break;
                case "V":
                    digit = "SMinfra18|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "W":
                    digit = "MNC36|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
                case "X":
                    digit = "SMinfra18|MNC36|Investor33|I-GRADE|IDXSMC-COM|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Position-9 table with the same subset coding over its own five base labels. Each
        /// returned label ends in '|' for concatenation in GetIndex.
        /// </summary>
        public static string GetIndexDigit9(string data)
        {
            data = GetRemarks2Char(data, 9);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "IDXSMC-LIQ|";
                    break;
                case "2":
                    digit = "IDXHIDIV20|";
                    break;
                case "3":
                    digit = "IDXBUMN20|";
                    break;
                case "4":
                    digit = "JII70|";
                    break;
                case "5":
                    digit = "IDX80|";
                    break;
                case "6":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|";
                    break;
                case "7":
                    digit = "IDXSMC-LIQ|IDXBUMN20|";
                    break;
                case "8":
                    digit = "IDXSMC-LIQ|JII70|";
                    break;
                case "9":
                    digit = "IDXSMC-LIQ|IDX80|";
                    break;
                case "A":
                    digit = "IDXHIDIV20|IDXBUMN20|";
                    break;
                case "B":
                    digit = "IDXHIDIV20|JII70|";
                    break;
                case "C":
                    digit = "IDXHIDIV20|IDX80|";
                    break;
                case "D":
                    digit = "IDXBUMN20|JII70|";
                    break;
                case "E":
                    digit = "IDXBUMN20|IDX80|";
                    break;
                case "F":
                    digit = "JII70|IDX80|";
                    break;
                case "G":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|";
                    break;
                case "H":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|JII70|";
                    break;
                case "J":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|IDX80|";
                    break;
                case "K":
                    digit = "IDXSMC-LIQ|IDXBUMN20|JII70|";
                    break;
                case "L":
                    digit = "IDXSMC-LIQ|IDXBUMN20|IDX80|";
                    break;
                case "M":
                    digit = "IDXSMC-LIQ|JII70|IDX80|";
                    break;
                case "N":
                    digit = "IDXHIDIV20|IDXBUMN20|JII70|";
                    break;
                case "P":
                    digit = "IDXHIDIV20|IDXBUMN20|IDX80|";
                    break;
                case "Q":
                    digit = "IDXHIDIV20|JII70|IDX80|";
                    break;
                case "R":
                    digit = "IDXBUMN20|JII70|IDX80|";
                    break;
                case "S":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|JII70|";
                    break;
                case "T":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|IDX80|";
                    break;
                case "U":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|JII70|IDX80|";
                    break;
                case "V":
                    digit = "IDXSMC-LIQ|IDXBUMN20|JII70|IDX80|";
                    break;
                case "W":
                    digit = "IDXHIDIV20|IDXBUMN20|JII70|IDX80|";
                    break;
                case "X":
                    digit = "IDXSMC-LIQ|IDXHIDIV20|IDXBUMN20|JII70|IDX80|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Position-10 table, the last index table that GetIndex includes. It uses the same 31
        /// subset codes; unknown characters, 'I', 'O', dashes and missing positions give "".
        /// </summary>
        public static string GetIndexDigit10(string data)
        {
            data = GetRemarks2Char(data, 10);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "IDXV30|";
                    break;
                case "2":
                    digit = "IDXG30|";
                    break;
                case "3":
                    digit = "IDXQ30|";
                    break;
                case "4":
                    digit = "IDXESGL|";
                    break;
                case "5":
                    digit = "Index25|";
                    break;
                case "6":
                    digit = "IDXV30|IDXG30|";
                    break;
                case "7":
                    digit = "IDXV30|IDXQ30|";
                    break;
                case "8":
                    digit = "IDXV30|IDXESGL|";
                    break;
                case "9":
                    digit = "IDXV30|Index25|";
                    break;
                case "A":
                    digit = "IDXG30|IDXQ30|";
                    break;
                case "B":
                    digit = "IDXG30|IDXESGL|";
                    break;
                case "C":
                    digit = "IDXG30|Index25|";
                    break;
                case "D":
                    digit = "IDXQ30|IDXESGL|";
                    break;
                case "E":
                    digit = "IDXQ30|Index25|";
                    break;
                case "F":
                    digit = "IDXESGL|Index25|";
                    break;
                case "G":
                    digit = "IDXV30|IDXG30|IDXQ30|";
                    break;
                case "H":
                    digit = "IDXV30|IDXG30|IDXESGL|";
                    break;
                case "J":
                    digit = "IDXV30|IDXG30|Index25|";
                    break;
                case "K":
                    digit = "IDXV30|IDXQ30|IDXESGL|";
                    break;
                case "L":
                    digit = "IDXV30|IDXQ30|Index25|";
                    break;
                case "M":
                    digit = "IDXV30|IDXESGL|Index25|";
                    break;
                case "N":
                    digit = "IDXG30|IDXQ30|IDXESGL|";
                    break;
                case "P":
                    digit = "IDXG30|IDXQ30|Index25|";
                    break;
                case "Q":
                    digit = "IDXG30|IDXESGL|Index25|";
                    break;
                case "R":
                    digit = "IDXQ30|IDXESGL|Index25|";
                    break;
                case "S":
                    digit = "IDXV30|IDXG30|IDXQ30|IDXESGL|";
                    break;
                case "T":
                    digit = "IDXV30|IDXG30|IDXQ30|Index25|";
                    break;
                case "U":
                    digit = "IDXV30|IDXG30|IDXESGL|Index25|";
                    break;
                case "V":
                    digit = "IDXV30|IDXQ30|IDXESGL|Index25|";
                    break;
                case "W":
                    digit = "IDXG30|IDXQ30|IDXESGL|Index25|";
                    break;
                case "X":
                    digit = "IDXV30|IDXG30|IDXQ30|IDXESGL|Index25|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Reads position 11 with the same code set as the index tables, but returns only
        /// separators. The number of '|' characters equals the number of labels the code stands
        /// for: 1 for '1' to '5', 2 for '6' to 'F', 3 for 'G' to 'R', 4 for 'S' to 'W', and 5 for
        /// 'X'.
        /// </summary>
        public string GetIndexDigit11(string data)
        {
            data = GetRemarks2Char(data, 11);

            string digit = "";
            // Codes outside the table give "", so the separator count is 0 for a dash, a missing
            // position, or the letters 'I' and 'O'.
            switch (data)
            {
                case "1":
                    digit = "|";
                    break;
                case "2":
                    digit = "|";
                    break;
                case "3":
                    digit = "|";
                    break;
                case "4":
                    digit = "|";
                    break;
                case "5":
                    digit = "|";
                    break;
                case "6":
                    digit = "||";
                    break;
                case "7":
                    digit = "||";
                    break;
                case "8":
                    digit = "||";
                    break;
                case "9":
                    digit = "||";
                    break;
                case "A":
                    digit = "||";
                    break;
                case "B":
                    digit = "||";
                    break;
                case "C":
                    digit = "||";
                    break;
                case "D":
                    digit = "||";
                    break;
                case "E":
                    digit = "||";
                    break;
                case "F":
                    digit = "||";
                    break;
                case "G":
                    digit = "|||";
                    break;
                case "H":
                    digit = "|||";
                    break;
                case "J":
                    digit = "|||";
                    break;
                case "K":
                    digit = "|||";
                    break;
                case "L":
                    digit = "|||";
                    break;
                case "M":
                    digit = "|||";
                    break;
                case "N":
                    digit = "|||";
                    break;
                case "P":
                    digit = "|||";
                    break;
                case "Q":
                    digit = "|||";
                    break;
                case "R":
                    digit = "|||";
                    break;
                case "S":
                    digit = "||||";
                    break;
                case "T":
                    digit = "||||";
                    break;
                case "U":
                    digit = "||||";
                    break;
                case "V":
                    digit = "||||";
                    break;
                case "W":
                    digit = "||||";
                    break;
                case "X":
                    // 'X' yields five separators, matching the five labels that an 'X' stands for
                    // in the labelled tables.
                    digit = "|||||";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Separator-only decoder for position 12, with the same code-to-count mapping as
        /// GetIndexDigit11: one '|' per label in the coded subset.
        /// </summary>
        public string GetIndexDigit12(string data)
        {
            data = GetRemarks2Char(data, 12);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "|";
                    break;
                case "2":
                    digit = "|";
                    break;
                case "3":
                    digit = "|";
                    break;
                case "4":
                    digit = "|";
                    break;
                case "5":
                    digit = "|";
                    break;
                case "6":
                    digit = "||";
                    break;
                case "7":
                    digit = "||";
                    break;
                case "8":
                    digit = "||";
                    break;
                case "9":
                    digit = "||";
                    break;
                case "A":
                    digit = "||";
                    break;
                case "B":
                    digit = "||";
                    break;
                case "C":
                    digit = "||";
                    break;
                case "D":
                    digit = "||";
                    break;
                case "E":
                    digit = "||";
                    break;
                case "F":
                    digit = "||";
                    break;
                case "G":
                    digit = "|||";
                    break;
                case "H":
                    digit = "|||";
                    break;
                case "J":
                    digit = "|||";
                    break;
                case "K":
                    digit = "|||";
                    break;
                case "L":
                    digit = "|||";
                    break;
                case "M":
                    digit = "|||";
                    break;
                case "N":
                    digit = "|||";
                    break;
                case "P":
                    digit = "|||";
                    break;
                case "Q":
                    digit = "|||";
                    break;
                case "R":
                    digit = "|||";
                    break;
                case "S":
                    digit = "||||";
                    break;
                case "T":
                    digit = "||||";
                    break;
                case "U":
                    digit = "||||";
                    break;
                case "V":
                    digit = "||||";
                    break;
                case "W":
                    digit = "||||";
                    break;
                case "X":
                    digit = "|||||";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Separator-only decoder for position 13. For example, 'K' is a triple code, so it gives
        /// "|||", and '-' gives "".
        /// </summary>
        public string GetIndexDigit13(string data)
        {
            data = GetRemarks2Char(data, 13);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "|";
                    break;
                case "2":
                    digit = "|";
                    break;
                case "3":
                    digit = "|";
                    break;
                case "4":
                    digit = "|";
                    break;
                case "5":
                    digit = "|";
                    break;
                case "6":
                    digit = "||";
                    break;
                case "7":
                    digit = "||";
                    break;
                case "8":
                    digit = "||";
                    break;
                case "9":
                    digit = "||";
                    break;
                case "A":
                    digit = "||";
                    break;
                case "B":
                    digit = "||";
                    break;
                case "C":
                    digit = "||";
                    break;
                case "D":
                    digit = "||";
                    break;
                case "E":
                    digit = "||";
                    break;
                case "F":
                    digit = "||";
                    break;
                case "G":
                    digit = "|||";
                    break;
                case "H":
                    digit = "|||";
                    break;
                case "J":
                    digit = "|||";
                    break;
                case "K":
                    digit = "|||";
                    break;
                case "L":
                    digit = "|||";
                    break;
                case "M":
                    digit = "|||";
                    break;
                case "N":
                    digit = "|||";
                    break;
                case "P":
                    digit = "|||";
                    break;
                case "Q":
                    digit = "|||";
                    break;
                case "R":
                    digit = "|||";
                    break;
                case "S":
                    digit = "||||";
                    break;
                case "T":
                    digit = "||||";
                    break;
                case "U":
                    digit = "||||";
                    break;
                case "V":
                    digit = "||||";
                    break;
                case "W":
                    digit = "||||";
                    break;
                case "X":
                    digit = "|||||";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Separator-only decoder for position 14. It uses the same counts as positions 11 to 13,
        /// so 'S' to 'W' give four pipes and 'X' gives five.
        /// </summary>
        public string GetIndexDigit14(string data)
        {
            data = GetRemarks2Char(data, 14);

            string digit = "";
            switch (data)
            {
                case "1":
                    digit = "|";
                    break;
                case "2":
                    digit = "|";
                    break;
                case "3":
                    digit = "|";
                    break;
                case "4":
                    digit = "|";
                    break;
                case "5":
                    digit = "|";
                    break;
                case "6":
                    digit = "||";
                    break;
                case "7":
                    digit = "||";
                    break;
                case "8":
                    digit = "||";
                    break;
                case "9":
                    digit = "||";
                    break;
                case "A":
                    digit = "||";
                    break;
                case "B":
                    digit = "||";
                    break;
                case "C":
                    digit = "||";
                    break;
                case "D":
                    digit = "||";
                    break;
                case "E":
                    digit = "||";
                    break;
                case "F":
                    digit = "||";
                    break;
                case "G":
                    digit = "|||";
                    break;
                case "H":
                    digit = "|||";
                    break;
                case "J":
                    digit = "|||";
                    break;
                case "K":
                    digit = "|||";
                    break;
                case "L":
                    digit = "|||";
                    break;
                case "M":
                    digit = "|||";
                    break;
                case "N":
                    digit = "|||";
                    break;
                case "P":
                    digit = "|||";
                    break;
                case "Q":
                    digit = "|||";
                    break;
                case "R":
                    digit = "|||";
                    break;
                case "S":
                    digit = "||||";
                    break;
                case "T":
                    digit = "||||";
                    break;
                case "U":
                    digit = "||||";
                    break;
                case "V":
                    digit = "||||";
                    break;
                case "W":
                    digit = "||||";
                    break;
                case "X":
                    digit = "|||||";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Maps the single character at position 15 to one sector label ending in '|'. This table
        /// is not a subset code: each character stands for exactly one label.
        /// </summary>
        public static string GetSector(string data)
        {
            data = GetRemarks2Char(data, 15);

            string digit = "";
            // Valid codes are '1' to '9', 'A' to 'K', and 'Z'. Any other character, including 'L'
            // to 'Y', gives "".
            switch (data)
            {
                case "1":
                    digit = "AGRI|";
                    break;
                case "2":
                    digit = "MINING|";
                    break;
                case "3":
                    digit = "BASIC-IND|";
                    break;
                case "4":
                    digit = "MISC-IND|";
                    break;
                case "5":
                    digit = "CONSUMER|";
                    break;
                case "6":
                    digit = "PROPERTY|";
                    break;
                case "7":
                    digit = "INFRASTRUC|";
                    break;
                case "8":
                    digit = "FINANCE|";
                    break;
                case "9":
                    digit = "TRADE|";
                    break;
                case "A":
                    digit = "IDXENERGY|";
                    break;
                case "B":
                    digit = "IDXBASIC|";
                    break;
                case "C":
                    digit = "IDXINDUST|";
                    break;
                case "D":
                    digit = "IDXNONCYC|";
                    break;
                case "E":
                    digit = "IDXCYCLIC|";
                    break;
                case "F":
                    digit = "IDXHEALTH|";
                    break;
                case "G":
                    digit = "IDXFINANCE|";
                    break;
                case "H":
                    digit = "IDXPROPERT|";
                    break;
                // Unlike the index tables, this table uses 'I' as a code, so the I-prefixed
                // sub-industry ids have a matching sector here.
                case "I":
                    digit = "IDXTECHNO|";
                    break;
                case "J":
                    digit = "IDXINFRAS|";
                    break;
                case "K":
                    digit = "IDXTRANS|";
                    break;
                // 'Z' jumps past 'L' to 'Y'. It matches the Z-prefixed ids in ListSubIndustry and
                // GetSubIndustry.
                case "Z":
                    digit = "IDXINVEST|";
                    break;
            };

            return digit;
        }

        /// <summary>
        /// Shared, process-wide list of sub-industry id and name pairs, for example as items for a
        /// selection list. It stays empty until ListSubIndustry_Init runs, and every caller sees
        /// the same instance.
        /// </summary>
        public static List<ComboData> ListSubIndustry = new List<ComboData>();
        /// <summary>
        /// Plain id and display-text pair used as the element type of ListSubIndustry.
        /// </summary>
        public class ComboData
        {
            /// <summary>
            /// Four-character sub-industry code, in the same form GetSubIndustry builds from
            /// positions 15 to 18: a letter followed by three digits.
            /// </summary>
            public string Id
            {
                get;
                set;
            }
            /// <summary>
            /// Display text for the id; it is the same string GetSubIndustry returns for that code,
            /// apart from the '|' that GetSubIndustry adds.
            /// </summary>
            public string Value
            {
                get;
                set;
            }
        };
        /// <summary>
        /// Rebuilds ListSubIndustry from a fixed table. The id and text pairs are the same as the
        /// cases in GetSubIndustry, so a code added or renamed in one place should also be changed
        /// in the other.
        /// </summary>
        public static void ListSubIndustry_Init()
        {
            // Clearing first makes the method safe to repeat: a second call gives the same list,
            // not a list with every entry twice.
            ListSubIndustry.Clear();
            // Entries are added in ascending id order, and that order is the order in which
            // consumers enumerate the list.
            ListSubIndustry.Add(new ComboData { Id = "A111", Value = "Oil & Gas Production & Refinery" });
            ListSubIndustry.Add(new ComboData { Id = "A112", Value = "Oil & Gas Storage & Distribution" });
            ListSubIndustry.Add(new ComboData { Id = "A121", Value = "Coal Production" });
            ListSubIndustry.Add(new ComboData { Id = "A122", Value = "Coal Distribution" });
            ListSubIndustry.Add(new ComboData { Id = "A131", Value = "Oil & Gas Drilling Service" });
            ListSubIndustry.Add(new ComboData { Id = "A132", Value = "Oil, Gas & Coal Equipment & Services" });
            ListSubIndustry.Add(new ComboData { Id = "A211", Value = "Alternative Energy Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "A221", Value = "Alternative Fuels" });
            ListSubIndustry.Add(new ComboData { Id = "B111", Value = "Basic Chemicals" });
            ListSubIndustry.Add(new ComboData { Id = "B112", Value = "Agricultural Chemicals" });
            ListSubIndustry.Add(new ComboData { Id = "B113", Value = "Specialty Chemicals" });
            ListSubIndustry.Add(new ComboData { Id = "B121", Value = "Construction Materials" });
            ListSubIndustry.Add(new ComboData { Id = "B131", Value = "Containers & Packaging" });
            ListSubIndustry.Add(new ComboData { Id = "B141", Value = "Aluminum" });
            ListSubIndustry.Add(new ComboData { Id = "B142", Value = "Cooper" });
            ListSubIndustry.Add(new ComboData { Id = "B143", Value = "Gold" });
            ListSubIndustry.Add(new ComboData { Id = "B144", Value = "Iron & Steel" });
            ListSubIndustry.Add(new ComboData { Id = "B145", Value = "Precious Metals & Minerals" });
            ListSubIndustry.Add(new ComboData { Id = "B146", Value = "Diversified Metals & Minerals" });
            ListSubIndustry.Add(new ComboData { Id = "B147", Value = "Mining Equipment & Services" });
            ListSubIndustry.Add(new ComboData { Id = "B151", Value = "Timber" });
            ListSubIndustry.Add(new ComboData { Id = "B152", Value = "Paper" });
            ListSubIndustry.Add(new ComboData { Id = "B153", Value = "Diversified Forest" });
            ListSubIndustry.Add(new ComboData { Id = "C111", Value = "Aerospace & Defense" });
            ListSubIndustry.Add(new ComboData { Id = "C121", Value = "Building Products & Fixtures" });
            ListSubIndustry.Add(new ComboData { Id = "C131", Value = "Electrical Components & Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "C132", Value = "Heavy Electrical Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "C141", Value = "Construction Machinery & Heavy Vehicles" });
            ListSubIndustry.Add(new ComboData { Id = "C142", Value = "Agricultural & Farm Machinery" });
            ListSubIndustry.Add(new ComboData { Id = "C143", Value = "Industrial Machinery & Components" });
            ListSubIndustry.Add(new ComboData { Id = "C211", Value = "Diversified Industrial Trading" });
            ListSubIndustry.Add(new ComboData { Id = "C221", Value = "Commercial Printing" });
            ListSubIndustry.Add(new ComboData { Id = "C222", Value = "Environmental & Facilities Services" });
            ListSubIndustry.Add(new ComboData { Id = "C223", Value = "Office Supplies" });
            ListSubIndustry.Add(new ComboData { Id = "C224", Value = "Business Support Services" });
            ListSubIndustry.Add(new ComboData { Id = "C231", Value = "Human Resource & Employment Services" });
            ListSubIndustry.Add(new ComboData { Id = "C232", Value = "Research & Consulting Services" });
            ListSubIndustry.Add(new ComboData { Id = "C311", Value = "Multi-sector Holdings" });
            ListSubIndustry.Add(new ComboData { Id = "D111", Value = "Drug Retail & Distributors" });
            ListSubIndustry.Add(new ComboData { Id = "D112", Value = "Food Retail & Distributors" });
            ListSubIndustry.Add(new ComboData { Id = "D113", Value = "Supermarkets & Convenience Store" });
            ListSubIndustry.Add(new ComboData { Id = "D211", Value = "Liquors" });
            ListSubIndustry.Add(new ComboData { Id = "D212", Value = "Soft Drinks" });
            ListSubIndustry.Add(new ComboData { Id = "D221", Value = "Dairy Products" });
            ListSubIndustry.Add(new ComboData { Id = "D222", Value = "Processed Foods" });
            ListSubIndustry.Add(new ComboData { Id = "D231", Value = "Fish, Meat, & Poultry" });
            ListSubIndustry.Add(new ComboData { Id = "D232", Value = "Plantations & Crops" });
            ListSubIndustry.Add(new ComboData { Id = "D311", Value = "Tobacco" });
            ListSubIndustry.Add(new ComboData { Id = "D411", Value = "Household Products" });
            ListSubIndustry.Add(new ComboData { Id = "D421", Value = "Personal Care Products" });
            ListSubIndustry.Add(new ComboData { Id = "E111", Value = "Auto Parts & Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "E112", Value = "Tires" });
            ListSubIndustry.Add(new ComboData { Id = "E121", Value = "Car Manufacturers" });
            ListSubIndustry.Add(new ComboData { Id = "E122", Value = "Motorcycle Manufacturers" });
            ListSubIndustry.Add(new ComboData { Id = "E211", Value = "Home Furnishings" });
            ListSubIndustry.Add(new ComboData { Id = "E212", Value = "Household Appliances" });
            ListSubIndustry.Add(new ComboData { Id = "E213", Value = "Housewares & Specialties" });
            ListSubIndustry.Add(new ComboData { Id = "E311", Value = "Consumer Electronics" });
            ListSubIndustry.Add(new ComboData { Id = "E321", Value = "Sport Equipment & Hobbies Goods" });
            ListSubIndustry.Add(new ComboData { Id = "E411", Value = "Clothing, Accessories & Bags" });
            ListSubIndustry.Add(new ComboData { Id = "E412", Value = "Footwear" });
            ListSubIndustry.Add(new ComboData { Id = "E413", Value = "Textiles" });
            ListSubIndustry.Add(new ComboData { Id = "E511", Value = "Gaming Venue" });
            ListSubIndustry.Add(new ComboData { Id = "E512", Value = "Hotels, Resorts & Cruise Lines" });
            ListSubIndustry.Add(new ComboData { Id = "E513", Value = "Travel Agencies" });
            ListSubIndustry.Add(new ComboData { Id = "E514", Value = "Recreational & Sports Facilities" });
            ListSubIndustry.Add(new ComboData { Id = "E515", Value = "Restaurants" });
            ListSubIndustry.Add(new ComboData { Id = "E521", Value = "Education Services" });
            ListSubIndustry.Add(new ComboData { Id = "E522", Value = "Consumer Support Services" });
            ListSubIndustry.Add(new ComboData { Id = "E611", Value = "Advertising" });
            ListSubIndustry.Add(new ComboData { Id = "E612", Value = "Broadcasting" });
            ListSubIndustry.Add(new ComboData { Id = "E613", Value = "Cable & Satellite" });
            ListSubIndustry.Add(new ComboData { Id = "E614", Value = "Consumer Publishing" });
            ListSubIndustry.Add(new ComboData { Id = "E621", Value = "Entertainment & Movie Production" });
            ListSubIndustry.Add(new ComboData { Id = "E711", Value = "Consumer Distributors" });
            ListSubIndustry.Add(new ComboData { Id = "E721", Value = "Internet & Homeshop Retail" });
            ListSubIndustry.Add(new ComboData { Id = "E731", Value = "Department Stores" });
            ListSubIndustry.Add(new ComboData { Id = "E741", Value = "Apparel & Textile Retail" });
            ListSubIndustry.Add(new ComboData { Id = "E742", Value = "Electronics Retail" });
            ListSubIndustry.Add(new ComboData { Id = "E743", Value = "Home Improvement Retail" });
            // The trailing space in this value also appears in GetSubIndustry's matching case, so
            // both sources produce identical text.
            ListSubIndustry.Add(new ComboData { Id = "E744", Value = "Specialty Stores " });
            ListSubIndustry.Add(new ComboData { Id = "E745", Value = "Automotive Retail" });
            ListSubIndustry.Add(new ComboData { Id = "F111", Value = "Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "F112", Value = "Healthcare Supplies & Distributions" });
            ListSubIndustry.Add(new ComboData { Id = "F121", Value = "Healthcare Providers" });
            ListSubIndustry.Add(new ComboData { Id = "F211", Value = "Pharmaceuticals" });
            ListSubIndustry.Add(new ComboData { Id = "F221", Value = "Healthcare Research" });
            ListSubIndustry.Add(new ComboData { Id = "G111", Value = "Banks" });
            ListSubIndustry.Add(new ComboData { Id = "G211", Value = "Consumer Financing" });
            ListSubIndustry.Add(new ComboData { Id = "G221", Value = "Venture Capital" });
            ListSubIndustry.Add(new ComboData { Id = "G222", Value = "Specialize Business Financing" });
            ListSubIndustry.Add(new ComboData { Id = "G311", Value = "Investment Management" });
            ListSubIndustry.Add(new ComboData { Id = "G312", Value = "Investment Banking & Brokerage Services" });
            ListSubIndustry.Add(new ComboData { Id = "G313", Value = "Market Operators" });
            ListSubIndustry.Add(new ComboData { Id = "G314", Value = "Investment Service Support" });
            ListSubIndustry.Add(new ComboData { Id = "G411", Value = "Insurance Brokers" });
            ListSubIndustry.Add(new ComboData { Id = "G412", Value = "General Insurance" });
            ListSubIndustry.Add(new ComboData { Id = "G413", Value = "Life Insurance" });
            ListSubIndustry.Add(new ComboData { Id = "G414", Value = "Reinsurance" });
            ListSubIndustry.Add(new ComboData { Id = "G511", Value = "Financial Holdings" });
            ListSubIndustry.Add(new ComboData { Id = "G512", Value = "Investment Companies" });
            ListSubIndustry.Add(new ComboData { Id = "H111", Value = "Real Estate Development & Management" });
            ListSubIndustry.Add(new ComboData { Id = "H112", Value = "Real Estate Services" });
            ListSubIndustry.Add(new ComboData { Id = "I111", Value = "Online Applications & Services" });
            ListSubIndustry.Add(new ComboData { Id = "I121", Value = "IT Services & Consulting" });
            ListSubIndustry.Add(new ComboData { Id = "I131", Value = "Software" });
            ListSubIndustry.Add(new ComboData { Id = "I211", Value = "Networking Equipment" });
            ListSubIndustry.Add(new ComboData { Id = "I221", Value = "Computer Hardware" });
            ListSubIndustry.Add(new ComboData { Id = "I231", Value = "Electronic Equipment & Instruments" });
            ListSubIndustry.Add(new ComboData { Id = "I232", Value = "Electronic Components & Semiconductors" });
            ListSubIndustry.Add(new ComboData { Id = "J111", Value = "Airport Operators" });
            ListSubIndustry.Add(new ComboData { Id = "J112", Value = "Highways & Railtracks" });
            ListSubIndustry.Add(new ComboData { Id = "J113", Value = "Marine Ports & Services" });
            ListSubIndustry.Add(new ComboData { Id = "J211", Value = "Heavy Constructions & Civil Engineering" });
            ListSubIndustry.Add(new ComboData { Id = "J311", Value = "Wired Telecommunication Service" });
            ListSubIndustry.Add(new ComboData { Id = "J312", Value = "Integrated Telecommunication Service" });
            ListSubIndustry.Add(new ComboData { Id = "J321", Value = "Wireless Telecommunication Services" });
            ListSubIndustry.Add(new ComboData { Id = "J411", Value = "Electric Utilities" });
            ListSubIndustry.Add(new ComboData { Id = "J421", Value = "Gas Utilities" });
            ListSubIndustry.Add(new ComboData { Id = "J431", Value = "Water Utilities" });
            ListSubIndustry.Add(new ComboData { Id = "K111", Value = "Airlines" });
            ListSubIndustry.Add(new ComboData { Id = "K121", Value = "Passenger Marine Transportation" });
            ListSubIndustry.Add(new ComboData { Id = "K131", Value = "Rail" });
            ListSubIndustry.Add(new ComboData { Id = "K132", Value = "Road Transportation" });
            ListSubIndustry.Add(new ComboData { Id = "K211", Value = "Logistics & Deliveries" });
            // The Z-prefixed ids share their first character with the 'Z' sector code in
            // GetSector.
            ListSubIndustry.Add(new ComboData { Id = "Z111", Value = "Mutual Fund / ETFs" });
            ListSubIndustry.Add(new ComboData { Id = "Z112", Value = "Real Estate Investment Trusts" });
            ListSubIndustry.Add(new ComboData { Id = "Z113", Value = "Infrastructure Investment Trusts" });
            ListSubIndustry.Add(new ComboData { Id = "Z211", Value = "Government Bonds" });
            ListSubIndustry.Add(new ComboData { Id = "Z212", Value = "Corporate Bonds" });
        }
        /// <summary>
        /// Builds a four-character key from positions 15 to 18 and maps it to a sub-industry name.
        /// A '|' is always appended, even when nothing matched.
        /// </summary>
        public static string GetSubIndustry(string data)
        {
            string remarks = data;
            // Position 15 is read again here, so the sector character and the sub-industry prefix
            // come from the same byte. For example, key "B144" goes with the sector GetSector
            // returns for 'B'.
            data = GetRemarks2Char(remarks, 15);
            data += GetRemarks2Char(remarks, 16);
            data += GetRemarks2Char(remarks, 17);
            // A dash or a short segment removes a character from the key. Example: positions 15 to
            // 18 as "B1-4" give key "B14", which matches no case.
            data += GetRemarks2Char(remarks, 18);

            string digit = "";
            // No default branch; an unmatched key leaves digit as "".
            switch (data)
            {
                case "A111":
                    digit = "Oil & Gas Production & Refinery";
                    break;
                case "A112":
                    digit = "Oil & Gas Storage & Distribution";
                    break;
                case "A121":
                    digit = "Coal Production";
                    break;
                case "A122":
                    digit = "Coal Distribution";
                    break;
                case "A131":
                    digit = "Oil & Gas Drilling Service";
                    break;
                case "A132":
                    digit = "Oil, Gas & Coal Equipment & Services";
                    break;
                case "A211":
                    digit = "Alternative Energy Equipment";
                    break;
                case "A221":
                    digit = "Alternative Fuels";
                    break;
                case "B111":
                    digit = "Basic Chemicals";
                    break;
                case "B112":
                    digit = "Agricultural Chemicals";
                    break;
                case "B113":
                    digit = "Specialty Chemicals";
                    break;
                case "B121":
                    digit = "Construction Materials";
                    break;
                case "B131":
                    digit = "Containers & Packaging";
                    break;
                case "B141":
                    digit = "Aluminum";
                    break;
                case "B142":
                    digit = "Cooper";
                    break;
                case "B143":
                    digit = "Gold";
                    break;
                case "B144":
                    digit = "Iron & Steel";
                    break;
                case "B145":
                    digit = "Precious Metals & Minerals";
                    break;
                case "B146":
                    digit = "Diversified Metals & Minerals";
                    break;
                case "B147":
                    digit = "Mining Equipment & Services";
                    break;
                case "B151":
                    digit = "Timber";
                    break;
                case "B152":
                    digit = "Paper";
                    break;
                case "B153":
                    digit = "Diversified Forest";
                    break;
                case "C111":
                    digit = "Aerospace & Defense";
                    break;
                case "C121":
                    digit = "Building Products & Fixtures";
                    break;
                case "C131":
                    digit = "Electrical Components & Equipment";
                    break;
                case "C132":
                    digit = "Heavy Electrical Equipment";
                    break;
                case "C141":
                    digit = "Construction Machinery & Heavy Vehicles";
                    break;
                case "C142":
                    digit = "Agricultural & Farm Machinery";
                    break;
                case "C143":
                    digit = "Industrial Machinery & Components";
                    break;
                case "C211":
                    digit = "Diversified Industrial Trading";
                    break;
                case "C221":
                    digit = "Commercial Printing";
                    break;
                case "C222":
                    digit = "Environmental & Facilities Services";
                    break;
                case "C223":
                    digit = "Office Supplies";
                    break;
                case "C224":
                    digit = "Business Support Services";
                    break;
                case "C231":
                    digit = "Human Resource & Employment Services";
                    break;
                case "C232":
                    digit = "Research & Consulting Services";
                    break;
                case "C311":
                    digit = "Multi-sector Holdings";
                    break;
                case "D111":
                    digit = "Drug Retail & Distributors";
                    break;
                case "D112":
                    digit = "Food Retail & Distributors";
                    break;
                case "D113":
                    digit = "Supermarkets & Convenience Store";
                    break;
                case "D211":
                    digit = "Liquors";
                    break;
                case "D212":
                    digit = "Soft Drinks";
                    break;
                case "D221":
                    digit = "Dairy Products";
                    break;
                case "D222":
                    digit = "Processed Foods";
                    break;
                case "D231":
                    digit = "Fish, Meat, & Poultry";
                    break;
                case "D232":
                    digit = "Plantations & Crops";
                    break;
                case "D311":
                    digit = "Tobacco";
                    break;
                case "D411":
                    digit = "Household Products";
                    break;
                case "D421":
                    digit = "Personal Care Products";
                    break;
                case "E111":
                    digit = "Auto Parts & Equipment";
                    break;
                case "E112":
                    digit = "Tires";
                    break;
                case "E121":
                    digit = "Car Manufacturers";
                    break;
                case "E122":
                    digit = "Motorcycle Manufacturers";
                    break;
                case "E211":
                    digit = "Home Furnishings";
                    break;
                case "E212":
                    digit = "Household Appliances";
                    break;
                case "E213":
                    digit = "Housewares & Specialties";
                    break;
                case "E311":
                    digit = "Consumer Electronics";
                    break;
                case "E321":
                    digit = "Sport Equipment & Hobbies Goods";
                    break;
                case "E411":
                    digit = "Clothing, Accessories & Bags";
                    break;
                case "E412":
                    digit = "Footwear";
                    break;
                case "E413":
                    digit = "Textiles";
                    break;
                case "E511":
                    digit = "Gaming Venue";
                    break;
                case "E512":
                    digit = "Hotels, Resorts & Cruise Lines";
                    break;
                case "E513":
                    digit = "Travel Agencies";
                    break;
                case "E514":
                    digit = "Recreational & Sports Facilities";
                    break;
                case "E515":
                    digit = "Restaurants";
                    break;
                case "E521":
                    digit = "Education Services";
                    break;
                case "E522":
                    digit = "Consumer Support Services";
                    break;
                case "E611":
                    digit = "Advertising";
                    break;
                case "E612":
                    digit = "Broadcasting";
                    break;
                case "E613":
                    digit = "Cable & Satellite";
                    break;
                case "E614":
                    digit = "Consumer Publishing";
                    break;
                case "E621":
                    digit = "Entertainment & Movie Production";
                    break;
                case "E711":
                    digit = "Consumer Distributors";
                    break;
                case "E721":
                    digit = "Internet & Homeshop Retail";
                    break;
                case "E731":
                    digit = "Department Stores";
                    break;
                case "E741":
                    digit = "Apparel & Textile Retail";
                    break;
                case "E742":
                    digit = "Electronics Retail";
                    break;
                case "E743":
                    digit = "Home Improvement Retail";
                    break;
                case "E744":
                    digit = "Specialty Stores ";
                    break;
                case "E745":
                    digit = "Automotive Retail";
                    break;
                case "F111":
                    digit = "Equipment";
                    break;
                case "F112":
                    digit = "Healthcare Supplies & Distributions";
                    break;
                case "F121":
                    digit = "Healthcare Providers";
                    break;
                case "F211":
                    digit = "Pharmaceuticals";
                    break;
                case "F221":
                    digit = "Healthcare Research";
                    break;
                case "G111":
                    digit = "Banks";
                    break;
                case "G211":
                    digit = "Consumer Financing";
                    break;
                case "G221":
                    digit = "Venture Capital";
                    break;
                case "G222":
                    digit = "Specialize Business Financing";
                    break;
                case "G311":
                    digit = "Investment Management";
                    break;
                case "G312":
                    digit = "Investment Banking & Brokerage Services";
                    break;
                case "G313":
                    digit = "Market Operators";
                    break;
                case "G314":
                    digit = "Investment Service Support";
                    break;
                case "G411":
                    digit = "Insurance Brokers";
                    break;
                case "G412":
                    digit = "General Insurance";
                    break;
                case "G413":
                    digit = "Life Insurance";
                    break;
                case "G414":
                    digit = "Reinsurance";
                    break;
                case "G511":
                    digit = "Financial Holdings";
                    break;
                case "G512":
                    digit = "Investment Companies";
                    break;
                case "H111":
                    digit = "Real Estate Development & Management";
                    break;
                case "H112":
                    digit = "Real Estate Services";
                    break;
                case "I111":
                    digit = "Online Applications & Services";
                    break;
                case "I121":
                    digit = "IT Services & Consulting";
                    break;
                case "I131":
                    digit = "Software";
                    break;
                case "I211":
                    digit = "Networking Equipment";
                    break;
                case "I221":
                    digit = "Computer Hardware";
                    break;
                case "I231":
                    digit = "Electronic Equipment & Instruments";
                    break;
                case "I232":
                    digit = "Electronic Components & Semiconductors";
                    break;
                case "J111":
                    digit = "Airport Operators";
                    break;
                case "J112":
                    digit = "Highways & Railtracks";
                    break;
                case "J113":
                    digit = "Marine Ports & Services";
                    break;
                case "J211":
                    digit = "Heavy Constructions & Civil Engineering";
                    break;
                case "J311":
                    digit = "Wired Telecommunication Service";
                    break;
                case "J312":
                    digit = "Integrated Telecommunication Service";
                    break;
                case "J321":
                    digit = "Wireless Telecommunication Services";
                    break;
                case "J411":
                    digit = "Electric Utilities";
                    break;
                case "J421":
                    digit = "Gas Utilities";
                    break;
                case "J431":
                    digit = "Water Utilities";
                    break;
                case "K111":
                    digit = "Airlines";
                    break;
                case "K121":
                    digit = "Passenger Marine Transportation";
                    break;
                case "K131":
                    digit = "Rail";
                    break;
                case "K132":
                    digit = "Road Transportation";
                    break;
                case "K211":
                    digit = "Logistics & Deliveries";
                    break;
                case "Z111":
                    digit = "Mutual Fund / ETFs";
                    break;
                case "Z112":
                    digit = "Real Estate Investment Trusts";
                    break;
                case "Z113":
                    digit = "Infrastructure Investment Trusts";
                    break;
                case "Z211":
                    digit = "Government Bonds";
                    break;
                case "Z212":
                    digit = "Corporate Bonds";
                    break;
            };

            // Because '|' is always added, an unknown or empty code gives "|" rather than "". This
            // differs from GetSector and the index tables, which return "" on no match.
            return digit + "|";
        }

        /// <summary>
        /// Collects the characters at positions 19 to 30 of the segment after the first ':',
        /// dropping dashes, into one string of notation letters. GetNotasiKhususRemark expands that
        /// kind of letter string into descriptions.
        /// </summary>
        public static string GetNotasiKhusus(string str)
        {
            // Only the empty case is handled here, so str must not be null: reading Length on null
            // throws, unlike GetRemarks2Char.
            if (str.Length < 1)
                return "";

            // Same segment rule as GetRemarks2Char: only the text between the first and the second
            // ':' is examined, and a string without ':' gives "".
            string[] data = str.Split(':');
            if (data.Length < 2)
                return "";

            string result = "";
            // Positions are 1-based here as well, so the range check below uses the same numbering
            // as the other getters.
            int idx = 1;
            string datastring = data[1];
            foreach (char c in datastring)
            {
                // Both ends are inclusive, so at most 12 characters, positions 19 through 30, can
                // contribute. Characters before 19 or after 30 are skipped, but the loop still
                // walks the whole segment.
                if (idx >= 19 && idx <= 30)
                {
                    // Dashes are dropped rather than kept as empty slots, so the result is packed
                    // and no longer shows which position each letter came from.
                    if (c != '-')
                        result += c.ToString();
                }
                idx++;
            }
            // Example: positions 19 to 30 of "B-E---------" give "BE". A segment of 18 characters
            // or fewer gives "".
            return result;
        }

        /// <summary>
        /// Expands each character of data into a description line starting with '|' and the letter.
        /// The lines are joined by Environment.NewLine, and data must not be null.
        /// </summary>
        public static string GetNotasiKhususRemark(string data)
        {
            string char4String = "";
            string charString = data;
            // Characters are handled one at a time in input order, so the output lines follow the
            // order of the letters. A letter that appears twice produces its line twice.
            foreach (char c in charString)
            {

                // Matching is case-sensitive, and there is no default branch, so unknown
                // characters add no text.
                switch (c)
                {
                    case 'B':
                        char4String += "|B - Bankruptcy filing against the company";
                        break;
                    case 'M':
                        char4String += "|M - Moratorioum of debt payment";
                        break;
                    case 'E':
                        char4String += "|E - Negative equity";
                        break;
                    case 'A':
                        char4String += "|A - Adverse opinion of the audited financial report";
                        break;
                    case 'D':
                        char4String += "|D - Disclaimer opinion of the audited financial report";
                        break;
                    case 'L':
                        char4String += "|L - Late submission of financial report";
                        break;
                    case 'S':
                        char4String += "|S - No sales based on latest financial report";
                        break;
                    case 'C':
                        char4String += "|C - Lawsuit against Listed Company, its subsidiary, and/or member of Board of Directors and Board of Commisioners of Listed Company which has Material impact";
                        break;
                    case 'Q':
                        char4String += "|Q - Restriction of business activity of Listed Company and/or its subsidiary by regulator";
                        break;
                    case 'Y':
                        char4String += "|Y - Listed Company has not held Annual General Meeting of Shareholders until 6 (six) months after the end of previous year";
                        break;
                    case 'F':
                        char4String += "|F - Administrative sanction from OJK due to minor offense";
                        break;
                    case 'G':
                        char4String += "|G - Administrative sanction from OJK due to moderate offense";
                        break;
                    case 'V':
                        char4String += "|V - Administrative sanction from OJK due to serious offense";
                        break;
                    case 'N':
                        char4String += "|N - Listed Company is an Issuer with Multiple Voting Shares Structure";
                        break;
                    case 'X':
                        char4String += "|X - WatchList";
                        break;
                }
                // A newline is appended for every character, including unknown ones. An
                // unrecognised letter therefore leaves an empty line, and the result always ends
                // with a newline unless data is empty.
                char4String += Environment.NewLine;
            }
            // Example: "BE" gives the B line, a newline, the E line and a newline. "" gives "",
            // and "?" gives just one newline.
            return char4String;
        }
    }
}
