/*
 * A prize catalog entry with a generated 32-character hex Id, title, icon and integer cost;
 * ToString forms its display label.
 */
using System;

namespace DaugybosSala;

internal sealed class Prize
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Title { get; set; } = string.Empty;
    public string Icon { get; set; } = "🎁";
    public int Cost { get; set; }

    public override string ToString() => $"{Icon} {Title} - {Cost} taškų";
}
