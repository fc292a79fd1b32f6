using System;
using System.Windows;
using System.Windows.Controls;

namespace DaugybosSala;

/// <summary>
/// The window, built in code; every rule it runs lives in the plain part in DaugybosSala.cs.
/// </summary>
internal sealed partial class MainWindow : Window
{
    private readonly AppData data = DataStore.Load();

    public MainWindow()
    {
        Title = "Daugybos sala";
        Width = 760;
        Height = 820;
        Content = new ScrollViewer { Content = new StackPanel { Margin = new Thickness(16) } };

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
}
