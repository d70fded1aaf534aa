namespace CYVANO.JobApp.Native;

/// <summary>
/// The shell around the main page, so that pages such as the preferences can be pushed over it.
/// </summary>
public class AppShell : Shell
{
    public MainPage MainPage { get; }

    public AppShell(MainPage mainPage)
    {
        MainPage = mainPage;
        Items.Add(new ShellContent { Content = mainPage });
    }
}
