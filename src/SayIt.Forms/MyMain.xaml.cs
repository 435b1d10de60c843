/*
 * Shows a page whose images load from fixed remote URLs and which looks up a typed customer ID
 * when its button is clicked. ParseCustomers shows the activity indicator, downloads a
 * comma-separated customer list, and returns true only after storing the matching customer in
 * App.currentCustomer. Handle_Clicked uses that result to push MainPage and hide the indicator, or
 * to report the customer as not found.
 */
using System;
using System.Net;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace pelnoto
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyMain : ContentPage
	{
		public MyMain ()
		{
			InitializeComponent ();

			
			// Any failure while building the image URIs is caught, so the page still opens.
			try {
				img_logo.Source = ImageSource.FromUri(new Uri("https://vignette.wikia.nocookie.net/logopedia/images/a/aa/Logo_lays-300x266.png/revision/latest?cb=20170425003206"));
				img_kurkuray.Source = ImageSource.FromUri(new Uri("https://ssyweb.blob.core.windows.net/web/kurkure.png"));
				img_cheetos.Source = ImageSource.FromUri(new Uri("https://ssyweb.blob.core.windows.net/web/cheetos.png"));
				img_lays.Source = ImageSource.FromUri(new Uri("https://ssyweb.blob.core.windows.net/web/lays.png"));
				img_ad.Source = ImageSource.FromUri(new Uri("https://ssyweb.blob.core.windows.net/web/ad.png"));
			} catch (Exception) {
			}
		}

		bool ParseCustomers() {

				activity.IsEnabled = true;
				activity.IsRunning = true;
				activity.IsVisible = true;

				try {
					WebClient client = new WebClient();
					string result = client.DownloadString(App.customersUrl);
					// Each non-blank line is one record whose fields are, in order, code, name,
					// discount rate, SKU and FOC.
					string[] lines = result.Split ('\n');
					string customerId = (etry_CustomerID.Text ?? "").Trim ();
					foreach (string line in lines) {
						if (string.IsNullOrWhiteSpace (line))
							continue;
						String[] words = line.Split (',');
						string cc = words[0];
						string cn =  words[1];;
						double dr = Double.Parse(words[2]);;
						string sku = words[3];
                        // Drops the final character of the fifth field, so "X1\r" becomes "X1".
                        string fs = words[4].Substring(0,words[4].Length-1);
						// The match is exact and case-sensitive, and the first matching line wins.
						if (customerId.Equals (cc)) {
							Customers cust = new Customers () {
								CustomerCode = cc,
								CustomerName = cn,
								DiscountRate = dr,
								FOC = fs,
								SKUOfTheDay = sku,
							};

							App.currentCustomer = cust;

							return true;
						}
					}
				
				} catch (Exception) {
					// Any exception lands here, including an index or number-format error from a
					// malformed line, not only a failed download.
					DisplayAlert ("No Internet!", "Please Check Your Internet Connection", "OK");
				}

				return false;

		}


		void Handle_Clicked(object sender, System.EventArgs e)
		{
			// MainPage relies on App.currentCustomer, which is set only when this returns true.
			if (ParseCustomers () == true) {
				Navigation.PushAsync (new MainPage ());
				activity.IsEnabled = false;
				activity.IsRunning = false;
				activity.IsVisible = false;
			} else {
				DisplayAlert ("Customer Not Found", "Please enter valid Customer ID", "OK");
			}
		}
	}
}
