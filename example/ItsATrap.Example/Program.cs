/*
 * Throws and catches an exception, then formats its type, message and stack trace as "Name: Value"
 * lines and prints them. It then mails the same text through Smtp to the address given as the
 * third argument, attaching any files named after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ItsATrap;
using ItsATrap.Helpers.Email;
using ItsATrap.Helpers.Extensions;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: ItsATrap.Example <smtp host> <port> <to> [file ...]");
    return 1;
}

try
{
    // Thrown on purpose so that the catch block has a real stack trace to report.
    throw new InvalidOperationException("The example failed on purpose.");
}
catch (Exception ex)
{
    List<ExceptionGridModel> rows = new List<ExceptionGridModel>
    {
        new ExceptionGridModel { Name = "Type", Value = ex.GetType().FullName },
        new ExceptionGridModel { Name = "Message", Value = ex.Message },
        new ExceptionGridModel { Name = "StackTrace", Value = ex.StackTrace }
    };
    string body = string.Join(Environment.NewLine, rows.Select(r => r.Name + ": " + r.Value));
    Console.WriteLine(body);

    // A port argument that does not parse becomes 0, because Parse falls back to the type's
    // default.
    Smtp smtp = new Smtp(args[0], "", "", args[1].Parse<int>(), false);
    List<string> files = args.Skip(3).ToList();
    if (files.Count > 0)
        smtp.Send(args[2], "itsatrap@example.test", "Error report", body, files);
    else
        smtp.Send(args[2], "itsatrap@example.test", "Error report", body);
}
return 0;
