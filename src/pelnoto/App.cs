/*
 * Holds the state the pages share as static fields (the current customer, the cart rows and a sent
 * flag) and four service addresses. It starts the app on MyMain at the bottom of a navigation
 * stack.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace pelnoto
{
    public class App : Application
    {
        /// <summary>
        /// These are static, so constructing a new App does not reset them.
        /// </summary>
        public static Customers currentCustomer;
        public static ObservableCollection<RootObject> obs_CartItems;
        public static bool orderSent;

        // The addresses the pages reach, read once at start; each defaults to the one the app was written with.
        public static string customersUrl = Setting("PELNOTO_CUSTOMERS_URL", "https://ssytechnologiesdiag.blob.core.windows.net/pelnoto/customers.csv");
        public static string skuUrl = Setting("PELNOTO_SKU_URL", "https://storage.example/pelnoto/SKU.csv");
        public static string storageConnection = Setting("PELNOTO_STORAGE", "DefaultEndpointsProtocol=https;AccountName=exampleaccount;AccountKey=<storage-account-key>;EndpointSuffix=core.windows.net");
        public static string workflowUrl = Setting("PELNOTO_WORKFLOW_URL", "https://prod-29.southeastasia.logic.azure.com:443/workflows/<workflow-id>/triggers/manual/paths/invoke?api-version=2016-10-01&sp=%2Ftriggers%2Fmanual%2Frun&sv=1.0&sig=<signature>");

        public App()
        {
            MainPage = new NavigationPage(new MyMain());
        }

        /// <summary>
        /// Any variable that is set wins, even an empty one, because ?? falls back to the given
        /// default only on null.
        /// </summary>
        static string Setting(string name, string address)
        {
            return Environment.GetEnvironmentVariable(name) ?? address;
        }
    }
}
