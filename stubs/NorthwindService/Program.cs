// Stand-in for the site's NorthwindDomainService: GetOrder_Details over order_details.csv.
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Text.Json;

OrderDetail[] rows = File.ReadLines(AppContext.BaseDirectory + "order_details.csv").Skip(1).Select(line => line.Split(','))
    .Select(f => new OrderDetail(int.Parse(f[0]), int.Parse(f[1]), decimal.Parse(f[2], CultureInfo.InvariantCulture), short.Parse(f[3]), float.Parse(f[4], CultureInfo.InvariantCulture)))
    .ToArray();
WebApplication app = WebApplication.Create(args);
app.MapGet("/SilverlightApplication1-Web-NorthwindDomainService.svc/GetOrder_Details", (HttpRequest request) =>
{
    try
    {
        IQueryable<OrderDetail> query = rows.AsQueryable();
        string where = request.Query["$where"], orderBy = request.Query["$orderby"], skip = request.Query["$skip"], take = request.Query["$take"];
        query = where == null ? query : query.Where(where);
        query = orderBy == null ? query : query.OrderBy(orderBy);
        int total = query.Count();
        query = query.Skip(int.Parse(skip ?? "0")).Take(int.Parse(take ?? total.ToString()));
        object result = request.Query["$includeTotalCount"] == "True" ? new { RootResults = query, TotalCount = total } : new { RootResults = query };
        return Results.Text(JsonSerializer.Serialize(result), "application/json");
    }
    catch (Exception e)
    {
        return Results.BadRequest(e.Message);
    }
});
app.Run();

internal record OrderDetail(int OrderID, int ProductID, decimal UnitPrice, short Quantity, float Discount);
