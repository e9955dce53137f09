// Entry point of the stand-in backend server: runs it with the command-line args (--urls, --data).
NBSServer.Server.Create(args).Run();
