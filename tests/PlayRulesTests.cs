/*
 * Checks the play rules, using seeded Random instances so every run repeats. Questions must stay
 * inside each level's factors, and answer choices must be four distinct positive numbers that
 * include the answer. RecordAnswer must count answers and streaks, and points must come only from
 * levels at or above the child's PointsFromLevel.
 */
using System;
using System.Linq;
using Xunit;

namespace DaugybosSala;

public sealed class PlayRulesTests
{
    /// <summary>
    /// Each row gives a level, its lowest and highest left factor, the step the left factor moves
    /// in and the highest right factor; for Tens, left runs 10, 20 … 90 and right runs 1 to 9, so
    /// the largest question is 90 × 9 = 810.
    /// </summary>
    [Theory]
    [InlineData(LearningLevels.Beginner, 1, 3, 1, 10)]
    [InlineData(LearningLevels.Basic, 4, 6, 1, 10)]
    [InlineData(LearningLevels.Core, 7, 9, 1, 10)]
    [InlineData(LearningLevels.Tens, 10, 90, 10, 9)]
    [InlineData(LearningLevels.Hundreds, 100, 900, 100, 9)]
    [InlineData(LearningLevels.Thousands, 1000, 9000, 1000, 9)]
    public void QuestionsStayInsideTheLevelsFactors(string value, int minLeft, int maxLeft, int step, int maxRight)
    {
        var level = MainWindow.GetLevel(value);
        var random = new Random(1);
        // 300 draws with seed 1 are expected to reach both ends of every range.
        var questions = Enumerable.Range(0, 300).Select(_ => MainWindow.CreateQuestion(level, random)).ToList();

        Assert.All(questions, question =>
        {
            Assert.InRange(question.Left, minLeft, maxLeft);
            Assert.Equal(0, question.Left % step);
            Assert.InRange(question.Right, 1, maxRight);
            Assert.Equal(question.Left * question.Right, question.Answer);
        });
        // The extremes must actually be reached, not merely respected as bounds.
        Assert.Equal(new[] { minLeft, maxLeft, 1, maxRight }, new[] { questions.Min(q => q.Left), questions.Max(q => q.Left), questions.Min(q => q.Right), questions.Max(q => q.Right) });
    }

    [Fact]
    public void ChoicesAreFourDistinctPositiveNumbersHoldingTheAnswer()
    {
        var random = new Random(2);
        // Answers of 1 and 2 leave few positive numbers nearby, so these cases check that the
        // wrong choices still stay above zero and distinct.
        foreach (var question in new[] { new MathQuestion(1, 1, 1), new MathQuestion(2, 1, 2), new MathQuestion(7, 8, 56) })
        {
            for (var i = 0; i < 50; i++)
            {
                var choices = MainWindow.CreateChoices(question, random);

                Assert.Equal(4, choices.Distinct().Count());
                Assert.All(choices, choice => Assert.True(choice > 0));
                Assert.Contains(question.Answer, choices);
            }
        }
    }

    [Fact]
    public void RightAnswerCountsEverythingAndWrongResetsStreak()
    {
        var child = new ChildProfile();
        var question = new MathQuestion(3, 4, 12);

        Assert.True(MainWindow.RecordAnswer(child, question, 12));
        Assert.True(MainWindow.RecordAnswer(child, question, 12));
        Assert.Equal((2, 2, 2, 2), (child.Points, child.Streak, child.TotalCorrect, child.TotalAnswered));

        Assert.False(MainWindow.RecordAnswer(child, question, 13));
        // A wrong answer raises only TotalAnswered and resets Streak to 0.
        Assert.Equal((2, 0, 2, 3), (child.Points, child.Streak, child.TotalCorrect, child.TotalAnswered));
    }

    [Fact]
    public void PointsOnlyFromTheChildsPointsLevelUp()
    {
        var child = new ChildProfile { SelectedLevel = LearningLevels.Basic, PointsFromLevel = LearningLevels.Core };

        MainWindow.RecordAnswer(child, new MathQuestion(4, 2, 8), 8);
        // Basic is below the child's PointsFromLevel of Core, so the answer counts as correct but
        // earns no point.
        Assert.Equal((0, 1), (child.Points, child.TotalCorrect));

        child.SelectedLevel = LearningLevels.Core;
        MainWindow.RecordAnswer(child, new MathQuestion(7, 2, 14), 14);
        Assert.Equal(1, child.Points);
    }
}
