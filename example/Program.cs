// Starts the portal stand-in and the app on the phone stand-in, then reads one command a line:
// screen, tap <text>, pin <title>, back, open <url>, link <url>, notification [category], update,
// offline, online, position <lat> <lon> | denied, locate, answer yes|no, mail off|on, sleep, resume,
// restart, quit.
using System.Globalization;
using CYVANO.JobApp.Device;
using CYVANO.JobApp.Portal;
using Microsoft.Azure.NotificationHubs;

// The portal is up before the phone starts, reading and keeping its data in portal.json beside the
// built program.
var portal = await PortalServer.StartAsync("http://localhost:5080", Path.Combine(AppContext.BaseDirectory, "portal.json"));
// Disposed when the program returns, the quit command included.
using var phone = new Phone();
phone.Reported += report => Console.WriteLine($"[phone] {report}");
phone.Start();
Console.WriteLine("The app runs; type 'screen' to see it.");

while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // A missing argument becomes an empty string, which the notification case turns into null.
    var argument = words.ElementAtOrDefault(1) ?? "";
    try
    {
        switch (words[0])
        {
            case "screen": Console.Write(phone.Screen()); break;
            case "tap": phone.Tap(argument); break;
            case "pin": phone.Pin(argument); break;
            case "back": phone.Back(); break;
            case "open": phone.Open(argument); break;
            case "link": phone.Link(argument); break;
            case "notification": phone.Notification(argument.Length > 0 ? argument : null); break;
            case "update": phone.BackgroundUpdate(); break;
            case "offline": phone.Offline(); break;
            case "online": phone.Online(); break;
            // The literal "denied" is matched before the general case, which would try to parse it
            // as numbers.
            case "position" when argument == "denied": phone.DenyPosition(); break;
            case "position":
                // Invariant culture makes "52.5" parse the same on any locale; fewer than two
                // numbers or a non-number throws, and the catch below prints it.
                var position = argument.Split(' ').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                phone.SetPosition(position[0], position[1]);
                break;
            case "locate": phone.Locate(); break;
            // Any answer but "yes" counts as no.
            case "answer": phone.Answer(argument == "yes"); break;
            // Anything but "off", an empty argument too, turns mail on.
            case "mail": phone.MailEnabled = argument != "off"; break;
            case "sleep": phone.Sleep(); break;
            case "resume": phone.Resume(); break;
            case "restart": phone.Restart(); break;
            case "hub":
                foreach (var installation in NotificationHubClient.GetInstallations("jobapp-hub"))
                    Console.WriteLine($"[hub] {installation.InstallationId} {installation.Platform} {installation.PushChannel} {string.Join(",", installation.Tags)} expires {installation.ExpirationTime:u}");
                break;
            // Returns at once, so the stop after the loop only runs when input ends.
            case "quit": await portal.StopAsync(); return;
            default: Console.WriteLine($"Unknown command '{words[0]}'."); break;
        }
    }
    catch (Exception e)
    {
        // With PHONE_TRACE set to any value the whole exception with its stack is printed,
        // otherwise only its message; the loop then reads on.
        Console.WriteLine(Environment.GetEnvironmentVariable("PHONE_TRACE") is null ? $"! {e.Message}" : $"! {e}");
    }
}
await portal.StopAsync();
