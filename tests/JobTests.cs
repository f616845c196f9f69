/*
 * Checks the running site over HTTP as a client would: the home page, inserting, updating,
 * deleting and listing users through the api routes, the rejection of id 0, and the help pages.
 * Each test that inserts uses its own user id, so the tests can share one user store in any order.
 */
using System.Net;
using System.Text.Json;
using Xunit;

namespace AlsaTia.Tests;

// Talks HTTP to the program that `./start test` serves, as its users do.
public class JobTests
{
    static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    static async Task<(HttpStatusCode, string)> Get(string path)
    {
        var response = await Http.GetAsync(path);
        return (response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Reads the body as a JSON array of user objects, and a body that is not an array throws here.
    /// </summary>
    static async Task<JsonElement[]> Users(string path) => JsonSerializer.Deserialize<JsonElement[]>((await Get(path)).Item2)!;

    static string Query(int id, string name) => $"id={id}&name={name}&email={name}@example.com&no=555{id}&roletype=user&status=active";

    [Fact]
    public async Task HomePageShowsItsTitle()
    {
        var (status, body) = await Get("");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("<title>Home Page</title>", body);
    }

    [Fact]
    public async Task InsertAddsTheUserToTheListOnce()
    {
        Assert.Equal((HttpStatusCode.OK, "\"Record Inserted Successfully\""), await Get("api/Insert?" + Query(101, "Ann")));
        var user = Assert.Single(await Users("api/Values"), u => u.GetProperty("Userid").GetString() == "101");
        Assert.Equal("Ann@example.com", user.GetProperty("Email").GetString());
        Assert.Equal((HttpStatusCode.BadRequest, "{\"Message\":\"Error while inserting in db\"}"), await Get("api/Insert?" + Query(101, "Other")));
    }

    [Fact]
    public async Task UpdateChangesTheFieldsOfOneUser()
    {
        await Get("api/Insert?" + Query(102, "Bob"));
        // Replace changes only roletype=user, because no other part of Query(102, "Rob") contains
        // "user".
        Assert.Equal((HttpStatusCode.OK, "\"Record updated Successfully\""), await Get("api/Update?" + Query(102, "Rob").Replace("user", "admin")));
        var user = Assert.Single(await Users("api/Values/102"));
        // The expected values follow the declared order of the Users model's properties, and
        // GetString needs every value, Userid too, to be a JSON string.
        Assert.Equal(["102", "Rob", "Rob@example.com", "555102", "admin", "active"], user.EnumerateObject().Select(p => p.Value.GetString()));
        Assert.Equal((HttpStatusCode.BadRequest, "{\"Message\":\"Error while updated in db\"}"), await Get("api/Update?" + Query(999, "Nobody")));
    }

    [Fact]
    public async Task DeleteRemovesTheUser()
    {
        await Get("api/Insert?" + Query(103, "Cy"));
        Assert.Equal((HttpStatusCode.OK, "\"Delete Sucessfully\""), await Get("api/Delete/103"));
        // Asking Values for an id that is missing gives an empty array, not an error.
        Assert.Empty(await Users("api/Values/103"));
        Assert.DoesNotContain(await Users("api/Values"), u => u.GetProperty("Userid").GetString() == "103");
    }

    [Theory]
    [InlineData("api/Delete/0")]
    [InlineData("api/Insert?id=0&name=a&email=b&no=c&roletype=d&status=e")]
    public async Task IdZeroIsNotAValidUserId(string path)
    {
        Assert.Equal((HttpStatusCode.BadRequest, "{\"Message\":\"Not a valid user id\"}"), await Get(path));
    }

    [Fact]
    public async Task HelpListsEachApiWithItsOwnPage()
    {
        var (status, body) = await Get("Help");
        Assert.Equal(HttpStatusCode.OK, status);
        // Links join the method and the path with dashes, and the lower-case request below works
        // only because the lookup ignores case.
        Assert.Contains("<a href=\"/Help/Api/GET-api-Values-id\">GET api/Values/{id}</a>", body);
        (status, body) = await Get("Help/Api/get-api-values-id");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("<li>id (FromUri)</li>", body);
        Assert.Equal(HttpStatusCode.NotFound, (await Get("Help/Api/GET-api-Nothing")).Item1);
    }
}
