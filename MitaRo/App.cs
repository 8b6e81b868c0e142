/*
 * Builds the app with a new MainPage as its root page.
 */
using Xamarin.Forms;

namespace MitaRo
{
    public class App : Application
    {
        public App()
        {
            MainPage = new MainPage();
        }
    }
}
