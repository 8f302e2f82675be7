/*
 * Runs the Silverlight page end to end against the order-details service. The service is started
 * once, in process, on a free loopback port and reached through the static Service field. Several
 * tests build an App and call Run to drain the dispatcher queue, so each posted load finishes
 * before the asserts read the VirtualQueryableCollectionView that the root visual holds as its
 * DataContext. The host tests instead invoke the SilverlightHost entry point with Console output
 * and error redirected, then check what RadGridView and HtmlWindow.Eval wrote.
 */
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using SilverlightApplication1;
using SilverlightApplication1.Web;
using Telerik.Windows.Data;
using Xunit;

public class PageTests
{
    /// <summary>
    /// Initialized once for the class, so the service starts before the first test and keeps
    /// running for the rest; it holds the base address with a trailing slash, to which tests append
    /// the service path.
    /// </summary>
    private static readonly string Service = StartService();

    [Fact]
    public void TheHostShowsTheTotalAndTheFirstTenRowsInOrderIDOrder()
    {
        // The output ends with a line break, so the last split element is empty: lines[^12] is the
        // count from the last render, and lines[^11] to lines[^2] are its ten rows, the first and
        // the tenth.
        string[] lines = RunHost(Service).Output.Split(Environment.NewLine);
        Assert.Equal("25 rows", lines[^12]);
        Assert.Equal("Discount=0, OrderID=10248, ProductID=11, Quantity=12, UnitPrice=14.00", lines[^11]);
        Assert.Equal("Discount=0.05, OrderID=10251, ProductID=57, Quantity=15, UnitPrice=15.60", lines[^2]);
    }

    [Fact]
    public void ReadingARowLoadsItsBlockOnceUpToTheTotal()
    {
        App app = new();
        var view = StartPage(app);
        List<string> asked = new();
        view.ItemsLoading += (sender, e) => asked.Add(e.StartIndex + "+" + e.ItemCount);
        // Indexes 12 and 13 fall in the same block, which starts at 10, so together they raise one
        // ItemsLoading; both read null until Run delivers the posted load.
        Assert.Null(view[12]);
        Assert.Null(view[13]);
        app.Run();
        // Rows 10 to 19 are filled now, so enumerating them through the indexer raises no further
        // request.
        Assert.Equal("10251/65 10252/20 10252/33 10252/60 10253/31 10253/39 10253/49 10254/24 10254/55 10254/74", Rows(view, 10));
        // Index 24 lies in the last block, which starts at 20 and is cut to 25 - 20 = 5 items by
        // the total of 25.
        Assert.Null(view[24]);
        Assert.Equal(new[] { "10+10", "20+5" }, asked);
    }

    [Fact]
    public void SortAndFilterDropTheRowsAndAreAppliedByTheServiceBeforePaging()
    {
        App app = new();
        var view = StartPage(app);
        List<int> asked = new();
        view.ItemsLoading += (sender, e) => asked.Add(e.StartIndex);
        // Each descriptor change clears the items and the requested blocks and resets the view;
        // the grid redraws and reads row 0 again, so each of the three changes asks for the block
        // at 0.
        view.SortDescriptors.Add(new SortDescriptor { Member = "UnitPrice", SortDirection = ListSortDirection.Descending });
        app.Run();
        Assert.Equal("10252/20 10255/59 10249/51 10250/51 10248/72 10252/60 10256/53 10254/55 10249/14 10250/65", Rows(view, 0));
        view.FilterDescriptors.Add(new FilterDescriptor { Member = "Quantity", Operator = FilterOperator.IsGreaterThan, Value = 20 });
        app.Run();
        // Matches the total the service counts after the filter and before skip and take.
        Assert.Equal(12, view.VirtualItemCount);
        // The value is a string; Where converts it to the member's type, decimal for UnitPrice,
        // with the invariant culture, and joins it to the earlier filter with and.
        view.FilterDescriptors.Add(new FilterDescriptor { Member = "UnitPrice", Operator = FilterOperator.IsLessThanOrEqualTo, Value = "30" });
        app.Run();
        Assert.Equal("10252/60 10254/55 10253/49 10255/36 10253/39 10255/16 10254/74 10252/33", Rows(view, 0));
        Assert.Equal(new[] { 0, 0, 0 }, asked);
    }

