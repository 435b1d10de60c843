/*
 * Shows a confirmation page for the cart and sends the order. The constructor binds the shared
 * cart collection to the list, sums item totals into the subtotal label and fills in the shop name
 * from the current customer. Handle_Clicked captures the screen, uploads it as a JPEG blob, posts
 * a JSON notice with the blob link to the workflow URL and then opens that link. The static
 * App.orderSent flag stops the same order from being sent twice and is cleared again when sending
 * fails.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelnoto
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderConfirmation : ContentPage
    {
        public OrderConfirmation()
        {
            InitializeComponent();
          
            // Any exception from loading the logo or reading the customer is swallowed, so the
            // page still builds.
            try
            {
                img_logo.Source = ImageSource.FromUri(new Uri("http://www.stickpng.com/assets/images/5aa78e207603fc558cffbf19.png"));
                if (App.currentCustomer != null)
                {
                    lbl_ShopName.Text = App.currentCustomer.CustomerName;
                }
            }
            catch (Exception)
            {
            }
            lst_addedList.ItemsSource = App.obs_CartItems;
            // i only marks the first cart entry, which is left out of the sum; for Totals "x",
            // "100" and "250" the subtotal is 350. A later Total that Double.Parse cannot read
            // throws out of the constructor.
            int i = 0;
            double Subtotal = 0;
            foreach (RootObject ro in App.obs_CartItems)
            {
                if (i==0)
                {
                    i++;
                }
                else
                {
                    double ttotal = Double.Parse(ro.Total);
                    Subtotal = Subtotal + ttotal;
                }
                
            }
            // Appends to the label's existing text rather than replacing it.
            lbl_Subtotal.Text = lbl_Subtotal.Text + Subtotal + " PKR";
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            // The busy indicator shows and the button stays locked until the method reaches its
            // end, on every path.
            activity.IsEnabled = true;
            activity.IsRunning = true;
            activity.IsVisible = true;
            btn_save.IsEnabled = false;
            if (!App.orderSent)
            {
                // Set before any await, so a second tap during the upload lands in the else
                // branch.
                App.orderSent = true;
                bool pass = true;
                string payloadurl = "";
                try
                {
                    byte[] reducedImage = await DependencyService.Get<IScreen>().CaptureScreenAsync();
                  
                    CloudStorageAccount storageAccount = CloudStorageAccount.Parse(App.storageConnection);
                    var blobClient = storageAccount.CreateCloudBlobClient();
                    var container = blobClient.GetContainerReference("mylaysorders");
                    await container.CreateIfNotExistsAsync();
                    // A new GUID gives each capture its own blob name.
                    var name = Guid.NewGuid().ToString();
                    var fileBlob = container.GetBlockBlobReference("order" + name + ".jpg");
                    fileBlob.Properties.ContentType = "image/jpg";
                    await fileBlob.UploadFromByteArrayAsync(reducedImage, 0, reducedImage.Length);
                    string url = fileBlob.Uri.ToString();
                    payloadurl = url;
                    using (var client = new System.Net.WebClient())
                    {
                        client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                        // JsonConvert.ToString quotes and escapes each value, so names with quotes
                        // or line breaks still form valid JSON.
                        client.UploadString(App.workflowUrl,
                            "{\r\n  \"shopname\":" + JsonConvert.ToString(App.currentCustomer.CustomerName + "") + ",\r\n  \"shopid\":" + JsonConvert.ToString(App.currentCustomer.CustomerCode + " ") + ",\r\n  \"orderlink\" :" + JsonConvert.ToString(url + " ") + ",\r\n  \"dated\":" + JsonConvert.ToString(DateTime.Now.ToString()) + "\r\n}");
                    }

                    await DisplayAlert("Ordered!", "Your Order Has been proceeded!", "OK");

                }
                catch (Exception)
                {
                    pass = false;
                    // Cleared so the user can retry after a failure.
                    App.orderSent = false;
                    await DisplayAlert("Order Failed!", "Please Check Your Internet Connection", "OK");
                }
                // The blob link is opened only when both the upload and the post succeeded.
                if (pass==true)
                {
                    System.Uri uri = new System.Uri(payloadurl);
                    Device.OpenUri(uri);
                }
                
            }
            else
            {
                btn_save.IsEnabled = false;
                await DisplayAlert("Order Already Sent!", "Order has already sent!", "OK");
            }
            activity.IsEnabled = false;
            activity.IsRunning = false;
            activity.IsVisible = false;
            btn_save.IsEnabled = true;
        }
    }
}
