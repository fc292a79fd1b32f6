/*
 * Root object serialized as the JSON data file: children, prizes, prize requests, answer mode, and
 * the salted PIN hash with its salt as base64.
 */
using System.Collections.Generic;

namespace DaugybosSala;

internal sealed class AppData
{
    public List<ChildProfile> Children { get; set; } = new();
    public List<Prize> Prizes { get; set; } = new();
    public List<PrizeRequest> PrizeRequests { get; set; } = new();
    public string AnswerMode { get; set; } = AnswerModes.Choices;
    public string PinSalt { get; set; } = string.Empty;
    public string PinHash { get; set; } = string.Empty;
}
