// Stand-in for the church's back-end and blob storage: start it with `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`.
CalvaNo.Server.ServerApp.Build(args).Run();
