/*
 * String constants stored in the JSON for answer mode and learning level; DataStore.EnsureDefaults
 * resets any value outside these sets to Choices or Beginner.
 */
namespace DaugybosSala;

internal static class AnswerModes
{
    public const string Choices = "Choices";
    public const string Typing = "Typing";
}

internal static class LearningLevels
{
    public const string Beginner = "Beginner";
    public const string Basic = "Basic";
    public const string Core = "Core";
    public const string Tens = "Tens";
    public const string Hundreds = "Hundreds";
    public const string Thousands = "Thousands";
}
