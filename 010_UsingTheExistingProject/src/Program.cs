/*
 * Runs a saved matching project end to end: after setting the registration folder and the data and
 * temp folders, it loads the project, transforms its data, indexes, matches, processes final
 * results and prints the final group count.
 */
using System;
using System.Diagnostics;
using gardelio.Licensing;
using gardelio.Matching;
using gardelio.Matching.Project;

namespace UsingTheExistingProject
{
	class Program
	{
		static void Main(string[] args)
		{
			//initialize registration
			var builder = new RegistrationWrapper();
			// Positional arguments are project path, data path, temp path and registration folder,
			// each with a fixed default; two arguments, for example, set only the project and data
			// paths.
			builder.CustomPathForRegistrationFile = args.Length > 3 ? args[3] : @"D:\API\Registration\";

			var expirationDate = RegistrationWrapper.ExpirationDate;
			Console.WriteLine("Expiration time: " + expirationDate);

			ApplicationSettings.DataPath = args.Length > 1 ? args[1] : @"D:\API\Data\";
			ApplicationSettings.TempDataPath = args.Length > 2 ? args[2] : @"D:\API\Temp\";

			var stopwatch = new Stopwatch();
			// The stopwatch is never reset, so each printed time counts from here, not per step.
			stopwatch.Start();
			var projectPath = args.Length > 0 ? args[0] : @"D:\API\Projects\ApiExampleExcel.dmeproj";

			//create new Project
			var info = new ProjectInfo();

			//Load the project from the file
			info.Load(projectPath, true, false, null);
			Console.WriteLine("project: \"" + info.ProjectName + "\" loaded." + $" ({stopwatch.ElapsedMilliseconds} ms)");

			//Run Transformations for both A and B files
			info.RunTransformation(null);
			Console.WriteLine("data transformed" + $" ({stopwatch.ElapsedMilliseconds} ms)");

			//DoIndex
			info.MatchEngine.DoIndex();
			Console.WriteLine("indexing finished" + $" ({stopwatch.ElapsedMilliseconds} ms)");

			//DoMatch
			info.MatchEngine.DoMatch(3, true, 0);
			Console.WriteLine("matching finished" + $" ({stopwatch.ElapsedMilliseconds} ms)");

			//ProcessFinalResults
			info.MatchEngine.ProcessFinalResults(true);
			Console.WriteLine("results processed" + $" ({stopwatch.ElapsedMilliseconds} ms)");
			Console.WriteLine("Groups: {0}",info.MatchEngine.FinalScoresGroupsTable.RecordCount);
			
			Console.WriteLine("Press Enter to continue . . .");
			// Blocks until Enter so the console stays open.
			Console.ReadLine();
		}
	}
}
