// Stand-in for the anti-counterfeit service, which can't be had: on HttpListener,
// POST /token issues a token for the key and secret given at start, and POST /check
// answers whether bizparams' AcCode is one of the issued codes in codes.txt, counting
// the queries of each code.
// Usage: AcService <prefix, e.g. http://127.0.0.1:8090/> <accessKey> <accessSecret>
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

string accessKey = args[1], accessSecret = args[2];
var issued = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "codes.txt")).Select(l => l.Trim()).ToHashSet();
var tokens = new HashSet<string>();
var queries = new Dictionary<string, int>();

var listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("AcService listening on " + args[0]);
while (true)
{
    var context = listener.GetContext();
    NameValueCollection form;
    using (var reader = new StreamReader(context.Request.InputStream))
    {
        form = HttpUtility.ParseQueryString(reader.ReadToEnd());
    }
    var (status, reply) = context.Request.Url!.AbsolutePath switch
    {
        "/token" => Token(form),
        "/check" => Check(form),
        _ => (404, "no such endpoint")
    };
    var body = Encoding.UTF8.GetBytes(reply);
    context.Response.StatusCode = status;
    context.Response.ContentType = "text/plain; charset=utf-8";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

(int, string) Token(NameValueCollection form)
{
    if (form["accessKey"] != accessKey || form["accessSecret"] != accessSecret)
    {
        return (401, "accessKey or accessSecret is wrong");
    }
    var token = Guid.NewGuid().ToString("N");
    tokens.Add(token);
    return (200, token);
}

(int, string) Check(NameValueCollection form)
{
    if (!tokens.Contains(form["access_token"]!))
    {
        return (401, "invalid access_token");
    }
    string code;
    try
    {
        code = JsonDocument.Parse(form["bizparams"]!).RootElement.GetProperty("AcCode").GetString()!.Trim();
    }
    catch (Exception)
    {
        return (400, "bizparams holds no AcCode");
    }
    if (!issued.Contains(code))
    {
        return (200, code + ": not found");
    }
    queries[code] = queries.GetValueOrDefault(code) + 1;
    return (200, code + ": genuine, query " + queries[code]);
}
