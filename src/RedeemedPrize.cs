/*
 * An entry in a child's redemption history: prize title, cost and time.
 */
using System;

namespace DaugybosSala;

internal sealed class RedeemedPrize
{
    public string PrizeTitle { get; set; } = string.Empty;
    public int Cost { get; set; }
    public DateTimeOffset RedeemedAt { get; set; }
}
