/*
 * A child's prize request that copies the child's name and the prize's title, icon and cost next
 * to their Ids, so it can be shown without a lookup; ToString builds its label.
 */
using System;

namespace DaugybosSala;

internal sealed class PrizeRequest
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string ChildId { get; set; } = string.Empty;
    public string ChildName { get; set; } = string.Empty;
    public string PrizeId { get; set; } = string.Empty;
    public string PrizeTitle { get; set; } = string.Empty;
    public string PrizeIcon { get; set; } = "🎁";
    public int Cost { get; set; }
    public DateTimeOffset RequestedAt { get; set; }

    public override string ToString() => $"{PrizeIcon} {ChildName} prašo: {PrizeTitle} ({Cost} taškų)";
}
