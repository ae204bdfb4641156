/*
 * Turns a mailbox JSON reply into a list of typed mail items. ProcessResponse resets mailItems,
 * copies the HTTP status and, on success, reads the "mailItems" array; each entry's data.mailType
 * selects which body class is built (social, support or coupon), and the common created_on, id and
 * sender fields are copied onto a MailItem. Entries whose mailType matches none of the three cases
 * are skipped. Malformed JSON is recorded as an error code instead of being thrown, and the
 * callback is invoked at the end for both successful and failed replies.
 */
using CI.HttpClient;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UPlatform
{
    public class MailboxData : ReturnedData
    {
        /// <summary>
        /// Rebuilt on every ProcessResponse call, so it is empty rather than null after a failed
        /// request.
        /// </summary>
        public List<MailItem> mailItems;

        public ProcessMailboxDelegate mailboxDelegate;

        //Constructor
        public MailboxData(ProcessMailboxDelegate mbd)
        {
            mailboxDelegate = mbd;
        }


        public void ProcessResponse(HttpResponseMessage<string> responseMessage)
        {
            mailItems = new List<MailItem>();
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                //Success, storedMail now available to user

                var responseString = responseMessage.Data;

                try
                {
                    var mailboxObject = JObject.Parse(responseString);

                    // The reply is expected to be an object with a "mailItems" array; each element
                    // must carry a numeric data.mailType.
                    var items = (JArray)mailboxObject["mailItems"];
                    int itemCount = items.Count;
                    for (var i = 0; i < itemCount; i++)
                    {
                        var jsonItem = (JObject)items[i];
                        int mailType = (int)jsonItem["data"]["mailType"];
                    
                        // Placeholder only; each handled case replaces it with a fully initialised
                        // item before adding it.
                        MailItem mailItem = new MailItem();
                        switch (mailType)
                        {
                            // Social mail carries a friend picture URL, sender name and gift id in
                            // data.
                            case (int)MailBodyType.SOCIAL_MAIL:
                                mailItem = new MailItem
                                {
                                    created_on = (int)jsonItem["created_on"],
                                    id =  (int)jsonItem["id"],
                                    sender = (string)jsonItem["sender"],
                                    data = new SocialMailBody
                                    {
                                        mailType = mailType,
                                        friendPicUrl = (string)jsonItem["data"]["friendPicUrl"],
                                        fromName = (string)jsonItem["data"]["fromName"],
                                        giftId = (string)jsonItem["data"]["giftId"]
                                    }
                                };
                                mailItems.Add(mailItem);
                                break;

                            // Support mail carries an amount plus free-form data and message
                            // strings.
                            case (int)MailBodyType.SUPPORT_SC_DROP_MAIL:
                                mailItem = new MailItem
                                {
                                    created_on = (int)jsonItem["created_on"],
                                    id = (int)jsonItem["id"],
                                    sender = (string)jsonItem["sender"],
                                    data = new SupportMailBody
                                    {
                                        mailType = mailType,
                                        amount = (int)jsonItem["data"]["amount"],
                                        data = (string)jsonItem["data"]["data"],
                                        message = (string)jsonItem["data"]["message"]
                                    }
                                };
                                mailItems.Add(mailItem);
                                break;

                            // Coupon mail has no fixed body shape: every property of data other
                            // than mailType is a coupon keyed by its id. For example data
                            // {"mailType": n, "a1": {...}, "b7": {...}} yields couponMap entries
                            // "a1" and "b7".
                            case (int)MailBodyType.COUPON_MAIL:
                                //Here we need to iterate through the dynamic coupons
                                var couponData = (JObject)jsonItem["data"];
                                Dictionary<string, CouponBody> couponMap = new Dictionary<string, CouponBody>();
                                foreach (var couponEntry in couponData)
                                {
                                    //this will be the keys of the coupon dict: the coupon ids
                                    string thisKey = couponEntry.Key;
                                    CouponBody coupon = default(CouponBody);
                                    // mailType sits alongside the coupon ids in the same object,
                                    // so it must be excluded or it would be read as a coupon.
                                    if (thisKey != "mailType")
                                    {
                                        // The gift id is read from the key "giftID", spelled
                                        // differently from the giftId key used by social mail.
                                        coupon = new CouponBody
                                        {
                                            friendPicUrl = (string)jsonItem["data"][thisKey]["friendPicUrl"],
                                            fromName = (string)jsonItem["data"][thisKey]["fromName"],
                                            giftId = (string)jsonItem["data"][thisKey]["giftID"],
                                            messageText = (string)jsonItem["data"][thisKey]["messageText"]
                                        };
                                        couponMap.Add(thisKey, coupon);
                                    }
                                }
                                mailItem = new MailItem
                                {
                                    created_on = (int)jsonItem["created_on"],
                                    id = (int)jsonItem["id"],
                                    sender = (string)jsonItem["sender"],
                                    data = new CouponMailBody
                                    {
                                        mailType = mailType,
                                        coupons = couponMap
                                    }
                                };
                                mailItems.Add(mailItem);
                                break;
                        }
                    }
                }
                catch (JsonReaderException)
                {
                    // JObject.Parse throws this for malformed text before any item is added, so
                    // mailItems stays empty; the error list is replaced by one holding code 5.
                    errors = new List<int> { 5 };
                }
            }
            // Reached on success, failure and parse error alike; callers should check
            // IsSuccessStatusCode and errors.
            mailboxDelegate(this);
        }
    }
}
