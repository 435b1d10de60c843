// One test for each thing the app does, each typed into App on the device stand-in as a user would, against
// Azurite and the order workflow stand-in that `bash run test` starts.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using pelnoto;
using Xamarin.Forms;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor gives every test a fresh App and
/// page stack. App's static fields carry over between tests, though, so any test that swaps an
/// address restores it right after the step that needs it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Swapped in for a service address so that the app's request fails.
    /// </summary>
    const string Unreachable = "http://127.0.0.1:9/";
    readonly List<string> alerts = new List<string>();
    string opened;

    public JobTests()
    {
        // Links the app opens are kept in opened, and every other alert is kept by title only, so
        // assertions compare titles in order.
        Device.Shown = (title, message) => { if (title == "open") opened = message; else alerts.Add(title); };
        Phone.Start();
    }

    static T Named<T>(string name) where T : Element => (T)Phone.CurrentPage.FindByName(name);

    /// <summary>
    /// Cart rows are the screen lines containing " | ", which separates the fields in the expected
    /// rows below.
    /// </summary>
    static string[] Rows() => Phone.Screen().Split('\n').Where(line => line.Contains(" | ")).ToArray();

    static void Register(string code)
    {
        Phone.Do("type etry_CustomerID " + code);
        Phone.Do("tap Register");
    }

    static void AddItem(string sku, string qty)
    {
        Phone.Do("pick picker " + sku);
        Phone.Do("type entry_qty " + qty);
        Phone.Do("tap btn_AddItem");
    }

    [Fact]
    public void StartOpensTheRegisterPage()
    {
        Assert.Equal("Register", Phone.CurrentPage.Title);
        Assert.NotNull(Named<Entry>("etry_CustomerID"));
        Assert.NotNull(Named<Image>("img_lays").Source);
    }

    [Fact]
    public void RegisterOpensTheOrderPageForAKnownCodeOnly()
    {
        // Typing an empty code still sets the entry to empty text, because Split(' ', 3) keeps the
        // trailing empty word as the third part.
        Register("");
        Register("9999");
        Assert.Equal(new[] { "Customer Not Found", "Customer Not Found" }, alerts);

        var url = App.customersUrl;
        // With the customers address unreachable, registering gives the third alert, No Internet!,
        // and leaves the Register page showing.
        App.customersUrl = Unreachable;
        Register("1002");
        App.customersUrl = url;
        Assert.Equal("No Internet!", alerts[2]);
        Assert.Equal("Register", Phone.CurrentPage.Title);

        Register("1002");
        Assert.Equal("Order Page", Phone.CurrentPage.Title);
        var customer = App.currentCustomer;
        // These are the expected values for code 1002 in the customers data the test setup serves.
        Assert.Equal(("1002", "Madina Karyana", 0.03, "Kurkure Chutney 40g", "2 Packs on 5"),
            (customer.CustomerCode, customer.CustomerName, customer.DiscountRate, customer.SKUOfTheDay, customer.FOC));
    }

    [Fact]
    public void OrderPageListsEveryProduct()
    {
        Register("1001");
        // The expected names are the first comma-separated field of each non-empty CRLF-separated
        // line of the SKU file.
        var skus = new WebClient().DownloadString(App.skuUrl).Split("\r\n").Where(line => line != "").Select(line => line.Split(',')[0]);
        Assert.Equal(skus, Named<Picker>("picker").Items);

        // A fresh App and page stack, so this Register starts again from the Register page; alerts
        // is still empty because the first part raised none.
        Phone.Start();
        var url = App.skuUrl;
        App.skuUrl = Unreachable;
        Register("1001");
        App.skuUrl = url;
        Assert.Equal(new[] { "No Internet!" }, alerts);
    }

    [Fact]
    public void AddItemPricesTheRowWithTheCustomersScheme()
    {
        Register("1001");
        // Picking an empty name sets SelectedItem to null because no item matches. A fractional
        // quantity is rejected like a missing one, and none of these three adds a row.
        AddItem("Lays Classic 30g", "");
        AddItem("", "2");
        AddItem("Lays Classic 30g", "1.5");
        Assert.Equal(new[] { "Quantity Missing!", "Select SKU!", "Quantity Missing!" }, alerts);

        AddItem("Lays Classic 30g", "2");
        AddItem("Kurkure Chutney 40g", "3");
        // The third field is the unit price and the fifth is customer 1001's rate. The last field
        // is quantity × price × (1 − rate): 2 × 600 × 0.95 = 1140 and 3 × 450 × 0.95 = 1282.5.
        Assert.Equal(new[] { "Lays Classic 30g | 2 | 600 | 1 Carton on 10 | 0.05 | 1140", "Kurkure Chutney 40g | 3 | 450 | N/A | 0.05 | 1282.5" }, Rows());
    }

    [Fact]
    public void ClearCartLeavesTheHeaderRowAlone()
    {
        Register("1001");
        AddItem("Lays Masala 50g", "1");
        Phone.Do("tap Clear Cart");
        // Clearing keeps the first row, whose SKU field is compared trimmed.
        Assert.Equal(new[] { "SKU" }, Named<ListView>("lst_addedList").ItemsSource.Cast<RootObject>().Select(row => row.SKU.Trim()));
    }

    [Fact]
    public void HelpShowsTheContacts()
    {
        Register("1001");
        Phone.Do("tap Help");
        Assert.Equal(new[] { "Help" }, alerts);
    }

    [Fact]
    public void ConfirmOrderShowsTheCartWithTheShopAndTotal()
    {
        Register("1001");
        Phone.Do("tap Confirm Order");
        // An empty cart is refused with an alert and the page stays put.
        Assert.Equal(new[] { "Empty Cart" }, alerts);
        Assert.Equal("Order Page", Phone.CurrentPage.Title);

        AddItem("Lays Classic 30g", "2");
        AddItem("Lays Masala 50g", "1");
        Phone.Do("tap Confirm Order");
        Assert.Equal("Order Confirmation", Phone.CurrentPage.Title);
        Assert.Equal(2, Rows().Length);
        Assert.Equal("Bismillah General Store", Named<Label>("lbl_ShopName").Text);
        // 1995 is 1140 for the two Lays Classic plus 855 for the Lays Masala line.
        Assert.Equal("Total: 1995 PKR", Named<Label>("lbl_Subtotal").Text);
        Assert.Equal("Review Order", alerts.Last());
    }

    [Fact]
    public void SaveAndSendUploadsTheCaptureAndSendsTheOrderOnce()
    {
        ConfirmAnOrder();
        Phone.Do("tap Save and Send Order");
        Phone.Do("tap Save and Send Order");
        // The second tap gives Order Already Sent! rather than a second Ordered!.
        Assert.Equal(new[] { "Ordered!", "Order Already Sent!" }, alerts);
        // The opened link ends in order, then a 36-character id of hex digits and dashes, then
        // .jpg.
        Assert.Matches("/mylaysorders/order[0-9a-f-]{36}\\.jpg$", opened);
        // The uploaded blob must equal the bytes the Phone's CaptureScreenAsync gives, that is,
        // the screen text in UTF-8, so this holds only while the screen is unchanged.
        Assert.Equal(Encoding.UTF8.GetBytes(Phone.Screen()), new WebClient().DownloadData(opened));
        Assert.Contains("{\"shopname\":\"Bismillah General Store\",\"shopid\":\"1001 \",\"orderlink\":\"" + opened, new WebClient().DownloadString(App.workflowUrl));

        ConfirmAnOrder();
        var url = App.workflowUrl;
        // A send to an unreachable workflow opens no link and alerts Order Failed!. The retry
        // after restoring the address succeeds, so a failed send is not counted as sent.
        App.workflowUrl = Unreachable;
        Phone.Do("tap Save and Send Order");
        App.workflowUrl = url;
        Assert.Null(opened);
        Phone.Do("tap Save and Send Order");
        Assert.Equal(new[] { "Order Failed!", "Ordered!" }, alerts);
        Assert.NotNull(opened);
    }

    /// <summary>
    /// Starts over with one confirmed line (two Lays Classic 30g). It then clears alerts and opened
    /// so that the assertions see only what the send step produces.
    /// </summary>
    void ConfirmAnOrder()
    {
        Phone.Start();
        Register("1001");
        AddItem("Lays Classic 30g", "2");
        Phone.Do("tap Confirm Order");
        alerts.Clear();
        opened = null;
    }
}
