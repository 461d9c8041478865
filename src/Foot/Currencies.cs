/*
 * Currency key names; Cash and Diamonds are constants, and Diamonds matches the "diamonds" literal
 * that FootApp credits purchases to.
 */
using UnityEngine;

namespace Foot
{
    public static class Currencies
    {
        public const string Cash = "cash";
        public const string Diamonds = "diamonds";
        public static string OfflineEarnings = "offline_earnings";
        public static string FreeGiftAmount = "free_gift_amount";
    }
}
