using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace pelnoto
{
    public class App : Application
    {
        public static Customers currentCustomer;
        public static ObservableCollection<RootObject> obs_CartItems;
        public static bool orderSent;

        public App()
        {
            MainPage = new NavigationPage(new MyMain());
        }

    }
}
