/*
 * A per-child record saved inside AppData, holding identity and avatar, points, answer statistics,
 * the chosen level, a prize flag and redeemed prize history; ToString builds its one-line list
 * label.
 */
using System;
using System.Collections.Generic;

namespace DaugybosSala;

internal sealed class ChildProfile
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = string.Empty;
    public string Avatar { get; set; } = "🙂";
    public int Points { get; set; }
    public int Streak { get; set; }
    public int TotalCorrect { get; set; }
    public int TotalAnswered { get; set; }
    public string SelectedLevel { get; set; } = LearningLevels.Beginner;
    public string PointsFromLevel { get; set; } = LearningLevels.Beginner;
    /// <summary>
    /// DataStore.EnsureDefaults maps a nonzero value to a learning level on load and then resets it
    /// to 0.
    /// </summary>
    public int SelectedTable { get; set; }
    public bool PlayForPrizes { get; set; }
    public List<RedeemedPrize> RedeemedPrizes { get; set; } = new();

    public override string ToString() => $"{Avatar} {Name}  •  {Points} taškų";
}
