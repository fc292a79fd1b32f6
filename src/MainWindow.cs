using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DaugybosSala;

/// <summary>
/// The window, built in code; every rule it runs lives in the plain part in DaugybosSala.cs.
/// </summary>
internal sealed partial class MainWindow : Window
{
    private readonly AppData data = DataStore.Load();
    private readonly Random random = new();
    private readonly ComboBox childBox = new() { MinWidth = 260 };
    private readonly ComboBox levelBox = new() { ItemsSource = LevelOptions, MinWidth = 220 };
    private readonly TextBlock statsText = new();
    private readonly TextBlock questionText = new() { FontSize = 36 };
    private readonly StackPanel answerPanel = new() { Orientation = Orientation.Horizontal };
    private readonly TextBlock feedbackText = new() { FontSize = 18 };
    private ChildProfile? child;
    private MathQuestion question = new(1, 1, 1);
    // Set while the lists are filled from code, so their selection events change nothing.
    private bool refreshing;

    public MainWindow()
    {
        Title = "Daugybos sala";
        Width = 760;
        Height = 820;
        childBox.SelectionChanged += (_, _) => OnChildChosen();
        levelBox.SelectionChanged += (_, _) => OnLevelChosen();
        Content = new ScrollViewer
        {
            Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children =
                {
                    Row(childBox, levelBox),
                    statsText,
                    questionText,
                    answerPanel,
                    feedbackText
                }
            }
        };

        Refresh();
        Ask();
        if (DataStore.StartupMessage is not null)
        {
            MessageBox.Show(DataStore.StartupMessage, Title);
        }
    }

    [STAThread]
    public static void Main()
    {
        new Application().Run(new MainWindow());
    }

    private static StackPanel Row(params UIElement[] items)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 6) };
        foreach (var item in items)
        {
            row.Children.Add(item);
        }

        return row;
    }

    private static Button MakeButton(string text, Action click)
    {
        var button = new Button { Content = text, MinWidth = 70, Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4, 0, 4, 0) };
        button.Click += (_, _) => click();
        return button;
    }

    private static void Show(Selector list, IEnumerable items, object? selected)
    {
        list.ItemsSource = null;
        list.ItemsSource = items;
        list.SelectedItem = selected;
    }

    private void OnChildChosen()
    {
        if (!refreshing)
        {
            child = childBox.SelectedItem as ChildProfile;
            Refresh();
            Ask();
        }
    }

    private void OnLevelChosen()
    {
        if (!refreshing && child is not null && levelBox.SelectedItem is LearningLevelOption level)
        {
            child.SelectedLevel = level.Value;
            Save();
            Ask();
        }
    }

    /// <summary>
    /// Every change is saved at once, and the lists and points shown follow it.
    /// </summary>
    private void Save()
    {
        DataStore.Save(data);
        Refresh();
    }

    private void Refresh()
    {
        refreshing = true;
        child ??= data.Children.FirstOrDefault();
        Show(childBox, data.Children, child);
        levelBox.SelectedItem = child is null ? null : GetLevel(child.SelectedLevel);
        statsText.Text = child is null ? string.Empty : $"Taškai: {child.Points} · Serija: {child.Streak} · Teisingai: {child.TotalCorrect} iš {child.TotalAnswered}";
        refreshing = false;
    }

    private void Ask()
    {
        question = CreateQuestion(GetLevel(child?.SelectedLevel ?? LearningLevels.Beginner), random);
        questionText.Text = $"{question.Left} × {question.Right} = ?";
        answerPanel.Children.Clear();
        if (data.AnswerMode == AnswerModes.Typing)
        {
            var answerBox = new TextBox { MinWidth = 120, FontSize = 20 };
            answerPanel.Children.Add(answerBox);
            answerPanel.Children.Add(MakeButton("Tikrinti", () =>
            {
                if (int.TryParse(answerBox.Text, out var answer))
                {
                    Answer(answer);
                }
                else
                {
                    feedbackText.Text = "Įrašyk skaičių.";
                }
            }));
            return;
        }

        foreach (var choice in CreateChoices(question, random))
        {
            answerPanel.Children.Add(MakeButton(choice.ToString(), () => Answer(choice)));
        }
    }

    private void Answer(int answer)
    {
        if (child is null)
        {
            MessageBox.Show("Pirmiausia pasirink vaiką.", Title);
            return;
        }

        feedbackText.Text = RecordAnswer(child, question, answer) ? "Teisingai!" : $"Neteisingai: {question.Left} × {question.Right} = {question.Answer}.";
        Save();
        Ask();
    }
}
