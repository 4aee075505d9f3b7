// Stand-in for the QCT web APIs (the central one and the plaza one), which can't be had here.
// Run: dotnet run stubs/QctApi.cs -- 5080
// It listens on 127.0.0.1 and keeps, in memory, every pass it is sent: a POST of a JSON array to
// /api/StoreIssuePassList adds the array's items; a GET of /api/GetPassData/GetAllIssuePassData/{n}
// answers with every stored item as a JSON array; anything else answers 404.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
var store = new JsonArray();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"QCT API stand-in listening on http://127.0.0.1:{port}/");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    string path = request.Url!.AbsolutePath;
    string answer = "";
    int status = 404;
    try
    {
        if (request.HttpMethod == "POST" && path == "/api/StoreIssuePassList")
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            foreach (JsonNode? item in JsonNode.Parse(reader.ReadToEnd())!.AsArray())
            {
                store.Add(item?.DeepClone());
            }
            status = 200;
        }
        else if (request.HttpMethod == "GET" && path.StartsWith("/api/GetPassData/GetAllIssuePassData/"))
        {
            answer = store.ToJsonString();
            status = 200;
        }
    }
    catch (Exception ex)
    {
        status = 400;
        answer = ex.Message;
    }
    Console.WriteLine($"{request.HttpMethod} {path} -> {status}");
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    byte[] bytes = Encoding.UTF8.GetBytes(answer);
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
