/*
 * Runs the add-in through the stub host: each test places elements in the static model, selects
 * them, runs TestFun key-ins and compares what they printed. The model and selection are static,
 * so element numbers keep growing from test to test, and each test uses the numbers that Place
 * returns.
 */
using MicroStation;
using System;
using System.IO;
using Xunit;

namespace LinkageCRUDDemo.Tests
{
	public class KeyinTests
	{
		const string Created = "Diameter=0.5,Temperature=80,Material=Q235A", Updated = "Diameter=1,Temperature=90,Material=Q235B";

		public KeyinTests()
		{
			Host.LoadAddIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LinkageCRUDDemo.dll"));
		}

		/// <summary>
		/// Runs the key-ins and answers what they printed
		/// </summary>
		static string Run(params string[] keyins)
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			foreach (string keyin in keyins)
				Host.RunKeyin(keyin.StartsWith("select") || keyin.StartsWith("place") ? keyin : "LinkageCRUDDemo TestFun " + keyin);
			return output.ToString().Trim();
		}

		/// <summary>
		/// Places an element and answers its number
		/// </summary>
		static string Place() => Run("place element").Substring(8);

		#region Tests

		[Fact]
		public void CreateGivesTheFirstSelectedElementTheLinkage()
		{
			string first = Place(), second = Place();
			Assert.Equal(Created, Run("select " + first + " " + second, "create", "read"));
			Assert.Equal("", Run("select " + second, "read"));
		}

		[Fact]
		public void UpdateReplacesTheLinkageWhateverTheCase()
		{
			Assert.Equal(Updated, Run("select " + Place(), "create", " UPDATE ", "read"));
		}

		[Fact]
		public void DeleteRemovesTheLinkage()
		{
			Assert.Equal("", Run("select " + Place(), "create", "delete", "read"));
		}

		[Fact]
		public void NothingSelectedOrAnotherWordDoesNothing()
		{
			string element = Place();
			// A bare select empties the selection, so the first create and read print nothing, and
			// "copy" is expected to print nothing as well.
			Assert.Equal(Created, Run("select", "create", "read", "select " + element, "read", "create", "copy", "read"));
		}

		#endregion
	}
}
