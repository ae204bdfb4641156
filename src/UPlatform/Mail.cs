/*
 * Mail items as MailboxData builds them from the server's mailbox reply.
 */
using System;
using System.Collections.Generic;

namespace UPlatform
{
    public enum MailBodyType
    {
        SOCIAL_MAIL = 1,
        SUPPORT_SC_DROP_MAIL = 2,
        COUPON_MAIL = 3
    }

    [Serializable]
    public class MailItem
    {
        public int created_on;
        public int id;
        public string sender;
        /// <summary>
        /// Declared as the base type. The fields of SocialMailBody, SupportMailBody or
        /// CouponMailBody are reachable only through a cast to the subclass actually stored here.
        /// </summary>
        public MailBody data;
    }

    [Serializable]
    public class MailBody
    {
        public int mailType;
    }

    [Serializable]
    public class SocialMailBody : MailBody
    {
        public string friendPicUrl;
        public string fromName;
        public string giftId;
    }

    [Serializable]
    public class SupportMailBody : MailBody
    {
        public int amount;
        public string data;
        public string message;
    }

    /// <summary>
    /// Because this is a struct, reading an entry from CouponMailBody.coupons gives a copy. A
    /// change must be written back under its key to take effect.
    /// </summary>
    [Serializable]
    public struct CouponBody
    {
        public string friendPicUrl;
        public string fromName;
        public string giftId;
        public string messageText;
    }

    [Serializable]
    public class CouponMailBody : MailBody
    {
        public Dictionary<string, CouponBody> coupons;
    }
}
