// Runs the job portal stand-in alone: dotnet run --project stubs/Portal [url] [data file]
using CYVANO.JobApp.Portal;

var url = args.ElementAtOrDefault(0) ?? "http://localhost:5080";
var dataFile = args.ElementAtOrDefault(1) ?? Path.Combine(AppContext.BaseDirectory, "portal.json");
var portal = await PortalServer.StartAsync(url, dataFile);
Console.WriteLine($"Portal on {url}; Ctrl+C stops it.");
await portal.WaitForShutdownAsync();
