namespace ALLALIO.AppUI;

public class App : Application
{
    public App()
    {
        // Each App instance builds its own new MainPage.
        MainPage = new MainPage();
    }
}
