// Stand-in for the Silverlight plug-in's start: runs the application as loaded from the address given.
using SilverlightApplication1;

App app = new();
app.Start(new Uri(args.Length > 0 ? args[0] : "http://localhost:5000/"));
app.Run();
app.Stop();
