/*
 * Runs a multiplication drill for one chosen child at a time: it shows a question, records the
 * answer on that child's profile, and lets a PIN-opened parent panel manage children, prizes,
 * prize requests and the PIN. Every action takes the same path: a handler changes the data, either
 * directly or through a rule that returns null or a refusal message. Save then writes the whole
 * AppData through DataStore, and Refresh repaints the controls from it. The shared state is the
 * child field, the current question and the refreshing flag, which must be set while Refresh
 * refills the lists because that refill raises their selection events.
 */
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
    /// <summary>
    /// Field initializers run before the constructor body, so Load has already set
    /// DataStore.StartupMessage by the time the constructor checks it.
    /// </summary>
    private readonly AppData data = DataStore.Load();
    private readonly Random random = new();
    private readonly ComboBox childBox = new() { MinWidth = 260 };
    private readonly ComboBox levelBox = new() { ItemsSource = LevelOptions, MinWidth = 220 };
    private readonly TextBlock statsText = new();
    private readonly TextBlock questionText = new() { FontSize = 36 };
    private readonly StackPanel answerPanel = new() { Orientation = Orientation.Horizontal };
    private readonly TextBlock feedbackText = new() { FontSize = 18 };
    private readonly ListBox prizeList = new() { Height = 110 };
    private readonly PasswordBox pinBox = new() { Width = 100 };
    private readonly ComboBox modeBox = new() { ItemsSource = AnswerModeOptions };
    private readonly TextBox nameBox = new() { Width = 160 };
    private readonly TextBox avatarBox = new() { Width = 50, Text = "🙂" };
    private readonly CheckBox prizesCheck = new() { Content = "Žaidžia dėl prizų", VerticalAlignment = VerticalAlignment.Center };
    private readonly ComboBox pointsLevelBox = new() { ItemsSource = LevelOptions };
    private readonly TextBox titleBox = new() { Width = 160 };
    private readonly TextBox iconBox = new() { Width = 50, Text = "🎁" };
    private readonly TextBox costBox = new() { Width = 70 };
    private readonly ListBox requestList = new() { Height = 110 };
    private readonly PasswordBox newPinBox = new() { Width = 100 };
    private readonly StackPanel parentPanel = new() { Visibility = Visibility.Collapsed };
    /// <summary>
    /// The child whose answers and settings change; Refresh replaces a null with the first child,
    /// so after a refresh it stays null only while there are no children.
    /// </summary>
    private ChildProfile? child;
    /// <summary>
    /// Answer checks against this question, and Ask replaces it.
    /// </summary>
    private MathQuestion question = new(1, 1, 1);
    // Set while the lists are filled from code, so their selection events change nothing.
    private bool refreshing;

    public MainWindow()
    {
        Title = "Daugybos sala";
        Width = 760;
        Height = 820;
        childBox.SelectionChanged += (_, _) => OnChildChosen();
        // A level change asks a new question at once so the shown one fits the level; the other
        // two child settings are only saved.
        levelBox.SelectionChanged += (_, _) => ChangeChild(chosen => chosen.SelectedLevel = ((LearningLevelOption)levelBox.SelectedItem).Value, ask: true);
        modeBox.SelectionChanged += (_, _) => OnModeChosen();
        prizesCheck.Click += (_, _) => ChangeChild(chosen => chosen.PlayForPrizes = prizesCheck.IsChecked == true);
        pointsLevelBox.SelectionChanged += (_, _) => ChangeChild(chosen => chosen.PointsFromLevel = ((LearningLevelOption)pointsLevelBox.SelectedItem).Value);
        parentPanel.Children.Add(Row(Label("Atsakymo būdas:"), modeBox));
        parentPanel.Children.Add(Row(Label("Vardas:"), nameBox, Label("Avataras:"), avatarBox, MakeButton("Pridėti vaiką", () => Apply(AddChild(data, nameBox.Text, avatarBox.Text)))));
        parentPanel.Children.Add(Row(prizesCheck, Label("Taškai nuo lygio:"), pointsLevelBox));
        parentPanel.Children.Add(Row(Label("Prizas:"), titleBox, Label("Ženkliukas:"), iconBox, Label("Kaina:"), costBox, MakeButton("Pridėti prizą", () => Apply(AddPrize(data, titleBox.Text, iconBox.Text, costBox.Text)))));
        parentPanel.Children.Add(Row(MakeButton("Pašalinti prizą", OnRemovePrize)));
        parentPanel.Children.Add(Label("Prizų prašymai:"));
        parentPanel.Children.Add(requestList);
        parentPanel.Children.Add(Row(MakeButton("Patvirtinti", () => OnRequestChosen(approve: true)), MakeButton("Atmesti", () => OnRequestChosen(approve: false))));
        parentPanel.Children.Add(Row(Label("Naujas PIN:"), newPinBox, MakeButton("Keisti PIN", () => Apply(ChangePin(data, newPinBox.Password)))));
        parentPanel.Children.Add(Row(MakeButton("Užrakinti", () => parentPanel.Visibility = Visibility.Collapsed)));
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
                    feedbackText,
                    Label("Prizai:"),
                    prizeList,
                    Row(MakeButton("Prašyti prizo", OnRequestPrize)),
                    Row(Label("PIN:"), pinBox, MakeButton("Tėvams", OnParents)),
                    parentPanel
                }
            }
        };

        // Refresh picks a child and fills the lists before Ask, because Ask reads the child's
        // level.
        Refresh();
        Ask();
        if (DataStore.StartupMessage is not null)
        {
            MessageBox.Show(DataStore.StartupMessage, Title);
        }
    }

    /// <summary>
    /// WPF needs its UI thread in a single-threaded apartment.
    /// </summary>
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

    private static TextBlock Label(string text)
    {
        return new TextBlock { Text = text, Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
    }

    private static Button MakeButton(string text, Action click)
    {
        var button = new Button { Content = text, MinWidth = 70, Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4, 0, 4, 0) };
        button.Click += (_, _) => click();
        return button;
    }

    /// <summary>
    /// Assigning the same collection again would not count as a change, so ItemsSource is cleared
    /// first to make the control re-read items added or removed in place; the selection is set last
    /// because replacing the source drops it.
    /// </summary>
    private static void Show(Selector list, IEnumerable items, object? selected)
    {
        list.ItemsSource = null;
        list.ItemsSource = items;
        list.SelectedItem = selected;
    }

    private void OnChildChosen()
    {
        // Refresh replacing childBox's items raises this event; without the guard it would call
        // Refresh from inside Refresh.
        if (!refreshing)
        {
            child = childBox.SelectedItem as ChildProfile;
            Refresh();
            Ask();
        }
    }

    private void ChangeChild(Action<ChildProfile> change, bool ask = false)
    {
        // Ignored while Refresh writes the boxes, so showing a child's settings never saves them
        // back.
        if (!refreshing && child is not null)
        {
            change(child);
            Save();
            if (ask)
            {
                Ask();
            }
        }
    }

    private void OnModeChosen()
    {
        if (!refreshing)
        {
            // AnswerMode lives on AppData, not on a child, so it switches the mode for every
            // child; Ask rebuilds the answer controls in the new mode.
            data.AnswerMode = ((AnswerModeOption)modeBox.SelectedItem).Value;
            Save();
            Ask();
        }
    }

    private void OnRequestPrize()
    {
        if (child is null)
        {
            MessageBox.Show("Pirmiausia pasirink vaiką.", Title);
        }
        else if (prizeList.SelectedItem is Prize prize)
        {
            Apply(RequestPrize(data, child, prize));
        }
    }

    private void OnParents()
    {
        if (PinService.Verify(data, pinBox.Password))
        {
            parentPanel.Visibility = Visibility.Visible;
        }
        else
        {
            MessageBox.Show("Neteisingas PIN.", Title);
        }

        // Cleared on success and on failure alike.
        pinBox.Clear();
    }

    private void OnRemovePrize()
    {
        if (prizeList.SelectedItem is Prize prize)
        {
            data.Prizes.Remove(prize);
            Save();
        }
    }

    private void OnRequestChosen(bool approve)
    {
        if (requestList.SelectedItem is PrizeRequest request)
        {
            if (approve)
            {
                // Approval goes through a rule that can refuse; rejecting just drops the request
                // and saves.
                Apply(ApprovePrizeRequest(data, request));
            }
            else
            {
                data.PrizeRequests.Remove(request);
                Save();
            }
        }
    }

    /// <summary>
    /// Saves a rule's work, or shows the message with which it refused.
    /// </summary>
    private void Apply(string? refusal)
    {
        // Rules return null on success and a message on refusal; only success is saved.
        if (refusal is null)
        {
            Save();
        }
        else
        {
            MessageBox.Show(refusal, Title);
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
        // Held for the whole refill so the selection and click handlers raised by the code below
        // return without saving or asking.
        refreshing = true;
        // Keeps the current child across refreshes; with no children it stays null and every
        // child-bound control is cleared.
        child ??= data.Children.FirstOrDefault();
        Show(childBox, data.Children, child);
        // The prize list's own selection is passed back in, so the chosen prize survives a
        // refresh, while requests always come back unselected.
        Show(prizeList, data.Prizes, prizeList.SelectedItem);
        Show(requestList, data.PrizeRequests, null);
        levelBox.SelectedItem = child is null ? null : GetLevel(child.SelectedLevel);
        pointsLevelBox.SelectedItem = child is null ? null : GetLevel(child.PointsFromLevel);
        prizesCheck.IsChecked = child?.PlayForPrizes;
        // First throws unless data.AnswerMode equals the Value of one of the options.
        modeBox.SelectedItem = AnswerModeOptions.First(mode => mode.Value == data.AnswerMode);
        // For example, after two right answers and then one wrong one on a fresh profile, this
        // shows 2 points, a streak of 0 and 2 correct out of 3.
        statsText.Text = child is null ? string.Empty : $"Taškai: {child.Points} · Serija: {child.Streak} · Teisingai: {child.TotalCorrect} iš {child.TotalAnswered}";
        refreshing = false;
    }

    private void Ask()
    {
        // With no child, the question comes from the Beginner level.
        question = CreateQuestion(GetLevel(child?.SelectedLevel ?? LearningLevels.Beginner), random);
        questionText.Text = $"{question.Left} × {question.Right} = ?";
        answerPanel.Children.Clear();
        if (data.AnswerMode == AnswerModes.Typing)
        {
            var answerBox = new TextBox { MinWidth = 120, FontSize = 20 };
            answerPanel.Children.Add(answerBox);
            answerPanel.Children.Add(MakeButton("Tikrinti", () =>
            {
                // Text that is not a whole number only shows a prompt; the same question stays.
                if (int.TryParse(answerBox.Text, out var answer))
                {
                    Answer(answer);
                }
                else
                {
                    feedbackText.Text = "Įrašyk skaičių.";
                }
            }));
            // Returns here so no choice buttons are added in typing mode.
            return;
        }

        foreach (var choice in CreateChoices(question, random))
        {
            // Each foreach pass has its own choice variable, so every button answers with its own
            // number.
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
        // Save runs before Ask so the new score is written and shown before a fresh question
        // replaces the answered one.
        Save();
        Ask();
    }
}
