/*
 * Event argument types that carry RT and quote results to listeners. Three of them copy chosen
 * fields out of an RT data object when they are built, and private setters keep those values fixed
 * afterwards. Others hold a plain string, a list or the RT data object itself.
 * RTOrderSaveEventArgs carries no data.
 */
using System;
using System.Collections.Generic;
using TALRANIA.ProtocolFraming.RemoteTrading;

namespace TALRANIA.Net.Data
{
    public class QuoteDataEventArgs : EventArgs
    {
        /// <summary>
        /// The list reference is stored, not copied. If whoever built the list changes it later,
        /// every handler that reads CodeList sees the change.
        /// </summary>
        public QuoteDataEventArgs(List<string> codeList)
        {
            CodeList = codeList;
        }

        public List<string> CodeList { get; private set; }
    }

    public class BestQuoteEventArgs : EventArgs
    {
        public BestQuoteEventArgs(string code)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }

    public class TradeLimitDataEventArgs : EventArgs
    {
        /// <summary>
        /// Copies two fields out of data at once. A null data throws NullReferenceException here.
        /// Changes made to data after construction do not reach these properties.
        /// </summary>
        public TradeLimitDataEventArgs(RTTradeLimitData data)
        {
            ClientID = data.ClientID;
            TradeLimit = data.TradeLimit;
        }

        public string ClientID { get; private set; }
        public string TradeLimit { get; private set; }
    }

    public class StockBalanceDataEventArgs : EventArgs
    {
        /// <summary>
        /// Same snapshot rule as TradeLimitDataEventArgs, here for three fields: null data throws,
        /// and later changes to data are not seen.
        /// </summary>
        public StockBalanceDataEventArgs(RTStockBalanceData data)
        {
            ClientID = data.ClientID;
            StockID = data.StockID;
            Balance = data.Balance;
        }

        public string ClientID { get; private set; }
        public string StockID { get; private set; }
        public string Balance { get; private set; }
    }

    public class ClientPositionPorfolioDataEventArgs : EventArgs
    {
        public ClientPositionPorfolioDataEventArgs(string clientID)
        {
            ClientID = clientID;
        }

        public string ClientID { get; private set; }
    }

    public class ClientPorfolioDetailDataEventArgs : EventArgs
    {
        public ClientPorfolioDetailDataEventArgs(string clientID)
        {
            ClientID = clientID;
        }

        public string ClientID { get; private set; }
    }

    public class CurrentRatioEventArgs : EventArgs
    {
        /// <summary>
        /// Another snapshot: ClientID and ClientRatio are read once from data when the object is
        /// built.
        /// </summary>
        public CurrentRatioEventArgs(RTCurrentRatioData data)
        {
            ClientID = data.ClientID;
            ClientRatio = data.ClientRatio;
        }

        public string ClientID { get; private set; }
        public string ClientRatio { get; private set; }
    }

    /// <summary>
    /// Carries no data; raising the event is itself the whole message.
    /// </summary>
    public class RTOrderSaveEventArgs : EventArgs
    {
    }

    public class RTClientPortfolioHeaderEventArgs : EventArgs
    {
        /// <summary>
        /// Keeps a reference to the data object rather than copying fields, so handlers see any
        /// later changes to it, unlike the snapshot types above.
        /// </summary>
        public RTClientPortfolioHeaderEventArgs(RTClientPortfolioHeaderData data)
        {
            Data = data;
        }

        public RTClientPortfolioHeaderData Data { get; private set; }
    }

    public class RTMessageEventArgs : EventArgs
    {
        public RTMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
