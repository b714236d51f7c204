/*
 * Defines the web addresses for corporate-action data and the record types that replies from those
 * addresses are read into. Each URL joins the shared web server base from Intraday.Url with a path
 * that asks for a JSON string reply. The record classes keep text values as strings and dates as
 * DateTime. Two of them add a numeric view that parses one of their text fields. No request is
 * made here; these types only describe addresses and the shape of each reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TALRANIA.Net.Wpf
{
    internal class CorporateAction
    {
        /// <summary>
        /// These static fields are built once, when CorporateAction is first used, from
        /// Intraday.Url, which itself comes from the WebServer setting; a later change to that
        /// setting does not update them.
        /// </summary>
        public static string UrlBonus = Intraday.Url + "/Data/caBonus?isJSONStr=1";
        public static string UrlDividen = Intraday.Url + "/Data/caDvden?isJSONStr=1";
        public static string UrlIPO = Intraday.Url + @"/Data/caIPO?isJSONStr=1";
        public static string UrlKonversi = Intraday.Url + "/Data/caCvrse?isJSONStr=1";
        public static string UrlPublicExpose = Intraday.Url + "/Data/caPuExp?isJSONStr=1";
        public static string UrlReverse = Intraday.Url + "/Data/caRvrse?isJSONStr=1";
        public static string UrlRight = Intraday.Url + "/data/caright?isjsonstr=1";
        public static string UrlRUPSR = Intraday.Url + "/data/carupsr?isjsonstr=1";
        public static string UrlRUPSS = Intraday.Url + "/data/carupss?isjsonstr=1";
        public static string UrlSplit = Intraday.Url + "/data/casplit?isjsonstr=1";
        public static string UrlWarrant = Intraday.Url + "/data/cawrant?isjsonstr=1";

        /// <summary>
        /// Abstract base for a corporate-action entry carrying an ID, a type label, a stock group
        /// and a date key; StockGroup starts as an empty string rather than null, and DateKey
        /// starts at DateTime.MinValue.
        /// </summary>
        public abstract class BaseCA
        {
            public int ID {  get; set; }
            public string Type { get; set; }
            public string StockGroup { get; set; } = "";
            public DateTime DateKey { get; set; } = DateTime.MinValue;
            /// <summary>
            /// Each pair joins a text label with a DateTime; the derived class decides which
            /// labelled dates are listed.
            /// </summary>
            public abstract List<KeyValuePair<string, DateTime>> GetKeyDateTimes();

        }

        /// <summary>
        /// The date properties cannot be null, so a date absent from the JSON reply stays at
        /// DateTime.MinValue after deserialization; Ratio is kept as the text received.
        /// </summary>
        public class CABonus
        {
            public string Code {  get; set; }   
            public string Ratio {  get; set; }   
            public DateTime CumDate {  get; set; }   
            public DateTime ExDate {  get; set; }   
            public DateTime RecDate {  get; set; }   
            public DateTime DistDate {  get; set; }   


        }
        /// <summary>
        /// Per-share and total amounts are strings, so any arithmetic on them needs parsing first;
        /// absent dates default to DateTime.MinValue as in the other records.
        /// </summary>
        public class CADividen
        {
            public string Code {  get; set; }   
            public string Status {  get; set; }   
            public string PaymentType {  get; set; }   
            public string DividenPerShare {  get; set; }   
            public string TotalDividen {  get; set; }   
            public DateTime CumDate {  get; set; }   
            public DateTime ExDate {  get; set; }   
            public DateTime RecDate {  get; set; }   
            public DateTime DistDate {  get; set; }   





        }
        /// <summary>
        /// The offer period is held both as raw text in OfferPeriodStr and as separate start and
        /// end dates; each is filled from the reply on its own, and nothing here keeps them
        /// consistent.
        /// </summary>
        public class CAIpo
        {
            public string Company {  get; set; }   
            public string Business {  get; set; }   
            public string Underwriter {  get; set; }   
            public string OfferPeriodStr {  get; set; }   
            public string TotalShare {  get; set; }   
            public string NominalPrice {  get; set; }   
            public string Price {  get; set; }   
            public DateTime OfferPeriodStart {  get; set; }   
            public DateTime OfferPeriodEnd {  get; set; }   
            public DateTime RecDate {  get; set; }   
        }
        public class CAKonversi
        {
            public string Code {  get; set; }   
            public string Shares {  get; set; }   
            public string ShareFrom {  get; set; }   
            public string TotalShare {  get; set; }   
            public string Remark {  get; set; }   
            public DateTime RecDate {  get; set; }   
            public DateTime TradeDate {  get; set; }   


        }
        /// <summary>
        /// Date and time arrive as text in Day, DateStr and TimeStr, and also as one combined
        /// Datetime value.
        /// </summary>
        public class CAPublicExpose
        {
            public string Code {  get; set; }
            public string Day {  get; set; }
            public string Venue {  get; set; }
            public string DateStr {  get; set; }
            public string TimeStr {  get; set; }
            public DateTime Datetime {  get; set; }

        }
        public class CARight
        {
            public string Code {  get; set; }
            public string Ratio {  get; set; }
            public string Price {  get; set; }
            public string Shares {  get; set; }
            public string Indicator {  get; set; }
            public string TradingPeriodStr {  get; set; }
            public DateTime CumDate {  get; set; }
            public DateTime ExDate {  get; set; }
            public DateTime DpsDate {  get; set; }
            public DateTime TradingPeriodStart {  get; set; }
            public DateTime TradingPeriodEnd {  get; set; }
            /// <summary>
            /// Parses Shares with current-culture rules on every read; null or non-numeric text
            /// gives 0, for example "250" gives 250 and "-" gives 0. The empty setter lets a
            /// serializer assign the property without changing anything.
            /// </summary>
            public double SharesDouble
            {
                get
                {
                    double d;
                    if (double.TryParse(Shares, out d)) return d;
                    return 0;
                }
                set { }
            }

        }
        public class CARupsResult
        {
            public string Code {  get; set; }   
            public string Result {  get; set; }   
            public string DateStr {  get; set; }   
            public DateTime Date {  get; set; }
        }

        public class CARupsSchedule
        {
            public string Code {  get; set; }   
            public string TimeStr {  get; set; }   
            public string DateStr {  get; set; }   
            public string Venue {  get; set; }   
            public string Remark {  get; set; }   
            public string Result {  get; set; }
            public DateTime Date {  get; set; }   
            public DateTime RecDate {  get; set; }   
        }

        public class CAReverse
        {
            public string Code {  get; set; }   
            public string Ratio {  get; set; }   
            public string NewParValue {  get; set; }   
            public string Share {  get; set; }   
            public string Remark {  get; set; }   
            public DateTime TradeDate {  get; set; }   
            public DateTime RecDate {  get; set; }   
        }

        public class CASplit
        {
            public string Code {  get; set; }   
            public string PrevPrice {  get; set; }   
            public string NewPrice {  get; set; }   
            public string Ratio {  get; set; }   
            public DateTime CumDate {  get; set; }   
            public DateTime ExDate {  get; set; }   
            public DateTime DistDate {  get; set; }   
            public DateTime RecDate {  get; set; }   
        }

        public class CAWarrant
        {
            public string Code {  get; set; }   
            public string Series {  get; set; }   
            public string Total {  get; set; }   
            public string ExcPrice {  get; set; }   
            public string ExcPeriodStr {  get; set; }   
            public string TradingPeriodStr {  get; set; }   
            public DateTime ExcPeriodStart {  get; set; }   
            public DateTime ExcPeriodEnd {  get; set; }   
            public DateTime TradingPeriodStart {  get; set; }   
            public DateTime TradingPeriodEnd {  get; set; }
            /// <summary>
            /// Same pattern as SharesDouble: TryParse resets d to 0 when it fails, so both return
            /// paths give 0 for a null or unparsable Total, and assignments to the setter are
            /// discarded.
            /// </summary>
            public double TotalDbl
            {
                get
                {
                    double d = 0;
                    if (double.TryParse(Total, out d)) return d;
                    return d;
                }
                set { }
            }
        }

    }
}
