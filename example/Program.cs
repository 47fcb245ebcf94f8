// The start: does the host's part (the Visual Studio 2010 Database Edition host is not to be had)
// and no more. Loads the scripts into the model, runs every rule of both parts on it and prints
// one line a problem.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Schema.ModelBuilder;
using Microsoft.Data.Schema.Sql.SchemaModel;
using Microsoft.Data.Schema.Sql.StaticCodeAnalysis;
using Microsoft.Data.Schema.StaticCodeAnalysis;

if (args.Length == 0)
{
    Console.Error.WriteLine("Usage: dotnet run --project example -- FILE.sql [FILE.sql ...]");
    return 1;
}

string missing = args.FirstOrDefault(file => !File.Exists(file));
if (missing != null)
{
    Console.Error.WriteLine("File not found: " + missing);
    return 1;
}

SqlSchemaModel model;
try
{
    model = SqlModelBuilder.Load(args);
}
catch (InvalidDataException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

List<DataRuleProblem> problems = SqlRuleRunner.Run(
    model,
    SqlRuleRunner.FindRules(typeof(SolbeFen.AvoidUnusedVariablesRule).Assembly, typeof(Neznayka.EnforcePrimaryKeyRule).Assembly));
foreach (DataRuleProblem problem in problems)
{
    DataRuleAttribute rule = problem.Rule.GetType().GetCustomAttribute<DataRuleAttribute>();
    Console.WriteLine("{0}({1},{2}): {3}.{4} : {5}", problem.FileName, problem.StartLine, problem.StartColumn, rule.Namespace, rule.Id, problem.Description);
}

Console.WriteLine("{0} problem(s)", problems.Count);
return 0;
