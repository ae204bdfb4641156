/*
 * Handles an HTTP reply by copying its status and, on success, filling hc_transaction_id and
 * current_hc from the UTF-8 JSON body, then hands itself to the callback supplied at construction.
 */
using System;
using System.Text;
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
    public class HCTransactionData : ReturnedData
    {
        public UInt32 hc_transaction_id;
        public Int32 current_hc;

        public HCTransactionDelegate hcTransactionDelegate;

        //Constructor
        public HCTransactionData(HCTransactionDelegate td)
        {
            hcTransactionDelegate = td;
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                //Success, get hcdata now available to user
                var responseString = Encoding.UTF8.GetString(responseMessage.Data);
                JsonConvert.PopulateObject(responseString, this);
            }
            // Runs for failed responses too, so the callback must check IsSuccessStatusCode before
            // trusting the fields.
            hcTransactionDelegate(this);
        }
    }
}
