// Stores a facility on a CORE server and reads it back:
//   dotnet run --project examples/Quickstart -- <core api address> <user> <password>
using CORE.Exceptions;
using CORE.Repositories;
using CORE.Support;

// Exit code 2 marks a usage error, apart from 1 for a refused connection and 0 for success.
if (args.Length < 3)
{
    Console.WriteLine("usage: Quickstart <core api address> <user> <password>");
    return 2;
}

var core = new CoreConnectionV8(args[0], args[1], args[2]);
try
{
    // A CoreOfflineException from this check ends the run with exit code 1, before any record is
    // written.
    core.IsOnline(true);
}
catch (CoreOfflineException ex)
{
    Console.WriteLine("Refused: " + ex.Message);
    return 1;
}
Console.WriteLine($"Logged in to {core.ServiceCode} as {core.GetCurrentUser().UserName}");

var facility = new FacilityInfo { Name = "North Lab", City = "Albany", State = "NY" };
// The client key comes from the local time, so a run at 14:05:09 gets "LAB-140509" and runs in
// different seconds get different keys.
facility.UpsertClientKey("lims", "LAB-" + DateTime.Now.ToString("HHmmss"));
var stored = core.Upsert("Facility", facility);
Console.WriteLine($"Stored:             {stored.Key} {stored.Name} ({stored.ClientKey})");

// Reads the record back by the Key that the Upsert result carries.
var byKey = core.Get<FacilityInfo>("Facility", stored.Key);
Console.WriteLine($"Read by Key:        {byKey.Key} {byKey.Name}, {byKey.City} {byKey.State}");

var byClientKey = core.GetByClientKey<FacilityInfo>("Facility", "lims", stored.GetClientKey("lims"));
Console.WriteLine($"Read by client key: {byClientKey.Key} {byClientKey.Name}");

var result = core.Query("Facility", "City", "Albany");
Console.WriteLine($"Query City = Albany: {result.TotalItems} facilities");
// Each query result item is turned into a JObject and then into a FacilityInfo, so its fields can
// be read by name.
foreach (var item in result.Data.Select(d => Newtonsoft.Json.Linq.JObject.FromObject(d).ToObject<FacilityInfo>()))
    Console.WriteLine($"  {item.Key} {item.Name}, {item.City} ({item.ClientKey})");
return 0;
