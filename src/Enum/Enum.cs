/*
 * Holds the enums for product listing sort order and for the stages of an order sale or
 * cancellation.
 */
using System;

namespace E_CommerceLib.Enum
{
    public static class Enum
    {
        public enum ListingType
        {
            /// <summary>
            /// Numbering starts at 1, so a default 0 matches no member; the rest follow as NameDesc
            /// 2, Price 3 and PriceDesc 4.
            /// </summary>
            Name = 1,
            NameDesc,
            Price,
            PriceDesc
        }

        public enum OrderStatus
        {
            /// <summary>
            /// Starts at 1 and counts up, ending with BackPaymentPending at 10.
            /// </summary>
            StockPending = 1,
            BillPending,
            CargoPending,
            SaleCompleted,
            StockCancelPending,
            BillCancelPending,
            CargoCancelPending,
            CancelCompleted,
            PaymentPending,
            BackPaymentPending,
        }
    }
}
