/*
 * Attaches, reads, replaces and removes a user-defined linkage holding pipe data on the first
 * selected element, and TestFun dispatches a key-in argument to these operations. Each operation
 * looks up the selection again through Ele1 and does nothing when nothing is selected.
 * CreateLinkage writes diameter, temperature and material in that order under LinkageId, and
 * ReadLinkage reads them back in the same order. Updating is a delete followed by a create, and
 * each step writes the element back to its model.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using System;

namespace LinkageCRUDDemo
{
	/// <summary>
	/// 用户定义的管线信息
	/// </summary>
	class PipeInformation
	{
		/// <summary>
		/// 管径
		/// </summary>
		public double Diameter;

		/// <summary>
		/// 设计温度
		/// </summary>
		public double Temperature;
		
		/// <summary>
		/// 管道材质
		/// </summary>
		public string Material;

		#region Constructors
		/// <summary>
		/// 默认构造函数，用于指示管线信息无效
		/// </summary>
		public PipeInformation()
		{
			// MinValue and a null material mark the instance as not holding valid pipe data;
			// ReadLinkage overwrites all three fields after constructing it.
			Diameter = double.MinValue;
			Temperature = double.MinValue;
			Material = null;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="diam">管径</param>
		/// <param name="temp">设计温度</param>
		/// <param name="mate">材料</param>
		public PipeInformation(double diam, double temp, string mate)
		{
			Diameter = diam;
			Temperature = temp;
			Material = mate;
		}
		#endregion
	}

	class KeyinCommands
	{
		/// <summary>
		/// 用户定义Linkage的ID
		/// </summary>
		public static ushort LinkageId = 123;
		#region KeyinCommands
		/// <summary>
		/// 选择集中的第一个元素，无选择时为null
		/// </summary>
		public static Element Ele1
		{
			get
			{
				// The agenda is rebuilt from the current selection on every access, so two reads
				// of Ele1 can return different elements if the selection changes between them.
				ElementAgenda eleAgenda = new ElementAgenda();
				SelectionSetManager.BuildAgenda(ref eleAgenda);
				if (eleAgenda.GetCount() < 1)
					return null;
				else
				{
					return eleAgenda.GetEntry(0);
				}
			}
		}

		/// <summary>
		/// 创建用户定义Linkage
		/// </summary>
		/// <param name="pipeInfo">用户定义的管线信息</param>
		public static void CreateLinkage(PipeInformation pipeInfo)
		{
			Element selected = Ele1;
			if (selected == null)
				return;
			// The linkage is added to an element obtained from the selected element's native
			// reference, and that element is then written back over itself in the model.
			Element ele = Element.GetFromElementRef(selected.GetNativeElementRef());
			WriteDataBlock writeDataBlock = new WriteDataBlock();

			// This order sets the stored layout, two doubles then a string, and ReadLinkage must
			// read the values in the same sequence.
			writeDataBlock.WriteDouble(pipeInfo.Diameter);
			writeDataBlock.WriteDouble(pipeInfo.Temperature);
			writeDataBlock.WriteString(pipeInfo.Material);

			// append the user defined linkage
			ele.AppendLinkage(LinkageId, writeDataBlock);
			ele.ReplaceInModel(ele);
		}

		/// <summary>
		/// 读取用户定义Linkage
		/// </summary>
		/// <returns>用户定义的管线信息</returns>
		public static PipeInformation ReadLinkage()
		{
			PipeInformation pipeInfo = null;
			Element selected = Ele1;
			if (selected == null)
				return pipeInfo;
			// A null block means the element has no linkage with this ID, so the method returns
			// null instead of an instance.
			ReadDataBlock readDataBlock = selected.GetLinkage(LinkageId);
			if (readDataBlock != null)
			{
				pipeInfo = new PipeInformation();
				pipeInfo.Diameter = readDataBlock.ReadDouble();
				pipeInfo.Temperature = readDataBlock.ReadDouble();
				pipeInfo.Material = readDataBlock.ReadString();
			}
			return pipeInfo;
		}

		/// <summary>
		/// 删除用户定义Linkage
		/// </summary>
		public static void DeleteLinkage()
		{
			Element selected = Ele1;
			if (selected == null)
				return;
			Element ele = Element.GetFromElementRef(selected.GetNativeElementRef());
			ele.DeleteLinkage(LinkageId);
			ele.ReplaceInModel(ele);
		}
		
		/// <summary>
		/// 更新用户定义Linkage
		/// </summary>
		/// <param name="pipeInfo">用户定义的管线信息</param>
		public static void UpdateLinkage(PipeInformation pipeInfo)
		{
			// linkage的更新操作简化为：删除原Linkage -> 创建新Linkage
			DeleteLinkage();
			CreateLinkage(pipeInfo);
		}

		/// <summary>
		/// 上述所有函数的Keyin，需要选中一个元素
		/// </summary>
		/// <param name="unparsed">操作名称：create、read、update或delete</param>
		public static void TestFun(string unparsed)
		{
			// 这里只是用字符串写逻辑而已……
			unparsed = unparsed.Trim().ToLower();
			// The input is trimmed and lower-cased first, so " Create " matches; any other word
			// falls through and does nothing.
			if (unparsed == "create")
			{
				PipeInformation pipeInfo = new PipeInformation(0.5, 80, "Q235A");
				CreateLinkage(pipeInfo);
			}
			else if (unparsed == "read")
			{
				PipeInformation pipeInfo = ReadLinkage();
				if (pipeInfo != null)
				{
					string s = string.Format("Diameter={0},Temperature={1},Material={2}", pipeInfo.Diameter, pipeInfo.Temperature, pipeInfo.Material);
					MessageCenter.Instance.ShowInfoMessage(s, "", false);
				}
			}
			else if (unparsed == "update")
			{
				PipeInformation pipeInfo = new PipeInformation(1, 90, "Q235B");
				UpdateLinkage(pipeInfo);
			}
			else if (unparsed == "delete")
			{
				DeleteLinkage();
			}
		}
		#endregion
	}
}