    [Fact]
    public void AFailedLoadReachesThePageAsOneScriptErrorAndTheHostEndsNormally()
    {
        // Nothing listens on a fresh free address, so the first load fails; the pattern allows
        // exactly one line on the error stream.
        string error = RunHost(FreeAddress()).Error;
        Assert.Matches("^throw new Error\\(\"Unhandled Error in Silverlight Application Load operation failed for query 'GetOrder_Details'. [^\n]*\"\\);\r?\n$", error);
    }

    [Fact]
    public void TheScriptErrorEscapesBackslashesQuotesAndLineBreaks()
    {
        App app = new();
        StringWriter error = new();
        Console.SetError(error);
        Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("a\\b\"c\r\nd"));
        app.Run();
        // The message comes out with the backslash doubled, the double quote turned into a single
        // quote and CR LF turned into the two characters \n, so it stays one script string
        // literal.
        Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application a\\\\b'c\\nd", error.ToString());
    }

    [Fact]
    public void OrderDetailsHoldOneReadOnlyEntityPerKey()
    {
        App app = new();
        NorthwindDomainContext context = new NorthwindDomainContext(new Uri(Service + "SilverlightApplication1-Web-NorthwindDomainService.svc"));
        var query = context.GetOrder_DetailsQuery().Take(10);
        // Both loads attach into the same EntitySet, which keeps the first entity seen for each
        // key, so the second load yields the same objects and the set holds ten, not twenty.
        var first = context.Load(query);
        var second = context.Load(query);
        app.Run();
        Assert.Equal(10, context.Order_Details.Count());
        Assert.Equal(first.Entities, second.Entities);
        Order_Detail loaded = first.Entities.First();
        // The assignment throws before the value is stored, so the quantity stays at the loaded
        // 12.
        Assert.Throws<InvalidOperationException>(() => loaded.Quantity = 99);
        Assert.Equal(12, loaded.Quantity);
    }

    private static VirtualQueryableCollectionView StartPage(App app)
    {
        // Run drains the load posted during startup, so the view's first block is filled when it
        // is returned.
        app.Start(new Uri(Service));
        app.Run();
        return (VirtualQueryableCollectionView)app.RootVisual.DataContext;
    }

    private static string Rows(VirtualQueryableCollectionView view, int start)
    {
        return string.Join(" ", view.Skip(start).Take(10).Cast<Order_Detail>().Select(row => row.OrderID + "/" + row.ProductID));
    }

    private static (string Output, string Error) RunHost(string address)
    {
        StringWriter output = new(), error = new();
        Console.SetOut(output);
        Console.SetError(error);
        // The host's Main gets the address as its only argument; Console stays redirected after it
        // returns.
        Assembly.Load("SilverlightHost").EntryPoint.Invoke(null, new object[] { new[] { address } });
        return (output.ToString(), error.ToString());
    }

    private static string FreeAddress()
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once so that the
        // caller can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    private static string StartService()
    {
        string address = FreeAddress();
        object[] args = { new[] { "--urls", address, "--Logging:LogLevel:Default=Warning" } };
        Task.Run(() => Assembly.Load("NorthwindService").EntryPoint.Invoke(null, args));
        // A faulted request means nothing answers yet; any HTTP response, even an error status,
        // ends the wait, and after 100 tries 100 ms apart the address is returned anyway.
        for (int i = 0; i < 100 && new HttpClient().GetAsync(address).ContinueWith(task => task.IsFaulted).Result; i++)
        {
            Thread.Sleep(100);
        }
        return address;
    }
}
