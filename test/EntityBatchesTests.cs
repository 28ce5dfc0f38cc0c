/*
 * Runs one end-to-end pass over the batch HTTP API on an in-process server. It checks the
 * anonymous rejection and sign-in, then creates, renames and imports into a Product batch and
 * drives it to Started. Next it rejects a Customer batch and reads its history. Each request goes
 * through Call, which returns the status code and the body as one string, so the assertions match
 * on both.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

public class EntityBatchesTests
{
    readonly HttpClient http = new WebApplicationFactory<Program>().CreateClient();

    async Task<string> Call(string method, string path, HttpContent content = null)
    {
        var response = await http.SendAsync(new(new(method), "api/vcp-batching/entity-batches/" + path) { Content = content });
        return $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}";
    }

    [Fact]
    public async Task Jobs()
    {
        Assert.StartsWith("401", await Call("GET", ""));
        var token = await (await http.PostAsync("connect/token?userName=tester", null)).Content.ReadAsStringAsync();
        // Splitting the sign-in JSON on quotes puts the second property's value, the access token,
        // at index 7.
        http.DefaultRequestHeaders.Authorization = new("Bearer", token.Split('"')[7]);
        Assert.StartsWith("404", await Call("POST", "Order"));
        // The reply starts with "200 " followed by {"id":", which is 11 characters, so characters
        // 11 to 46 are the 36-character Guid.
        var id = (await Call("POST", "Product?Name=first"))[11..47];
        Assert.Contains("second", await Call("PUT", id + "?Name=second"));
        Assert.Contains("\"totalCount\":1", await Call("GET", "?EntityName=Product"));
        var file = new MultipartFormDataContent { { new ByteArrayContent(File.ReadAllBytes("../../../rows.xlsx")), "File", "rows.xlsx" } };
        // The workbook yields three rows, one with a required column empty, so TotalCount is 3 and
        // InvalidCount is 1.
        Assert.Contains("3,\"invalidCount\":1", await Call("POST", id + "/import-from-file", file));
        Assert.Contains("\"Ink\",\"Price\":\"\"", await Call("POST", id + "/parse-file", file));
        Assert.Contains("\"Submit\",\"Cancel\"]", await Call("GET", id + "/granted-actions"));
        // Moves the batch from Draft to Started. Each step's result goes unchecked here, and the
        // final state is asserted below.
        foreach (var step in new[] { "submit", "accept", "approve", "start" }) await Call("PUT", $"{id}/{step}");
        // Started has no Cancel entry, so the move is refused with 400.
        Assert.StartsWith("400", await Call("PUT", id + "/cancel"));
        var other = (await Call("POST", "Customer"))[11..47];
        // After Reject, the batch is no longer in Draft, so clear-data is refused and adds no
        // record, leaving Rejected as the last entry.
        foreach (var step in new[] { "submit", "reject?Reason=prices+missing", "clear-data" }) await Call("PUT", $"{other}/{step}");
        Assert.Matches("Submitted.*Reject\",\"state\":\"Rejected\",\"reason\":\"prices missing\",\"time\":\"[^\"]+Z\"}]}$", await Call("GET", other + "/change-records"));
        Assert.Contains("Started", await Call("GET", id + "/state"));
        Assert.Contains("Started [style=filled]", await Call("GET", id + "/graph"));
        // The expected text begins at the items array, so Customer must be the only match.
        Assert.EndsWith("[{\"id\":\"Customer\",\"displayName\":\"Customer\"}]}", await Call("GET", "entity-lookup?Filter=cust"));
    }
}
