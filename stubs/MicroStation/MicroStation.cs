// Stand-in for MicroStation, the CAD system that hosts the add-in: only the Bentley members that src/ calls, plus the host's part (loading the add-in, running key-ins).
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Bentley.MstnPlatformNET
{
	public class AddInAttribute : Attribute
	{
		public string MdlTaskID;
	}

	public abstract class AddIn
	{
		protected AddIn(IntPtr mdlDesc)
		{
		}

		protected internal abstract int Run(string[] commandLine);
	}

	public static class SelectionSetManager
	{
		/// <summary>
		/// The selection set: element refs, in order
		/// </summary>
		internal static List<IntPtr> Selection = new List<IntPtr>();

		public static void BuildAgenda(ref ElementAgenda agenda)
		{
			foreach (IntPtr elementRef in Selection)
				agenda.Entries.Add(Element.GetFromElementRef(elementRef));
		}
	}

	public class MessageCenter
	{
		public static MessageCenter Instance = new MessageCenter();

		/// <summary>
		/// Prints only the brief text to standard output and ignores the detailed text and the
		/// alert-box flag, whereas MicroStation's message center shows the message inside the
		/// application.
		/// </summary>
		public void ShowInfoMessage(string brief, string detailed, bool openAlertBox) => Console.WriteLine(brief);
	}
}

namespace Bentley.DgnPlatformNET
{
	public class ElementAgenda
	{
		internal List<Element> Entries = new List<Element>();

		public int GetCount() => Entries.Count;

		public Element GetEntry(uint index) => Entries[(int)index];
	}

	public class WriteDataBlock : BinaryWriter
	{
		public WriteDataBlock()
			: base(new MemoryStream())
		{
		}

		public void WriteDouble(double value) => Write(value);

		public void WriteString(string value) => Write(value);

		internal byte[] ToArray() => ((MemoryStream)OutStream).ToArray();
	}

	public class ReadDataBlock : BinaryReader
	{
		internal ReadDataBlock(byte[] data)
			: base(new MemoryStream(data))
		{
		}
	}
}

namespace Bentley.DgnPlatformNET.Elements
{
	public class Element
	{
		/// <summary>
		/// The model: each element's linkages, its ref being its place counted from 1
		/// </summary>
		internal static List<List<(ushort Id, byte[] Data)>> Model = new List<List<(ushort Id, byte[] Data)>>();

		IntPtr elementRef;
		List<(ushort Id, byte[] Data)> linkages;

		/// <summary>
		/// A copy of the element; only ReplaceInModel stores its changes
		/// </summary>
		public static Element GetFromElementRef(IntPtr elementRef) =>
			new Element { elementRef = elementRef, linkages = Model[(int)elementRef - 1].ToList() };

		public IntPtr GetNativeElementRef() => elementRef;

		public void AppendLinkage(ushort linkageId, WriteDataBlock data) => linkages.Add((linkageId, data.ToArray()));

		public ReadDataBlock GetLinkage(ushort linkageId) =>
			linkages.Where(l => l.Id == linkageId).Select(l => new ReadDataBlock(l.Data)).FirstOrDefault();

		public void DeleteLinkage(ushort linkageId) => linkages.RemoveAll(l => l.Id == linkageId);

		public void ReplaceInModel(Element original) => Model[(int)original.elementRef - 1] = linkages.ToList();
	}
}

namespace MicroStation
{
	/// <summary>
	/// The host: loads an add-in and runs key-ins typed on standard input
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// The loaded add-in's key-ins and their functions, from its commands.xml
		/// </summary>
		static Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		#region Methods

		public static void LoadAddIn(string path)
		{
			Assembly assembly = Assembly.LoadFrom(path);
			Type type = assembly.GetTypes().First(t => t.IsDefined(typeof(AddInAttribute)));
			((AddIn)Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero }, null)).Run(new string[0]);
			string commands = assembly.GetManifestResourceNames().First(n => n.EndsWith("commands.xml"));
			XNamespace keyinTree = "http://www.bentley.com/schemas/1.0/MicroStation/AddIn/KeyinTree.xsd";
			foreach (XElement handler in XDocument.Load(assembly.GetManifestResourceStream(commands)).Descendants(keyinTree + "KeyinHandler"))
			{
				string function = (string)handler.Attribute("Function");
				int dot = function.LastIndexOf('.');
				handlers[(string)handler.Attribute("Keyin")] = assembly.GetType(function.Substring(0, dot)).GetMethod(function.Substring(dot + 1));
			}
		}

		public static void RunKeyin(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string keyin = handlers.Keys.FirstOrDefault(k => line.StartsWith(k, StringComparison.OrdinalIgnoreCase));
			if (line == "place element")
			{
				Element.Model.Add(new List<(ushort Id, byte[] Data)>());
				Console.WriteLine("element " + Element.Model.Count);
			}
			else if (words.FirstOrDefault() == "select")
				SelectionSetManager.Selection = words.Skip(1).Select(w => (IntPtr)int.Parse(w)).ToList();
			else if (keyin != null)
				handlers[keyin].Invoke(null, new object[] { line.Substring(keyin.Length) });
			else
				Console.WriteLine("Unknown key-in: " + line);
		}

		static void Main(string[] args)
		{
			LoadAddIn(args[0]);
			string line;
			while ((line = Console.ReadLine()) != null)
				RunKeyin(line);
		}

		#endregion
	}
}
