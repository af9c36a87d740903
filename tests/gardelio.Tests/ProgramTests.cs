using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace gardelio.Tests
{
	[TestClass]
	public class ProgramTests
	{
		/// <summary>
		/// 010's Main on the shipped sample project, its rows put in SQLite instead of the .xlsx
		/// (only the data source's connection class and string are swapped).
		/// </summary>
		[TestMethod]
		public void Program010_FindsTheSampleGroups()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("Sheet1", new[] { "FirstName", "LastName", "City" },
					new[] { "John", "Smith", "Boston" }, new[] { "Jon", "Smith", "Boston" }, new[] { "Mary", "Johnson", "Denver" },
					new[] { "Marie", "Jonson", "Denver" }, new[] { "Peter", "Brown", "Austin" }, new[] { "Alice", "Walker", "Seattle" },
					new[] { "Alyce", "Walker", "Seattle" });
				string sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample", "ApiExampleExcel.dmeproj"))
					.Replace("System.Data.CData.Excel.ExcelConnection, rxo180C", Fixture.SqliteType)
					.Replace("Excel File=|DataDirectory|ApiExampleExcel.xlsx", fixture.ConnectionString);
				string project = Path.Combine(fixture.Folder, "ApiExampleExcel.dmeproj");
				File.WriteAllText(project, sample);
				// A plain-text date is no registration: the registration stand-in refuses whatever the folder holds.
				File.WriteAllText(Path.Combine(fixture.Folder, "registration.lic"), "ExpirationDate=2099-01-01");

				// The console is restored in finally, so output from later tests isn't captured
				// here.
				TextWriter console = Console.Out;
				TextReader input = Console.In;
				StringWriter output = new StringWriter();
				try
				{
					Console.SetOut(output);
					// Empty input makes any read in Main return at once instead of waiting.
					Console.SetIn(new StringReader(""));
					// Main is static and non-public, hence the NonPublic binding flag.
					MethodInfo main = Assembly.Load("UsingTheExistingProject").GetType("UsingTheExistingProject.Program")
						.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
					main.Invoke(null, new object[] { new[] { project, Path.Combine(fixture.Folder, "data"), Path.Combine(fixture.Folder, "temp"), fixture.Folder } });
				}
				finally
				{
					Console.SetOut(console);
					Console.SetIn(input);
				}
				// The expected text is formatted in the same process, so the culture matches
				// Main's own output.
				StringAssert.Contains(output.ToString(), "Expiration time: " + DateTime.MinValue);
				StringAssert.Contains(output.ToString(), "project: \"ApiExampleExcel\" loaded.");
				// John/Jon, Mary/Marie and Alice/Alyce, two rows each.
				StringAssert.Contains(output.ToString(), "Groups: 6");
			}
		}
	}
}
