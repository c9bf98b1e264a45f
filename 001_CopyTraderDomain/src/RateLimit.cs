/*
 * Tracks a cap on order count and contract lots against usage counters. Increase adds to both
 * counters, clamping each at its limit, and does nothing once either counter has reached its
 * limit. Both factory methods return an all-zero record, which IsExceeded treats as exceeded and
 * IsValid as invalid.
 */
namespace CopyTrader.Domain
{
    public sealed record RateLimit
    {
        internal static RateLimit Default()
        {
            return new RateLimit(
                0, // Limit
                0, // Used
                0, // LotsLimit
                0  // LotsUsed
            );
        }
        
        public static RateLimit GlobalDefault() => new RateLimit(
            0, // Limit
            0, // Used
            0, // LotsLimit
            0 // LotsUsed
        );


        public RateLimit(int limit, int used, int lotsLimit, int lotsUsed)
        {
            Limit = limit;
            Used = used;

            LotsLimit = lotsLimit;
            LotsUsed = lotsUsed;

        }
        public int Limit { get; set; }
        public int Used { get; set; }
        public int LotsUsed { get; set; }
        public int LotsLimit { get; set; }

        public bool IsExceeded()
        {
            // A counter equal to its limit already counts as exceeded, so a zero limit is exceeded
            // from the start.
            if (this.Used >= this.Limit || this.LotsUsed >= this.LotsLimit)
            {
                return true;
            }

            return false;
        }

        public void Increase(int count = 1, int lots = 1)
        {

            if (IsExceeded())
            {
                return;
            }

            // Lots are clamped separately from count: with LotsUsed 4, LotsLimit 5 and lots 3, the
            // sum 7 exceeds 5, so LotsUsed becomes 5.
            this.LotsUsed = AdjustToLimit(this.LotsUsed, lots, this.LotsLimit);
            this.Used = AdjustToLimit(this.Used, count, this.Limit);
        }

        /// <summary>
        /// Returns value plus increment when the sum fits within limit, otherwise limit itself.
        /// </summary>
        private static int AdjustToLimit(int value, int increment, int limit)
        {
            if ((value + increment) <= limit)
            {
                return value + increment;
            }
            return limit;
        }

        public override string ToString()
        {
            // Shows used over limit for order count, then for lots.
            return $"筆數: {this.Used}/{this.Limit} | 口數: {this.LotsUsed}/{this.LotsLimit}";
        }

        public bool IsValid()
        {
            return
                (this.Limit > 0) && (this.LotsLimit > 0);
        }

        /// <summary>
        /// Limits stay as they are; only the usage counters go back to zero.
        /// </summary>
        internal void Reset()
        {
            Used = 0;
            LotsUsed = 0;
        }
    }
}
