/*
 * Declares a casino service client whose calls each return a bool and hand a CasinoClientResponse
 * to a callback. Besides random-number queries it logs the user in and updates credits, purchases,
 * unlocked items, wait state, products and user ID.
 */
using System;
using System.Xml.Serialization;




namespace RENNONEX.Core.Net
{
    public interface ICasinoClient
    {
        /// <summary>
        /// Asks the service for count random numbers between min and max for the given user.
        /// </summary>
        bool QueryRandom(int min, int max, int count, int user, Action<CasinoClientResponse> response);

        bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response);
        bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
        bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
        bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
        bool ApiUpdateProducts(string userID, string products, Action<CasinoClientResponse> response);
        /// <summary>
        /// Identifies the user by the int userNo and sets userID, where the other Api calls take
        /// userID itself as the key.
        /// </summary>
        bool ApiUpdateUserID(int userNo, string userID, Action<CasinoClientResponse> response);
    }
}
