/*
 * Handles an HTTP reply by recording its status and, on success, overwriting transactionId and sku
 * from the UTF-8 JSON body by matching key names, then passes itself to the callback given at
 * construction.
 */
using System.Text;
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
    public class IAPData : ReturnedData
    {
        public ConfirmIAPDelegate iapDelegate;
        public string transactionId;
        public string sku;
        
        //Constructor
        public IAPData(ConfirmIAPDelegate iapd)
        {
            iapDelegate = iapd;
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                var responseString = Encoding.UTF8.GetString(responseMessage.Data);
                JsonConvert.PopulateObject(responseString, this);
            }

            // Called whatever the status, so the fields stay unset after a failed request.
            iapDelegate(this);
        }
    }
}
