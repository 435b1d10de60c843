/*
 * Drives an order-entry screen. On construction it downloads a comma-separated SKU catalog, fills
 * the picker and an in-memory catalog, and binds a cart list whose first row is a column header.
 * Adding an item looks the selection up in the catalog, applies the current customer's scheme and
 * discount, and appends a formatted row. Confirming hands the same cart collection to App and
 * navigates on. Network and parse failures are caught and shown as alerts or ignored, so the page
 * still opens without data.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using Newtonsoft.Json;


namespace pelnoto
{
    public partial class MainPage : ContentPage
    {
        List<string> mySKUList;
        ObservableCollection<RootObject> obs_addedItems;
        /// <summary>
        /// Cart rows bound to the list view. Index 0 is the header row, so a count above one means
        /// at least one real item.
        /// </summary>
        ObservableCollection<RootObject> obs_recievedItems;
        /// <summary>
        /// Catalog parsed from the SKU download. AddItemHandler matches the picker text against it.
        /// </summary>
        ObservableCollection<SKUL> obs_SKUs;
        
        public MainPage()
        {
            InitializeComponent();
            
            try
            {
                // A failure while building the image source is swallowed so the page still loads.
                img_logo.Source = ImageSource.FromUri(
                   new Uri("https://vignette.wikia.nocookie.net/logopedia/images/a/aa/Logo_lays-300x266.png/revision/latest?cb=20170425003206"));

            }
            catch (Exception e) { }
           

            
             obs_addedItems = new ObservableCollection<RootObject>();
             obs_recievedItems = new ObservableCollection<RootObject>();
             obs_SKUs = new ObservableCollection<SKUL>();  
            // The header for Item List 
            obs_recievedItems.Add(new RootObject{SKU="SKU                    ",Qty="Qty      " , Pricea= "Price      ",Scheme = "TPR       ", SchemPer = "Discount      ", Total =  "Total   "}); 
           // Runs after the collections exist because it fills obs_SKUs and the picker.
           // DownloadString is synchronous, so construction waits for the download.
           ParseSKU();
           

            lst_addedList.ItemsSource = obs_recievedItems;
            btn_AddItem.Clicked += AddItemHandler;

        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            // Clears the cart but re-adds the header, so row 0 stays the header that the count
            // checks rely on.
            obs_recievedItems.Clear();
            obs_recievedItems.Add(new RootObject { SKU="SKU                    ",Qty="Qty      " , Pricea= "Price      ",Scheme = "TPR       ", SchemPer = "Discount      ", Total =  "Total   "} );
          
        }

        void ParseSKU()
        {
            
           
            try
            {
                WebClient wc = new WebClient();
                var content = wc.DownloadString(new Uri(App.skuUrl));
                // Each line is one record of SKU, price and weight. Blank lines, including a
                // trailing one, are skipped.
                var records = content.Split('\n');
                foreach (var r in records){
                    if (string.IsNullOrWhiteSpace(r))
                        continue;
                    var item = r.Split(',');
                    var SKU = item[0];
                    var Price = double.Parse(item[1]);
                    // The weight field loses its last character before parsing, so "250g" gives
                    // 250.
                    var Weight = double.Parse(item[2].Substring(0, item[2].Length - 1));
                    
                    SKUL SKUItem = new SKUL { Price = Price, SKU = SKU, Weight = Weight };
                    obs_SKUs.Add(SKUItem);
                    picker.Items.Add(SKU);
                }
            }
            catch (Exception e) {
                // Any failure lands here, whether from the network or a malformed line. Records
                // added before it stay in the picker and catalog.
                DisplayAlert("No Internet!", "Please Check Your Internet Connection", "OK");
          
            }
            
            }
      

        void ConfirmOrderHandler(object sender, EventArgs e)
        {
            // App receives the same collection, not a copy, so later cart changes are visible
            // there too.
            App.obs_CartItems = obs_recievedItems;
            if (obs_recievedItems.Count > 1)
            {
                Navigation.PushAsync(new OrderConfirmation());
            }
            else{
                DisplayAlert("Empty Cart", "Your Cart is Empty, please add item!", "OK");

            }
            // These lines run whether or not navigation happened. The review alert appears
            // whenever the cart holds real items.
            App.orderSent = false;
            if (App.obs_CartItems != null && App.obs_CartItems.Count > 1)
            {
                DisplayAlert("Review Order", "Please review your order, make sure it isn't duplicate!", "OK");
            }

        }

        void Handle_Clicked_1(object sender, EventArgs e)
        {
            DisplayAlert("Help", "Please Contact following people for help, \n Okara : +92-000-0000-001\n Sahiwal : +92-000-0000-002", "OK");

        }
        
        void AddItemHandler(object sender, EventArgs e ){

            // The quantity must parse as an int because it is parsed again below without a check.
            if (string.IsNullOrEmpty(entry_qty.Text) || !int.TryParse(entry_qty.Text, out _))
            {
                DisplayAlert("Quantity Missing!", "Please Enter Quantity", "OK");
                return;
            }

            if ((picker.SelectedItem) == null)
            {
                DisplayAlert("Select SKU!", "Please Select SKU", "OK");
                return;
            }
      
            RootObject SKU = null;
            bool skuOfTheDay = false;
   
            // If several catalog entries share the selected SKU, the last match wins.
            foreach (var _SKU in obs_SKUs)
            {
                if (_SKU.SKU.Equals(picker.SelectedItem))
                {
                    // Both sides are trimmed, so padding around the customer's SKU of the day does
                    // not block a match. Only on a match is the customer's FOC value used as the
                    // scheme.
                    if ((_SKU.SKU.Trim()).Equals((App.currentCustomer.SKUOfTheDay).Trim())) 
                    {
                        skuOfTheDay = true;
                    }
                    if (skuOfTheDay)
                    {
                        SKU = new RootObject { SKU = _SKU.SKU, Price = _SKU.Price, Scheme = App.currentCustomer.FOC, Qty = entry_qty.Text, Weight = _SKU.Weight, SchemPer = App.currentCustomer.DiscountRate.ToString() };
                    }
                    else{
                        SKU = new RootObject { SKU = _SKU.SKU, Price = _SKU.Price, Scheme = "N/A", Qty = entry_qty.Text, Weight = _SKU.Weight, SchemPer = App.currentCustomer.DiscountRate.ToString() };
                    }
                    
                }
            }
            
            if (SKU != null)
            {
                var price = SKU.Price;
                var qty = int.Parse(entry_qty.Text);
                // The discount rate travels as a string from DiscountRate and is parsed back here.
                var SchemePer = double.Parse(SKU.SchemPer);
                var total =  price * qty;
                var discount = 0.0;
                if (SchemePer > 0)
                {
                    // The rate is a fraction of the total. Price 100, qty 3 and rate 0.05 give 300
                    // minus 15, so 285. A rate of zero or below leaves the total unchanged.
                    discount = SchemePer * total;
                }
                total = total - discount;
                // Display fields get a " |" suffix to separate columns. Total is the last column
                // and has none.
                obs_recievedItems.Add(new RootObject {SKU = SKU.SKU+" |" , Pricea=SKU.Price+" |" , Qty=entry_qty.Text+" |", Scheme = SKU.Scheme+" |", SchemPer = SKU.SchemPer+" |", Total = total.ToString()  });
                DisplayAlert("Item Added", "Your Item '" + SKU.SKU + "' has been added ", "Ok");
                // Clearing the selection and quantity makes the next add pass both checks again.
                picker.SelectedItem = null;
                entry_qty.Text = "";
          
            }
        }

        void ParseJson()
        {
            try
                {   
                              

                WebClient wc = new WebClient();
                var content = wc.DownloadString(new Uri("https://files.example/Bot1/test.json"));

                // Expects a JSON array of RootObject. Each SKU goes to the picker and each object
                // to obs_addedItems, and any failure is silently ignored.
                List<RootObject> Items = JsonConvert.DeserializeObject<List<RootObject>>(content);

                foreach(RootObject r in Items){
                    picker.Items.Add(r.SKU);
                    obs_addedItems.Add(r);
                }
            } catch (Exception e) { }

        }
    }
}
